using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// a ScreenLayer class that draws an image centered
    /// onto the screen.  You can subclass this to do custom drawing.
    /// </summary>
    public class SimpleTextureScreenLayer : IScreenLayer, ILoadDuringLoadingScreen
    {
        private Texture2D texture;
        private string imagePath;

        protected RelativeSpriteBatch batch;
        private int viewportWidth;
        private int viewportHeight;

        #region IScreenLayer Members

        public Camera Camera { get; private set; }
        public bool IsVisible { get; set; }
        public int DrawOrder { get; set; }
        public IScreen Screen { get; set; }

        #endregion

        public SimpleTextureScreenLayer() : this(null, null)
        {
           
        }

        public SimpleTextureScreenLayer(IScreen Screen, string ImagePath)
        {
            IsVisible = true;
            this.Screen = Screen;
            SetImagePath(ImagePath);
            Camera = null;
        }

        public void SetImagePath(string ImagePath)
        {
            imagePath = ImagePath;
        }

        #region ILoadDuringLoadingScreen Members

        virtual public void LoadContent_DuringLoadingScreen()
        {
            // The batch and viewport size are created once and kept until Shutdown.
            if (batch == null)
            {
                // A layer with no screen cannot reach the graphics device.
                FakeNunit.Assert.NotNull(Screen, "You must specify what screen this ScreenLayer belongs to.");
                IGraphicsDeviceService graphicsService = Screen.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                batch = new RelativeSpriteBatch(graphicsService.GraphicsDevice);
                viewportWidth = graphicsService.GraphicsDevice.Viewport.Width;
                viewportHeight = graphicsService.GraphicsDevice.Viewport.Height;
            }

            // No texture is loaded without a path, and Draw then draws nothing.
            if (!string.IsNullOrEmpty(imagePath))
            {
                texture = MotiveUtil.LoadContent<Texture2D>(imagePath);
            }
        }

        public void Resize()
        {
            batch.Resize();
        }

        public void Update(GameTime gameTime)
        {
            // this doesn't really need to do anything at this moment
        }


        public virtual void Draw(GameTime gameTime)
        {
            // Covers drawing before LoadContent_DuringLoadingScreen has run or after Shutdown.
            if (batch == null)
            {
                IGraphicsDeviceService graphicsService = Screen.Game.Services.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                batch = new RelativeSpriteBatch(graphicsService.GraphicsDevice);
                viewportWidth = graphicsService.GraphicsDevice.Viewport.Width;
                viewportHeight = graphicsService.GraphicsDevice.Viewport.Height;
            }

            // Subclasses draw inside this Begin/End pair through the two-argument overload.
            batch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);

            Draw(gameTime, batch);

            batch.End();
        }

        public virtual void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            // only draw the image if we should.

            if (texture != null)
            {
                int textureWidth = texture.Width;
                int textureHeight = texture.Height;
                // Centres on the viewport size captured when the batch was made; a texture larger
                // than the viewport gets a negative position.
                Vector2 imageDrawPosition = new Vector2((viewportWidth - textureWidth) / 2.0f,
                                                        (viewportHeight - textureHeight) / 2.0f);

                if (!string.IsNullOrEmpty(imagePath))
                {
                    spriteBatch.Draw(texture, imageDrawPosition, Color.White * GetOpacity());
                }
            }
        }
        
        /// <summary>
        /// Subclasses can override this method to determine what the opacity of the
        /// texture is.  This can be used in scenarios where you want to fade in or
        /// fade out the background layer, such as in a color sequence screen.
        /// </summary>
        /// <returns></returns>
        public virtual float GetOpacity()
        {
            return 1.0f;
        }

        public virtual void Shutdown()
        {
            // Safe to call twice; the next Draw recreates the batch.
            if (batch != null)
            {
                batch.Dispose();
                batch = null;
            }
        }

        #endregion
    }
}
