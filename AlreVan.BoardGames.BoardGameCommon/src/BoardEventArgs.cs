using System;

namespace AlreVan.BoardGames.BoardGameCommon
{
	public class PieceAddedEventArgs<TGamePiece> : EventArgs
	{
		public TGamePiece PieceAdded { get; private set; }

		public PieceAddedEventArgs(TGamePiece pieceAdded)
		{
			PieceAdded = pieceAdded;
		}
	}

	public class PieceRemovedEventArgs<TGamePiece> : EventArgs
	{
		public TGamePiece PieceRemoved { get; private set; }

		public PieceRemovedEventArgs(TGamePiece pieceRemoved)
		{
			PieceRemoved = pieceRemoved;
		}
	}

	/// <summary>
	/// Raised before the piece leaves OldCoords. A listener that animates the move calls
	/// PlyFinished when it is done; PlyFinished may be null.
	/// </summary>
	public class PieceMovedEventArgs<TCoord, TGamePiece> : EventArgs
	{
		public TGamePiece Piece { get; private set; }
		public TCoord OldCoords { get; private set; }
		public TCoord NewCoords { get; private set; }
		public PlyFinishedCallback PlyFinished { get; private set; }

		public PieceMovedEventArgs(TGamePiece piece, TCoord oldCoords, TCoord newCoords, PlyFinishedCallback plyFinished)
		{
			Piece = piece;
			OldCoords = oldCoords;
			NewCoords = newCoords;
			PlyFinished = plyFinished;
		}
	}

	/// <summary>
	/// PossibleMoves is null when every highlight should be hidden.
	/// </summary>
	public class PossibleMovesChangedEventArgs<TCoord> : EventArgs
	{
		public System.Collections.Generic.IEnumerable<TCoord> PossibleMoves { get; private set; }

		public PossibleMovesChangedEventArgs(System.Collections.Generic.IEnumerable<TCoord> possibleMoves)
		{
			PossibleMoves = possibleMoves;
		}
	}

	/// <summary>
	/// Listeners read the new cursor state from the board itself.
	/// </summary>
	public class CursorChangedEventArgs<TCoord, TCoordF> : EventArgs
	{
	}

	public class PieceChangedEventArgs<TCoord, TGamePiece> : EventArgs
	{
	}
}
