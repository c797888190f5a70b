/*
 * A yes/no setting in a menu. It draws its label and value centered in its bounds, dimmed when
 * disabled, and flips the value when the controlling player presses left or right. Each flip
 * reports the new value through the change delegate, while SetValue changes it without calling the
 * delegate.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon.Menus
{
   public class GameSettingMenuOption_Bool : GameSettingMenuOption
   {
      public delegate void OnValueChanged(bool theNewValue);
      private OnValueChanged _onValueChangedDelegate;

      private string _myLabel;
      /// <summary>
      /// The refresh delegate, which the base constructor runs, can set this through SetValue
      /// before the label and change delegate are assigned.
      /// </summary>
      private bool _currentValue;

      public GameSettingMenuOption_Bool(string label, OnValueChanged onValueChangedDelegate, RefreshValueFromSettings refreshValueFromSettingsDelegate)
         : base(refreshValueFromSettingsDelegate)
      {
         _myLabel = label;
         _onValueChangedDelegate = onValueChangedDelegate;
      }

      public override void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries, SpriteFont font)
      {
         base.Draw(relativeSpriteBatch, boundaries);

         string text = _myLabel + ": " + (_currentValue ? " Yes" : " No");
         Vector2 textDimens = font.MeasureString(text);
         int textTopPadding = (boundaries.Height - (int)textDimens.Y) / 2;

         Color textColor = Color.White;
         if (this.IsEnabled == false)
         {
            // Disabled options are drawn in white at alpha 100 out of 255.
            textColor = Color.FromNonPremultiplied(255, 255, 255, 100);
         }

         float textLeftX = ((boundaries.Width - textDimens.X) / 2);
         relativeSpriteBatch.DrawString(font, text, new Vector2(boundaries.X + textLeftX, boundaries.Y + textTopPadding), textColor);
      }

      public override void Update(GameTime gameTime, PlayerIndex playerWithControl)
      {
         base.Update(gameTime, playerWithControl);

         // Any of these four presses flips the value once per frame, whatever IsEnabled is.
         if (
               InputHelper.GamePads[playerWithControl].WasPressed(Buttons.DPadLeft) ||
               InputHelper.GamePads[playerWithControl].WasPressed(Buttons.LeftThumbstickLeft) ||
               InputHelper.GamePads[playerWithControl].WasPressed(Buttons.DPadRight) ||
               InputHelper.GamePads[playerWithControl].WasPressed(Buttons.LeftThumbstickRight)
               )
         {
            ToggleValue();
         }
      }

      private void ToggleValue()
      {
         this._currentValue = !this._currentValue;
         this._onValueChangedDelegate(_currentValue);
      }

      public void SetValue(bool value)
      {
         _currentValue = value;
      }
   }
}
