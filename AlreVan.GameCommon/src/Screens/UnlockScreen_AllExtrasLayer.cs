/*
 * Lays out and draws a panel listing every unlockable extra from the owning unlock screen. Refresh
 * stacks one boundary box per extra under a heading area and builds a text layer showing how to
 * unlock it. LoadContent_DuringLoadingScreen loads the extras' textures, a one-pixel texture and
 * three fonts, which Draw needs. Draw paints the background, the heading, each extra's border,
 * image and title, and then the description layers.
 */
#region Using Statements
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AlreVan.GameCommon.Screens
{
    public class UnlockScreen_AllExtrasLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : ScreenLayer
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        UnlockScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> _unlockScreen;
        List<UnlockableExtra> _allExtras;
        public SpriteFont Font_heading;
        public SpriteFont Font_titles;
        public SpriteFont Font_descriptions;
        List<TextBlobScreenLayer> _layersFromUnlockableExtras;
        /// <summary>
        /// Set once content has loaded, so a later Refresh loads textures for the newly fetched
        /// extras itself.
        /// </summary>
        bool _contentLoaded;
        Texture2D _pixelTexture;

        public Rectangle BoundingRectangle { get; set; }

        public int BorderThickness = 1;
        public Color BackgroundColor = Color.Black;
        public Color BorderColor = Color.White;
        public Color BorderColorForExtras = Color.White;
        public Color TextColor = Color.White;
        public int Padding = 15;
        public int HeadingHeight = 100;
        public int MarginBetweenExtras = 25;

        public UnlockScreen_AllExtrasLayer(UnlockScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> Screen)
            : base(Screen)
        {
            _unlockScreen = Screen;
            _layersFromUnlockableExtras = new List<TextBlobScreenLayer>();
            // BoundingRectangle still holds its default value here, so the layout is based on an
            // empty area until Refresh runs again after the rectangle is set.
            Refresh();
        }

        public void Refresh()
        {
            _allExtras = _unlockScreen.GetUnlockableExtras();
            // Extras are stacked top to bottom: with the defaults and an 800-wide rectangle at
            // (0,0), the first box is at (15,115), 770 wide and TEXTURE_HEIGHT + 30 high, and each
            // later box starts TEXTURE_HEIGHT + 55 lower.
            int x = BoundingRectangle.X + Padding;
            int y = BoundingRectangle.Y + HeadingHeight + Padding;
            int width = BoundingRectangle.Width - (Padding * 2);
            int height = UnlockableExtra.TEXTURE_HEIGHT + Padding * 2;
            foreach (UnlockableExtra UE in _allExtras)
            {
                UE.Boundary = new Rectangle(x, y, width, height);
                y += height + MarginBetweenExtras;
            }
            if (_contentLoaded)
            {
                LoadTextures();
            }

            // The old description layers are dropped because every extra gets a new one on each
            // Refresh.
            _layersFromUnlockableExtras.Clear();
            // This reserves room above each description for the title line, which Draw writes at
            // Boundary.Y + Padding.
            int titleOffset = 25;
            foreach (UnlockableExtra UE in _allExtras)
            {
                UE.DescriptionScreenLayer = new TextBlobScreenLayer(_unlockScreen, UE.HowToUnlock);

                // The description sits to the right of the image and below the title: x skips
                // Padding, the texture width and Padding again, and with the defaults y is
                // Boundary.Y + 55 and the height is Boundary.Height - 70, which is TEXTURE_HEIGHT
                // - 40 for the boxes built above.
                x = UE.Boundary.X + Padding + UnlockableExtra.TEXTURE_WIDTH + Padding;
                y = UE.Boundary.Y + Padding + titleOffset + Padding;

                UE.DescriptionScreenLayer.BoundingRectangle = new Rectangle(x, y,
                                                                            UE.Boundary.Width - (Padding + UnlockableExtra.TEXTURE_WIDTH + Padding) - Padding,
                                                                            UE.Boundary.Height - (Padding + titleOffset + Padding) - Padding);
                UE.DescriptionScreenLayer.BorderColor = Color.Black;

                _layersFromUnlockableExtras.Add(UE.DescriptionScreenLayer);
            }
            
        }

        private void LoadTextures()
        {
            foreach(UnlockableExtra UE in _allExtras)
            {
                UE.LoadTexture();
            }
        }

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            LoadTextures();

            // Draw stretches and tints this 1x1 white texture to fill any rectangle in a solid
            // colour.
            _pixelTexture = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            _pixelTexture.SetData<Color>(new[] { Color.White });

            Font_heading = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold60");
            Font_titles = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold24");
            Font_descriptions = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold20");

            _contentLoaded = true;
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            // Draw a background and border around the whole screen
            ((SpriteBatch)spriteBatch).Draw(_pixelTexture, BoundingRectangle, BackgroundColor);
            MotiveUtil.DrawBorder(spriteBatch, BoundingRectangle, BorderThickness, BorderColor);

            // Draw the heading text.
            string text = "Unlockable Extras";
            // The heading is centred horizontally: its x is the rectangle's left edge plus half
            // the width left over after the text.
            float width = Font_heading.MeasureString(text).X;
            spriteBatch.DrawString(Font_heading,
                                   text,
                                   new Vector2(BoundingRectangle.X + (BoundingRectangle.Width - width) / 2, BoundingRectangle.Y),
                                   TextColor);

            // Draw an outline for each extra, then the image.
            foreach (UnlockableExtra UE in _allExtras)
            {
                MotiveUtil.DrawBorder(spriteBatch, UE.Boundary, 1, BorderColorForExtras);

                // An extra whose texture is not loaded still gets its border and title, but no
                // image.
                if (UE.ImageTexture != null)
                {
                    ((SpriteBatch)spriteBatch).Draw(UE.ImageTexture,
                                     new Rectangle(UE.Boundary.X + Padding,
                                                   UE.Boundary.Y + Padding,
                                                   UnlockableExtra.TEXTURE_WIDTH, UnlockableExtra.TEXTURE_HEIGHT),
                                     Color.White);
                }

                // Draw the title of this extra
                int titleX = UE.Boundary.X + Padding + UnlockableExtra.TEXTURE_WIDTH + Padding;
                spriteBatch.DrawString(Font_titles,
                                       UE.GameName + " - " + UE.ExtraName,
                                       new Vector2(titleX, UE.Boundary.Y + Padding),
                                       TextColor);
            }

            // Description layers are drawn after the loop so their text lies over the boxes drawn
            // above.
            foreach (TextBlobScreenLayer TBSL in _layersFromUnlockableExtras)
            {
                TBSL.Draw(gameTime, spriteBatch);
            }
            
        }
    }
}
