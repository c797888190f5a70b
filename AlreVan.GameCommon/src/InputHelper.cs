using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Game component that refreshes the shared static gamepad state once per frame.
    /// </summary>
    public class InputHelper : GameComponent
    {
        public InputHelper(Game game)
            : base(game)
        {
        }

        /// <summary>
        /// Current state of gamepads
        /// </summary>
        public static GamePads GamePads = new GamePads();

        /// <summary>
        /// Allows the game component to update itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        public override void Update(GameTime gameTime)
        {
            // GamePads is static, so every instance updates the same state; registering more than
            // one would update it several times per frame.
            base.Update(gameTime);

            // Update game pads
            GamePads.Update(Game);

        }
    }
}
