/*
 * Sprite batch that draws in a fixed 1280×720 virtual space and maps it onto the real viewport
 * with one uniform scale and a centering offset, leaving bars on the spare sides.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;

namespace AlreVan.GameCommon
{
    public class RelativeSpriteBatch : SpriteBatch
    {
        #region Fields
        public const int fullWidth = 1280;
        public const int fullHeight = 720;
        /// <summary>
        /// Static, so every instance shares the values set by the latest Resize.
        /// </summary>
        private static float scale;
        private static Vector2 offset;
        #endregion

        public RelativeSpriteBatch(GraphicsDevice graphicsDevice) : base(graphicsDevice)
        {
            Resize();
        }

        public void Resize()
        {
            scale = Math.Min(this.GraphicsDevice.Viewport.Height / (float)fullHeight, this.GraphicsDevice.Viewport.Width / (float)fullWidth);
            // E.g. a 1920×1200 viewport gives scale min(1200/720, 1920/1280) = 1.5 and offset (0,
            // 60).
            offset = new Vector2((this.GraphicsDevice.Viewport.Width - fullWidth * scale) / 2f, (this.GraphicsDevice.Viewport.Height - fullHeight * scale) / 2f);
        }

        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
            this.Draw(texture, position, null, color);
        }
        public void Draw(Texture2D texture, Vector2 position, Rectangle? source, Color color)
        {
            this.Draw(texture, position * scale + offset, source, color, 0f, Vector2.Zero, scale, SpriteEffects.None, 0);
        }
    }
}
