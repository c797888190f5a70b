/*
 * SetTag, ClearTag and ClearAll change one static dictionary, each under a lock on that
 * dictionary. Draw reads the same dictionary under the same lock. Draw does nothing while
 * debugging is off. Once it is on, Draw makes the batch and font on first use and writes one line
 * per tag, in the dictionary's key order, down from (10, 10).
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Named debug values (AI statistics and the like), set from any thread and drawn as
    /// "tag: value" lines in the top-left corner while DebugRenderer.Enabled is on.
    /// </summary>
    public class OnScreenDebugger : DrawableGameComponent
    {
        /// <summary>
        /// Static and shared by every caller; ordered by the default string comparer, which sets
        /// the order of the drawn lines.
        /// </summary>
        private static readonly SortedDictionary<string, string> tags = new SortedDictionary<string, string>();
        private static OnScreenDebugger singleton;

        private SpriteBatch batch;
        private SpriteFont font;

        private OnScreenDebugger(Game game)
            : base(game)
        {
            DrawOrder = int.MaxValue;
        }

        public static IGameComponent CreateSingleton(Game game)
        {
            if (singleton == null)
                singleton = new OnScreenDebugger(game);
            return singleton;
        }

        public static void SetTag(string tag, string value)
        {
            // The indexer overwrites an existing value, so a tag never shows on more than one
            // line.
            lock (tags) { tags[tag] = value; }
        }

        public static void ClearTag(string tag)
        {
            // Removing a tag that is not there changes nothing.
            lock (tags) { tags.Remove(tag); }
        }

        public static void ClearAll()
        {
            lock (tags) { tags.Clear(); }
        }

        public override void Draw(GameTime gameTime)
        {
            base.Draw(gameTime);
            if (!DebugRenderer.Enabled)
                return;

            // Loaded only once debugging is switched on.
            if (batch == null)
            {
                batch = new SpriteBatch(GraphicsDevice);
                font = MotiveUtil.LoadContent<SpriteFont>("Fonts/GillSansBold20");
            }
            Vector2 position = new Vector2(10, 10);
            batch.Begin();
            // The lock is held while the lines are drawn, so setters on other threads wait until
            // the frame's text is written.
            lock (tags)
            {
                foreach (KeyValuePair<string, string> tag in tags)
                {
                    batch.DrawString(font, tag.Key + ": " + tag.Value, position, Color.Yellow);
                    // With a LineSpacing of 30, lines land at y 10, 40, 70 and so on.
                    position.Y += font.LineSpacing;
                }
            }
            batch.End();
        }
    }
}
