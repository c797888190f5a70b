using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// A bar filled from the left by Percent (0 to 100) over a BackgroundColor rectangle.
    /// Percent may be written from other threads.
    /// </summary>
    public class ProgressBarScreenLayer : ScreenLayer
    {
        private static readonly Color FILL_COLOR = Color.White;
        private Texture2D _pixel;

        public Color BackgroundColor { get; set; }
        public Rectangle Boundaries { get; set; }
        public int Percent { get; set; }

        public ProgressBarScreenLayer() : this(null)
        {
        }

        public ProgressBarScreenLayer(IScreen screen) : base(screen)
        {
            BackgroundColor = Color.DarkGray;
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            // Made here so it is always created on the drawing thread.
            if (_pixel == null)
            {
                _pixel = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
                _pixel.SetData(new[] { Color.White });
            }

            Rectangle boundaries = Boundaries;
            int percent = MathHelper.Clamp(Percent, 0, 100);
            spriteBatch.Draw(_pixel, boundaries, BackgroundColor);
            spriteBatch.Draw(_pixel, new Rectangle(boundaries.X, boundaries.Y, boundaries.Width * percent / 100, boundaries.Height), FILL_COLOR);
        }
    }
}
