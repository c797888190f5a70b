/*
 * Settings menu layer whose options are all game settings: it draws each option with the hover or
 * navigation font, adds P1 and P2 column headings through the render strategy, and passes refresh
 * and update calls on to the options.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon.Menus
{
    public class SettingsMenuScreenLayer : MenuScreenLayer
    {
        public SettingsMenuScreenLayer(IScreen Screen) : base(Screen) {}

        public override void LoadContent_DuringLoadingScreen()
        {
 	        base.LoadContent_DuringLoadingScreen();

            // Option heights are computed once content has loaded, and Draw hands them to the
            // headings.
            RecalculateOptionHeights();
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
		    base.Draw(gameTime, spriteBatch);

            RenderStrategy.ShowPlayerHeadings(menuNavigationFont, textColor, spriteBatch, optionHeights,
                                              optionViewingArea);
        }

        protected override void DrawOption(MenuOption option, RelativeSpriteBatch relativeSpriteBatch, Rectangle boundingRectangle)
        {
            // Every option must be a GameSettingMenuOption, here and in the methods below; an
            // option of any other type fails the cast.
            if (option.IsHovered)
            {
                ((GameSettingMenuOption)option).Draw(relativeSpriteBatch, boundingRectangle, menuHoverFont);
            }
            else
            {
                ((GameSettingMenuOption)option).Draw(relativeSpriteBatch, boundingRectangle, menuNavigationFont);
            }
            
        }

        public void RefreshAllOptions()
        {
		    foreach (GameSettingMenuOption SMO in menuOptions)
                SMO.Refresh();
        }

        public void UpdateHoveredOption(GameTime gameTime, PlayerIndex playerWithControl)
        {
		    // An index of -1 means no option is selected, so nothing is updated.
		    if (SelectedOptionIndex > -1)
                ((GameSettingMenuOption)GetSelectedOption()).Update(gameTime, playerWithControl);
        }
    }
}
