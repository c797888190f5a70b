/*
 * Events a board exposes so observers can follow resets, pieces being added, removed, moved or
 * changed, cursor changes and changes to possible moves. They are typed by the board's space,
 * piece, integer-coordinate and float-coordinate types.
 */
using System;

namespace AlreVan.BoardGames.BoardGameCommon
{
	public interface IObservableBoard<TBoardSpace, TGamePiece, TBoardCoord, TBoardCoordF>
		where TBoardSpace : IBoardSpace<TBoardCoord, TBoardSpace>
		where TGamePiece : IGamePiece
		where TBoardCoord : IBoardCoord
		where TBoardCoordF : IBoardCoordF
	{
		event EventHandler<EventArgs> StateReset;
		event EventHandler<PieceAddedEventArgs<TGamePiece>> PieceAdded;
		event EventHandler<PieceRemovedEventArgs<TGamePiece>> PieceRemoved;
		event EventHandler<CursorChangedEventArgs<TBoardCoord, TBoardCoordF>> CursorChanged;
		event EventHandler<PieceMovedEventArgs<TBoardCoord, TGamePiece>> PieceMoved;
		event EventHandler<PieceChangedEventArgs<TBoardCoord, TGamePiece>> PieceChanged;
		event EventHandler<PossibleMovesChangedEventArgs<TBoardCoord>> PossibleMovesChanged;
	}
}
