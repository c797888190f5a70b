using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon.SpriteComputation;
using Microsoft.Xna.Framework;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive.Plies
{
    /// <summary>
    /// A pass is its own ply kind, distinct from moving or placing a piece.
    /// </summary>
    public enum HivePlyType { HivePly_Pass, HivePly_Movement, HivePly_Placement }
}
