/*
 * Notify puts each message and its duration in a static queue under a lock on that queue, so it
 * works before the component exists. On each Update the game thread counts down the current toast
 * by the elapsed frame time and disposes it once it reaches zero. In the same Update it takes the
 * next queued message and makes a new toast from it. Draw places that toast centred at the top of
 * the title-safe area. Messages stay queued until the instance returned by CreateSingleton is
 * updated by the game.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Shows Notify messages as toasts (ToastNotification), one at a time in the order they came,
    /// over everything else at the top of the title-safe area. Notify may be called from any
    /// thread; the toasts are made and drawn on the game thread.
    /// </summary>
    public class MessageBoxUtil : DrawableGameComponent
    {
        /// <summary>
        /// Used by the one-argument Notify.
        /// </summary>
        private const int DEFAULT_DURATION_MS = 3000;
        /// <summary>
        /// Serves as the gap below the top of the safe area and is also passed to the toast's own
        /// Draw.
        /// </summary>
        private const int PADDING = 10;
        private static readonly Queue<KeyValuePair<string, int>> pending = new Queue<KeyValuePair<string, int>>();
        /// <summary>
        /// After the first call, CreateSingleton hands back this same instance and ignores the game
        /// it is given.
        /// </summary>
        private static MessageBoxUtil singleton;

        private ToastNotification current;
        private SpriteBatch batch;
        private SpriteFont font;

        private MessageBoxUtil(Game game)
            : base(game)
        {
            // The highest draw order puts the toast after every component with a lower DrawOrder.
            DrawOrder = int.MaxValue;
        }

        public static IGameComponent CreateSingleton(Game game)
        {
            if (singleton == null)
                singleton = new MessageBoxUtil(game);
            return singleton;
        }

        public static void Notify(string message)
        {
            Notify(message, DEFAULT_DURATION_MS);
        }

        public static void Notify(string message, int durationInMilliseconds)
        {
            lock (pending)
            {
                pending.Enqueue(new KeyValuePair<string, int>(message, durationInMilliseconds));
            }
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            batch = new SpriteBatch(GraphicsDevice);
            font = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold20");
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (current != null)
            {
                // Elapsed time is cut to whole milliseconds, so at about 16.67 ms a frame a 3000
                // ms toast loses 16 per frame and lasts about 188 frames.
                current.RemainingMilliseconds -= (int)gameTime.ElapsedGameTime.TotalMilliseconds;
                if (current.RemainingMilliseconds <= 0)
                {
                    current.Dispose();
                    current = null;
                }
            }
            // Checked again after disposal, so the next message starts in the same frame the old
            // toast ends.
            if (current == null)
            {
                lock (pending)
                {
                    if (pending.Count > 0)
                    {
                        KeyValuePair<string, int> next = pending.Dequeue();
                        current = new ToastNotification(Game, next.Key, next.Value, null);
                    }
                }
            }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);

            // The font is null until LoadContent has run, and nothing is drawn before then.
            if (current != null && font != null)
            {
                Rectangle safeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();
                batch.Begin(SpriteSortMode.Deferred, BlendState.AlphaBlend);
                // The left edge is the safe-area centre minus half the toast width; with a centre
                // at 640 and a width of 300 the toast starts at x 490.
                current.Draw(safeArea.Center.X - current.Width / 2, safeArea.Top + PADDING, current.Width, PADDING, batch, font);
                batch.End();
            }
        }
    }
}
