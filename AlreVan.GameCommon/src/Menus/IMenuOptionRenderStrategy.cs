using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Menus {
    /// <summary>
    /// Interface defining all of the methods the GameMenu needs to render
    /// each of the MenuOption strategies it can generate.
    /// 
    /// This strategy pattern will allow us to easily and cleanly support new
    /// and differing ways to present data to the user:  special fonts for
    /// particular kinds of menu options, a player's initials blinking in a
    /// red color instead of yellow when the player's On A Roll, etc.    
    /// </summary>
    public interface IMenuOptionRenderStrategy {
        void LoadContent();

        /// <summary>
        /// optionHeights is filled for the menuOptions list, so both lists must line up index by
        /// index.
        /// </summary>
        void RecalculateOptionHeights(List<MenuOption> menuOptions, 
                                      List<int> optionHeights,
                                      Rectangle optionViewingArea);

        /// <summary>
        /// The heights used here should come from the last RecalculateOptionHeights for the same
        /// viewing area.
        /// </summary>
        void ShowPlayerHeadings( SpriteFont font, Color textColor,
                                 RelativeSpriteBatch spriteBatch,
                                 List<int> optionHeights, 
                                 Rectangle optionViewingArea );
    }
}
