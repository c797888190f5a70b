using System;
using System.Collections;
using System.Reflection;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// The crash screen run after the game has thrown: the exception's message is the window
    /// title, and its full text is drawn on a dark red screen when a font can be loaded (the
    /// crash may have come from missing content, so the screen stays plain otherwise). Escape,
    /// Back or closing the window ends it.
    /// </summary>
    public class ExceptionGame : Microsoft.Xna.Framework.Game
    {
        private readonly Exception exception;
        private SpriteBatch batch;
        private SpriteFont font;
        private string text;

        public ExceptionGame(Exception exception)
        {
            this.exception = exception;
            // MonoGame deletes a disposed game's GL context at the next Present, which would be
            // this game's, on a display that is gone by then (segfault); the old context is left.
            FieldInfo staleContexts = typeof(GraphicsDevice).GetField("_disposeContexts", BindingFlags.NonPublic | BindingFlags.Static);
            IList contexts = staleContexts == null ? null : staleContexts.GetValue(null) as IList;
            if (contexts != null)
                contexts.Clear();
            new GraphicsDeviceManager(this) { PreferredBackBufferWidth = 1280, PreferredBackBufferHeight = 720 };
            Content.RootDirectory = "Content";
            Console.Error.WriteLine(exception);
        }

        protected override void LoadContent()
        {
            Window.Title = "Crashed: " + exception.Message;
            batch = new SpriteBatch(GraphicsDevice);
            try
            {
                font = Content.Load<SpriteFont>("Fonts/GillSansBold20");
            }
            catch (Exception)
            {
                return;
            }
            // Characters the font lacks would make DrawString throw.
            StringBuilder builder = new StringBuilder();
            foreach (char c in exception.ToString())
                builder.Append(c == '\n' || font.Characters.Contains(c) ? c : '?');
            text = builder.ToString();
        }

        protected override void Update(GameTime gameTime)
        {
            if (Keyboard.GetState().IsKeyDown(Keys.Escape) || GamePad.GetState(PlayerIndex.One).IsButtonDown(Buttons.Back))
                Exit();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.DarkRed);
            if (text != null)
            {
                batch.Begin();
                batch.DrawString(font, text, new Vector2(20, 20), Color.White);
                batch.End();
            }
            base.Draw(gameTime);
        }
    }
}
