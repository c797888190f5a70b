/*
 * Shows frames per second in the top-left corner, but only while the rate is under 60. Draw counts
 * frames, Update turns the count into a rate once per second and rebuilds the text, and nothing is
 * drawn until LoadContent_DuringLoadingScreen has created the sprite batch and font.
 */
using System;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    public class FrameRateCounter : DrawableGameComponent, ILoadDuringLoadingScreen
    {
        private SpriteBatch _spriteBatch;
        private SpriteFont _spriteFont;

        int frameRate;
        int frameCounter;
        TimeSpan elapsedTime = TimeSpan.Zero;

        StringBuilder framerate_builder;

        bool isLoaded;


        public FrameRateCounter(Game game)
            : base(game)
        {
            // The highest draw order draws this after the other components, so the text sits on
            // top.
            this.DrawOrder = int.MaxValue;
            // The builder has a fixed capacity and maximum of 64 characters.
            framerate_builder = new StringBuilder(64, 64);
        }

        public void LoadContent_DuringLoadingScreen()
        {
            _spriteBatch = new SpriteBatch(GraphicsDevice);
            _spriteFont = Game.Content.Load<SpriteFont>(@"Fonts/FpsFont");
            isLoaded = true;
        }

        public override void Update(GameTime gameTime)
        {
            elapsedTime += gameTime.ElapsedGameTime;

            // The part over one second is kept: 0.99 s plus a 0.0167 s frame gives 1.0067 s, which
            // leaves 0.0067 s toward the next second.
            if (elapsedTime > TimeSpan.FromSeconds(1))
            {
                elapsedTime -= TimeSpan.FromSeconds(1);
                frameRate = frameCounter;
                frameCounter = 0;
            }

            framerate_builder.Length = 0;
            framerate_builder.Append("fps: ");
            framerate_builder.Concat(frameRate);
        }
        public override void Draw(GameTime gameTime)
        {
            // Frames are counted here, so the rate measures draws rather than updates.
            frameCounter++;
            if (frameRate < 60)
            {
                // SpriteBatch draws the builder itself, so no string is made per frame.
                DrawString(framerate_builder, 32, 32);
            }
        }

        private void DrawString(StringBuilder strBuilderToDraw, int x, int y)
        {
            if (isLoaded)
            {
                _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                // A black copy one pixel down and to the right gives the white text a drop shadow.
                _spriteBatch.DrawString(_spriteFont, strBuilderToDraw, new Vector2((float)(x+1), (float)(y+1)), Color.Black);
                _spriteBatch.DrawString(_spriteFont, strBuilderToDraw, new Vector2(x, y), Color.White);
                _spriteBatch.End();
            }
        }

        private void DrawString(string strToDraw, int x, int y)
        {
            if (isLoaded)
            {
                _spriteBatch.Begin(SpriteSortMode.Immediate, BlendState.AlphaBlend);
                _spriteBatch.DrawString(_spriteFont, strToDraw, new Vector2((float)(x + 1), (float)(y + 1)), Color.Black);
                _spriteBatch.DrawString(_spriteFont, strToDraw, new Vector2(x, y), Color.White);
                _spriteBatch.End();
            }
        }
    }
}
