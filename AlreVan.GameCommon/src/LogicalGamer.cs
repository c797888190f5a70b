using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Maps the game's logical gamers to controller pads (One to PlayerIndex.One and so on until changed).
    /// </summary>
    public static class LogicalGamer
    {
        private static readonly PlayerIndex[] playerIndices = { PlayerIndex.One, PlayerIndex.Two, PlayerIndex.Three, PlayerIndex.Four };

        public static PlayerIndex GetPlayerIndex(LogicalGamerIndex index)
        {
            return playerIndices[(int)index];
        }

        public static void SetPlayerIndex(LogicalGamerIndex index, PlayerIndex playerIndex)
        {
            playerIndices[(int)index] = playerIndex;
        }

        /// <summary>The gamer signed in on that logical gamer's pad, or null when nobody is.</summary>
        public static SignedInGamer GetSignedInGamer(LogicalGamerIndex index)
        {
            return Gamer.SignedInGamers[GetPlayerIndex(index)];
        }
    }
}
