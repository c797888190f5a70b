/*
 * Each frame, once the dialog reports its content ready, reads the dialog's tab list and
 * ActiveTabIndex, stacks the tab names from the top-left of the title-safe area, and fits the
 * active page into the space right of the widest name. The layer keeps no tab state, so it shows
 * whatever the dialog holds at draw time.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Dialogs
{
    /// <summary>
    /// Draws a VerticalTabControlDialogScreen: the tab names down the left of the title-safe area,
    /// the active one highlighted, and the active tab's page scaled to fit the rest. The dialog
    /// itself moves between tabs.
    /// </summary>
    public class VerticalTabControlDialogScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> : ScreenLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        /// <summary>
        /// Pixels left between the widest tab name and the page area.
        /// </summary>
        private const int H_PADDING_AFTER_TABS = 20;
        /// <summary>
        /// Pixels added to the font's line spacing between stacked tab names.
        /// </summary>
        private const int V_PADDING_BETWEEN_TABS = 8;

        private VerticalTabControlDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _dialog;
        private SpriteFont _tabFont;

        public VerticalTabControlDialogScreenLayer(VerticalTabControlDialogScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> dialog)
            : base(dialog)
        {
            _dialog = dialog;
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();
            // Draw measures and writes every tab name with this font, so it must be loaded before
            // the first draw.
            _tabFont = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            // Tabs added since the last load are not drawn until the dialog has loaded them.
            if (!_dialog.ContentIsReady())
            {
                return;
            }

            List<Pair<string, Texture2D>> tabs = _dialog.GetTabs();
            Rectangle safeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();

            // The widest name decides where the page area starts; for example, names 120 and 180
            // pixels wide put the page at safeArea.X + 180 + 20.
            float tabsWidth = 0;
            foreach (Pair<string, Texture2D> tab in tabs)
            {
                tabsWidth = Math.Max(tabsWidth, _tabFont.MeasureString(tab.First).X);
            }

            Vector2 tabPosition = new Vector2(safeArea.X, safeArea.Y);
            for (int i = 0; i < tabs.Count; i++)
            {
                Color tabColor = (i == _dialog.ActiveTabIndex) ? Color.White : Color.Gray;
                spriteBatch.DrawString(_tabFont, tabs[i].First, tabPosition, tabColor);
                tabPosition.Y += _tabFont.LineSpacing + V_PADDING_BETWEEN_TABS;
            }

            // A negative index means no active tab, and a tab without a page texture shows only
            // its name.
            if (_dialog.ActiveTabIndex >= 0 && tabs[_dialog.ActiveTabIndex].Second != null)
            {
                Texture2D page = tabs[_dialog.ActiveTabIndex].Second;
                int pageAreaX = safeArea.X + (int)tabsWidth + H_PADDING_AFTER_TABS;
                Rectangle pageArea = new Rectangle(pageAreaX, safeArea.Y, safeArea.Right - pageAreaX, safeArea.Height);

                // Keeps the page's proportions and centres it in the area.
                float scale = Math.Min(pageArea.Width / (float)page.Width, pageArea.Height / (float)page.Height);
                // For example, an 800x600 area and a 400x400 page give scale min(2, 1.5) = 1.5, so
                // the page is drawn 600x600, offset 100 pixels right and 0 down.
                int width = (int)(page.Width * scale);
                int height = (int)(page.Height * scale);
                spriteBatch.Draw(page, new Rectangle(pageArea.X + (pageArea.Width - width) / 2, pageArea.Y + (pageArea.Height - height) / 2, width, height), Color.White);
            }
        }
    }
}
