#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AlreVan.GameCommon.Menus
{
    /// <summary>
    /// Similar to <see cref="MenuOptionRenderStrategy_Natural"/>, except that the
    /// options will be scaled to fit into the option viewing area.
    /// </summary>
    public class MenuOptionRenderStrategy_ScaledToFit : IMenuOptionRenderStrategy
    {
        public void LoadContent() { }

        /// <summary>
        /// Splits the viewing area equally between options, using integer division. For example,
        /// 301 / 4 gives 75 each, and the leftover pixel is unused.
        /// </summary>
        public void RecalculateOptionHeights(List<MenuOption> menuOptions, List<int> optionHeights, Rectangle optionViewingArea)
        {
            optionHeights.Clear();

            // With no options the list stays empty, which avoids dividing by zero.
            if (menuOptions.Count > 0)
            {
                int height = optionViewingArea.Height / menuOptions.Count;
                for (int i = 0; i < menuOptions.Count; i++)
                {
                    optionHeights.Add(height);
                }
            }
            
        }

        /// <summary>
        /// The menu option renderer needs to specify a location for the spinners to
        /// go if the menu is being used to select game settings. If not, I don't see
        /// how it'd be possible for users to tell which settings are for P1 and which
        /// are for P2.
        /// </summary>
        public void ShowPlayerHeadings(SpriteFont font, Color textColor, RelativeSpriteBatch spriteBatch,
                                       List<int> optionHeights, Rectangle optionViewingArea)
        {
            // This region draws the "P1" heading
            string p1Text = "P1";
            Vector2 textSize = font.MeasureString(p1Text);

            // Default to showing the headings as if every MenuOption was just
            // 75 pixels high.
            int height = 75;
            // The first option's height is the row height for the headings. With no heights, 75 is
            // used.
            if (optionHeights != null && optionHeights.Count > 0)
            {
                height = optionHeights[0];
            }

            // P1 is centred in the column from 0.5 to 0.75 of the width. For example, with width
            // 800 at X 0, its centre is at 400 + 100 = 500.
            int x = (int)Math.Round((double)optionViewingArea.X +
                                    0.5 * optionViewingArea.Width);
            x += (int)Math.Round(0.25 * optionViewingArea.Width / 2 - textSize.X / 2);
            // The heading is placed in a row one option-height above the area and centred
            // vertically in that row. Here height / 2 is integer division.
            int y = optionViewingArea.Y - height;
            y += (int)Math.Round((double)(height / 2 - (textSize.Y / 2.0f)));

            spriteBatch.DrawString(font, p1Text, new Vector2(x, y), textColor);

            // This region draws the "P2" heading
            string p2Text = "P2";
            textSize = font.MeasureString(p2Text);

            height = 75;
            if (optionHeights != null && optionHeights.Count > 0)
            {
                height = optionHeights[0];
            }
            
            // P2 is centred in the column from 0.75 to 1.0 of the width. For example, with width
            // 800, its centre is at 700.
            x = (int)Math.Round((double)optionViewingArea.X + 
                                        0.75 * optionViewingArea.Width);
            x += (int)Math.Round(0.25 * optionViewingArea.Width / 2 - textSize.X / 2);
            y = optionViewingArea.Y - height;
            y += (int)Math.Round((double)(height / 2 - (textSize.Y / 2.0f)));

            spriteBatch.DrawString(font, p2Text, new Vector2(x, y), textColor);
        }
    }
}
