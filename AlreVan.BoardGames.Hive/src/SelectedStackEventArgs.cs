/*
 * Reports a change of the HUD's highlighted tray stack, giving the piece type highlighted before
 * and after the change.
 */
using System;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
    public class SelectedStackEventArgs : EventArgs
    {
        public HiveGamePieceType OldStack { get; private set; }
        public HiveGamePieceType NewStack { get; private set; }

        public SelectedStackEventArgs(HiveGamePieceType OldStack, HiveGamePieceType NewStack)
        {
            this.OldStack = OldStack;
            this.NewStack = NewStack;
        }
    }
}
