/*
 * Covers the whole current viewport with one color at a fixed opacity, drawn on top of whatever
 * the base layer draws. A 1x1 white texture, created per instance, is stretched to the viewport
 * and tinted.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Dialogs
{
    public class SemiTransparentScreenLayer : ScreenLayer
    {
        private static float DEFAULT_ALPHA = 0.5f;
        private static Color DEFAULT_COLOR = Color.Black;

        private Texture2D _pixel;
        private Color _color;
        private float _alpha;

        public SemiTransparentScreenLayer(IScreen screen)
            : this(screen, DEFAULT_ALPHA)
        {
        }

        public SemiTransparentScreenLayer(IScreen screen, float alpha)
            : this(screen, alpha, DEFAULT_COLOR)
        {
        }

        public SemiTransparentScreenLayer(IScreen screen, float alpha, Color color) : base(screen)
        {
            _alpha = alpha;

            _pixel = new Texture2D(GameBase.GraphicsDevice, 1, 1, false, SurfaceFormat.Color);
            _pixel.SetData(new[] { Color.White });

            _color = color;
            // Alpha is forced to full so that opacity comes only from _alpha. Color times alpha
            // scales every channel, so black at 0.5 halves each channel.
            _color.A = 255;
        }

        public override void Draw(GameTime gameTime, RelativeSpriteBatch spriteBatch)
        {
            // The base content is drawn first so the overlay lies over it.
            base.Draw(gameTime, spriteBatch);

            int width, height;
            width = GameBase.GraphicsDevice.Viewport.Width;
            height = GameBase.GraphicsDevice.Viewport.Height;

            spriteBatch.Draw(_pixel, new Rectangle(0, 0, width, height), _color * _alpha);
        }
    }
}
