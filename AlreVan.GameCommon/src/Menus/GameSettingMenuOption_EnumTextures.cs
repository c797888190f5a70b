/*
 * A menu setting that holds one value of an enum type and shows it as the texture mapped to that
 * value. It can place a label on the left, with the texture right-aligned. The controlling
 * player's d-pad or left thumbstick, left or right, steps through the enum's values with
 * wraparound, and each new value is reported through the delegate given at construction. Textures
 * are loaded from the name mapping in LoadContent, which Draw and GetExampleTextureHeight also
 * call on demand. The value starts at default(EType), and SetEnumValue changes it without calling
 * the delegate.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon.Menus
{
    /// <summary>
    /// EType cannot be constrained to enums in this declaration, so the constructor checks it at
    /// run time.
    /// </summary>
    public class GameSettingMenuOption_EnumTextures<EType> : GameSettingMenuOption
    {
        private string _myLabel;
        private Dictionary<EType, string> _enumToTextureNameMapping;
        private Dictionary<EType, Texture2D> _enumToTextureMapping;
        private EType _currentEnumValue;
        private OnValueChanged _onValueChangedDelegate;
        protected int paddingBetweenTextAndButtons = 10;

        public delegate void OnValueChanged(EType theNewValue);

        public override bool HasTextures
        {
            get { return true; }
        }

        /// <summary>
        /// Without a texture-name mapping, Draw shows nothing and the example height is 0.
        /// </summary>
        public GameSettingMenuOption_EnumTextures(string label, OnValueChanged onValueChangedDelegate,
            RefreshValueFromSettings refreshValueFromSettingsDelegate)
            : this(label, onValueChangedDelegate, refreshValueFromSettingsDelegate, null)
        {
        }

        public GameSettingMenuOption_EnumTextures(string label, OnValueChanged onValueChangedDelegate,
            RefreshValueFromSettings refreshValueFromSettingsDelegate, Dictionary<EType, string> enumToTextureNameMapping)
            : base(refreshValueFromSettingsDelegate)
        {
            // A non-enum EType is rejected here, before any field is set.
            if (!typeof(EType).IsEnum)
            {
                throw new NotSupportedException("EType must be an Enum.");
            }

            _myLabel = label;
            _enumToTextureNameMapping = enumToTextureNameMapping;
            _enumToTextureMapping = null;
            _onValueChangedDelegate = onValueChangedDelegate;
        }

        protected override void LoadContent()
        {
            base.LoadContent();

            if (_enumToTextureNameMapping != null)
            {
                // Each call builds a fresh dictionary holding one texture per mapped enum value.
                _enumToTextureMapping = new Dictionary<EType, Texture2D>(_enumToTextureNameMapping.Count);
                foreach (KeyValuePair<EType, string> keyValuePair in _enumToTextureNameMapping)
                {
                    _enumToTextureMapping[keyValuePair.Key] = MotiveUtil.LoadContent<Texture2D>(keyValuePair.Value);
                }
            }
        }

        public void SetEnumValue(EType currentEnumValue)
        {
            _currentEnumValue = currentEnumValue;
        }

        public override int GetExampleTextureHeight()
        {
            int height = 0;

            if (_enumToTextureMapping == null)
            {
                LoadContent();
            }

            if (_enumToTextureMapping != null && _enumToTextureMapping.Count > 0)
            {
                // The Dictionary indexer throws if the current value has no texture in the
                // mapping.
                height = _enumToTextureMapping[_currentEnumValue].Height;
            }

            return height;
        }

        public override void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries, SpriteFont font)
        {
            base.Draw(relativeSpriteBatch, boundaries);

            if (_enumToTextureNameMapping != null)
            {
                if (_enumToTextureMapping == null)
                {
                    // Draw loads content lazily, so textures exist by the first draw even if
                    // LoadContent was never called.
                    LoadContent();
                }

                if (_myLabel != null && _myLabel.Length > 0)
                {
                    Texture2D texture = _enumToTextureMapping[_currentEnumValue];
                    Rectangle textureBoundaries = boundaries;
                    // Right-aligns the texture while keeping the full boundary height. Example: X
                    // 100, width 400 and a 64-wide texture give X 436 and width 64.
                    textureBoundaries.X = boundaries.X + boundaries.Width - texture.Width;
                    textureBoundaries.Width = texture.Width;
                    relativeSpriteBatch.Draw(_enumToTextureMapping[_currentEnumValue], textureBoundaries, Color.White);

                    Vector2 fontSize = font.MeasureString(_myLabel);
                    // A disabled option draws its label as white at alpha 100 of 255.
                    Color labelColor = IsEnabled
                        ? Color.White
                        : Color.FromNonPremultiplied(255, 255, 255, 100);

                    // Centers the label vertically: a 60-high row with 20-high text gives top 20.
                    int top = (boundaries.Height - (int)fontSize.Y) / 2;
                    relativeSpriteBatch.DrawString(font, _myLabel,
                        new Vector2(boundaries.X + paddingBetweenTextAndButtons, boundaries.Y + top),
                        labelColor);
                }
                else
                {
                    // Without a label, the texture fills the whole boundaries, and a value with no
                    // texture draws nothing.
                    if (_enumToTextureMapping.ContainsKey(_currentEnumValue))
                    {
                        relativeSpriteBatch.Draw(_enumToTextureMapping[_currentEnumValue], boundaries, Color.White);
                    }
                }
            }
        }

        public override void Update(GameTime gameTime, PlayerIndex playerWithControl)
        {
            base.Update(gameTime, playerWithControl);

            // Left wins if left and right are both pressed in the same update.
            if (InputHelper.GamePads[playerWithControl].WasPressed(Buttons.DPadLeft) ||
                InputHelper.GamePads[playerWithControl].WasPressed(Buttons.LeftThumbstickLeft))
            {
                CycleCurrentEnumValue(-1);
            }
            else if (InputHelper.GamePads[playerWithControl].WasPressed(Buttons.DPadRight) ||
                InputHelper.GamePads[playerWithControl].WasPressed(Buttons.LeftThumbstickRight))
            {
                CycleCurrentEnumValue(1);
            }
        }

        private void CycleCurrentEnumValue(int delta)
        {
            Enum[] enumValues = MotiveUtil.GetEnumValues(typeof(EType));

            int currentIndex = 0;
            for (int i = 0; i < enumValues.Length; i++)
            {
                // Each enum value is round-tripped through its name to compare it as EType. If the
                // current value is not found, the index stays 0.
                if (((EType)Enum.Parse(typeof(EType), enumValues[i].ToString(), true)).Equals(_currentEnumValue))
                {
                    currentIndex = i;
                }
            }

            // The new index is the stepped index taken Mod the value count, e.g. Mod(-1, 3) when
            // stepping left from the first of three values.
            int newIndex = MathExtensions.Mod(currentIndex + delta, enumValues.Length);
            _currentEnumValue = (EType)Enum.Parse(typeof(EType), enumValues[newIndex].ToString(), true);

            // The delegate is invoked on every step, so the onValueChanged argument must not be
            // null once input is handled.
            _onValueChangedDelegate(_currentEnumValue);
        }
    }
}
