/*
 * A menu option that shows one value of an enum type through a value-to-text dictionary and lets
 * the player step through the values with the D-pad or left thumbstick. The value starts at the
 * enum's default until SetEnumValue sets it; each step left or right moves to the neighbouring
 * enum value and reports it through the change delegate. Draw places the label on the left with
 * the value's text right-aligned, or centres the text alone when there is no label, dimming both
 * when the option is disabled.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon.Menus;

namespace AlreVan.GameCommon.Menus
{
    public class GameSettingMenuOption_EnumStrings<EType> : GameSettingMenuOption
    {
        public delegate void OnValueChanged(EType theNewValue);

        private string _myLabel;
        private Dictionary<EType, String> _enumToTextMapping;
        private EType _currentEnumValue;

        private OnValueChanged _onValueChangedDelegate;

        public GameSettingMenuOption_EnumStrings(string label, OnValueChanged onValueChangedDelegate, RefreshValueFromSettings refreshValueFromSettingsDelegate)
            : this(label, onValueChangedDelegate, refreshValueFromSettingsDelegate, null)
        {
            
        }

        protected int paddingBetweenLabelAndText = 20;
        public GameSettingMenuOption_EnumStrings(string label, OnValueChanged onValueChangedDelegate, RefreshValueFromSettings refreshValueFromSettingsDelegate, Dictionary<EType, String> enumToTextMapping ) : base(refreshValueFromSettingsDelegate)
        {
            // Checked at run time since the generic type has no enum constraint; any other type
            // throws NotSupportedException at construction.
            if (!typeof(EType).IsEnum)
            {
                throw new NotSupportedException("EType must be an Enum.");
            }
            _myLabel = label;
            _enumToTextMapping = enumToTextMapping;            
            _onValueChangedDelegate = onValueChangedDelegate;
        }

        public void SetEnumValue(EType currentEnumValue)
        {
            // Unlike cycling, this does not call the change delegate.
            _currentEnumValue = currentEnumValue;
        }

        public override void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries, SpriteFont font)
        {
            base.Draw(relativeSpriteBatch, boundaries);

            // With no mapping nothing is drawn beyond the base option.
            if (_enumToTextMapping != null)
            {
                // Disabled text is white at alpha 100, premultiplied by FromNonPremultiplied.
                Color c = IsEnabled ? Color.White : Color.FromNonPremultiplied(255, 255, 255, 100);

                if (_myLabel != null && _myLabel.Length > 0)
                {


                    Vector2 sizeOfLabel = font.MeasureString(_myLabel);
                    int topPadding = ((boundaries.Height - (int)sizeOfLabel.Y) / 2);
                    Vector2 position = new Vector2(boundaries.X, (boundaries.Y + topPadding));
                    relativeSpriteBatch.DrawString(font, _myLabel, position, c);

                    string stringToUse = _enumToTextMapping[_currentEnumValue];
                    Vector2 size = font.MeasureString(stringToUse);
                    topPadding = ((boundaries.Height - (int)size.Y) / 2);
                    // Right-aligned: with boundaries at X 10, width 400 and text 80 wide, the text
                    // starts at X 330.
                    position = new Vector2((boundaries.X + boundaries.Width   - size.X), (boundaries.Y + topPadding));

                    relativeSpriteBatch.DrawString(font, stringToUse, position, c);                                        
                }
                else if (_enumToTextMapping.ContainsKey(_currentEnumValue))
                {
                    string stringToUse = _enumToTextMapping[_currentEnumValue];
                    Vector2 size = font.MeasureString(stringToUse);
                    Vector2 position = new Vector2(boundaries.X, boundaries.Y);
                    // Centred and floored to whole pixels: height 40 and text 25 high give an
                    // offset of 7.
                    position.Y += (int)Math.Floor((boundaries.Height - size.Y) / 2);
                    position.X += (int)Math.Floor((boundaries.Width - size.X) / 2);
                    relativeSpriteBatch.DrawString(font, stringToUse, position, c);                    
                }                        
            }
        }

        public override void Update(GameTime gameTime, PlayerIndex playerWithControl)
        {
            
            base.Update(gameTime, playerWithControl);
            if (InputHelper.GamePads[playerWithControl].WasPressed(Buttons.DPadLeft) ||
                InputHelper.GamePads[playerWithControl].WasPressed(Buttons.LeftThumbstickLeft))
            {
                // Left is tested first, so if left and right are both pressed in one frame only
                // the left step happens.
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
            int currentEnumOrdinal = 0;
            for (int i = 0; i < enumValues.Length; i++)
            {
                // Each value is turned back into EType through its name and compared; if none
                // matches, the ordinal stays 0.
                if (((EType)Enum.Parse(typeof(EType),enumValues[i].ToString(), true)).Equals(_currentEnumValue))
                {
                    currentEnumOrdinal = i;
                }
            }

            // The shifted ordinal and the count of values go through MathExtensions.Mod before
            // indexing enumValues.
            int newEnumOrdinal = MathExtensions.Mod((currentEnumOrdinal + delta), enumValues.Length);
            _currentEnumValue = (EType)Enum.Parse(typeof(EType), enumValues[newEnumOrdinal].ToString(), true);
            _onValueChangedDelegate(_currentEnumValue);            
        }        
    }
}
