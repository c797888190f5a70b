/*
 * Screen layer that draws a button icon and a buy prompt at fixed coordinates, but only while
 * GuideUtil reports trial mode. Font and icon are loaded in LoadContent_DuringLoadingScreen, which
 * must run before Draw.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon.Screens
{
    public class BuyNowScreenLayer : ScreenLayer
    {
        #region Fields
        protected SpriteFont font;
        protected Texture2D xButton;

        protected String pleaseBuyString = "Buy & Unlock full game";
        protected Color textColor = Color.White;

        public Int32 yOffset_text = 655;
        public Int32 xOffset_buyGame = 550;
        protected Int32 buttonWidth = 40;
        protected Int32 buttonHeight = 40;
        protected Int32 paddingBetweenTextAndButtons = 10;
        #endregion

        #region Initialization
        public BuyNowScreenLayer(IScreen Screen)
            : base(Screen)
        {
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();
            this.font = MotiveUtil.LoadContent<SpriteFont>(GameBase.Settings.MENUFONT);
            this.xButton = MotiveUtil.LoadContent<Texture2D>("Textures/xboxControllerButtonX_40");
        }
        #endregion

        #region Render
        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            if (GuideUtil.IsTrialMode)
            {
                // Only the top-left buttonWidth by buttonHeight pixels of the icon texture are
                // drawn.
                spriteBatch.Draw(xButton, new Vector2(xOffset_buyGame, yOffset_text), new Rectangle(0, 0, buttonWidth, buttonHeight), textColor);
                // The text starts after the icon plus padding: 550 + 40 + 10 = 600.
                Int32 x = xOffset_buyGame + buttonWidth + paddingBetweenTextAndButtons;
                // DrawString is the inherited SpriteBatch method, so unlike the icon its position
                // gets no scale or offset from RelativeSpriteBatch.
                spriteBatch.DrawString(font, pleaseBuyString, new Vector2(x, yOffset_text), textColor);
            }
        }
        #endregion
    }
}
