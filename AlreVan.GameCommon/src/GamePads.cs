using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Helper class to work with GamePads.  This assumes up to four input devices
    /// available at any one time.
    /// </summary>
    public class GamePads
    {
        /// <summary>
        /// Indexed by the PlayerIndex value, so the order of the four helpers must match One to
        /// Four.
        /// </summary>
        private GamePadHelper[] gamePads = { 
                                               new GamePadHelper(PlayerIndex.One), 
                                               new GamePadHelper(PlayerIndex.Two), 
                                               new GamePadHelper(PlayerIndex.Three), 
                                               new GamePadHelper(PlayerIndex.Four) };

        /// <summary>
        /// Used to acess the instance of a GamePadHelper class associated with the given PlayerIndex.
        /// </summary>
        /// <param name="player"></param>
        /// <returns></returns>
        public GamePadHelper this[PlayerIndex player]
        {
            get { return gamePads[(int)player]; }
        }

        /// <summary>
        /// Call this every frame to update the available GamePads, if any.
        /// </summary>
        /// <param name="game"></param>
        public void Update(Game game)
        {
            foreach (GamePadHelper helper in gamePads)
            {
                helper.Update(game);
            }
        }

    }
}
