/*
 * Carries only the type of a tile added to or removed from a player's tray, not the piece itself.
 */
using System;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
    public class PieceEventArgs : EventArgs
    {
        public HiveGamePieceType PieceType { get; private set; }

        public PieceEventArgs(HiveGamePieceType PieceType)
        {
            this.PieceType = PieceType;
        }
    }
}
