/*
 * Draws a menu option as one line of text centered in its bounds, white when enabled and faded
 * when disabled. The bounds-only Draw loads the menu font on first use and passes it to the
 * overload that takes a font, which lets the base option draw first and then draws the text on
 * top.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Menus
{
    public class TextMenuOption : MenuOption
    {
        String myText;
        SpriteFont font;

        public TextMenuOption(String optionText, MenuOption.OnSelected onSelectedDelegate, Boolean Enabled) : base(onSelectedDelegate)
        {
            myText = optionText;
            IsEnabled = Enabled;
        }

        public TextMenuOption(String optionText, MenuOption.OnSelected onSelectedDelegate, MenuOption.OnHover onHoverDelegate, Boolean Enabled) : base(onSelectedDelegate, onHoverDelegate)
        {
            myText = optionText;
            IsEnabled = Enabled;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
        }

        public override void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries)
        {
            // Load our font
            if (font == null)
            {
                font = MotiveUtil.LoadContent<SpriteFont>("Fonts/MainMenu");
            }

            Draw(relativeSpriteBatch, boundaries, font);
        }

        public void Draw(RelativeSpriteBatch relativeSpriteBatch, Rectangle boundaries, SpriteFont font)
        {
            base.Draw(relativeSpriteBatch, boundaries);

            Vector2 stringSize = font.MeasureString(myText);
            // Integer division centers the text vertically: a 50-pixel-high box and 20-pixel-high
            // text give 15 pixels above. Text taller than the box gives a negative padding, so it
            // spills above the top.
            int VerticalPadding = (boundaries.Height - (int)stringSize.Y) / 2;

            // Disabled options stay white but are drawn at alpha 100 out of 255.
            Color FontColor = IsEnabled ? Color.White : Color.FromNonPremultiplied(255, 255, 255, 100);

            float HorizontalPadding = ((boundaries.Width - stringSize.X) / 2);


            relativeSpriteBatch.DrawString(font, myText, new Vector2(boundaries.X + HorizontalPadding, boundaries.Y + VerticalPadding), FontColor);
        }
    }
}
