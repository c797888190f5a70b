/*
 * Event data holding the previously selected and newly selected Hive piece, set once in the
 * constructor and read-only afterwards.
 */
using System;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive
{
	public class SelectedPieceChangedEventArgs : System.EventArgs
	{
		public SelectedPieceChangedEventArgs(IHiveGamePiece OldSelected, IHiveGamePiece NewSelected)
		{
			this.OldSelected = OldSelected;
			this.NewSelected = NewSelected;
		}

		public BoardGames.Hive.GamePieces.IHiveGamePiece NewSelected { get; private set; }
		public BoardGames.Hive.GamePieces.IHiveGamePiece OldSelected { get; private set; }
	}
}
