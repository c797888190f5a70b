/*
 * A square-grid board space whose eight neighbor coordinates come from static helpers on
 * SquareSpace. Each coordinate's neighbor list is built on first request and cached in a static
 * dictionary. Because the dictionary is a static field of a generic class, there is one cache per
 * TBoardSpace type, shared by every space of that type.
 */
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	public class SquareSpace<TBoardSpace> : BoardSpace<BoardCoord2D,TBoardSpace> where TBoardSpace : SquareSpace<TBoardSpace>, new()
	{
		/// <summary>
		/// Keyed by BoardCoord2D, whose Equals and hash code go by X and Y, so spaces at the same
		/// coordinate share one list.
		/// </summary>
		private static System.Collections.Generic.Dictionary<BoardCoord2D, BList<BoardCoord2D>> contiguousAdjacentCoordsByCenter = new System.Collections.Generic.Dictionary<BoardCoord2D,BList<BoardCoord2D>>();

		/// <summary>
		/// Maps a direction to its neighbor helper. A value outside the eight members is logged,
		/// and the original location is returned unchanged.
		/// </summary>
		public static BoardCoord2D CoordsInDirection(BoardCoord2D originalLocation, SquareDirection directionToGo)
		{
			BoardCoord2D newCoords = originalLocation;
			switch (directionToGo) {
			case SquareDirection.AboveLeft:
				newCoords = SquareSpace.AboveLeft(originalLocation);
				break;
			case SquareDirection.AboveCenter:
				newCoords = SquareSpace.Above(originalLocation);
				break;
			case SquareDirection.AboveRight:
				newCoords = SquareSpace.AboveRight(originalLocation);
				break;
			case SquareDirection.Right:
				newCoords = SquareSpace.Right(originalLocation);
				break;
			case SquareDirection.BelowRight:
				newCoords = SquareSpace.BelowRight(originalLocation);
				break;
			case SquareDirection.BelowCenter:
				newCoords = SquareSpace.Below(originalLocation);
				break;
			case SquareDirection.BelowLeft:
				newCoords = SquareSpace.BelowLeft(originalLocation);
				break;
			case SquareDirection.Left:
				newCoords = SquareSpace.Left(originalLocation);
				break;
			default:
				Logger.log(LogLevel.Error, "Tried to find coordinates in an invalid direction: " + directionToGo);
				break;
			}

			return newCoords;	
		}

		#region IBoardSpace<BoardCoord2D> Members
		
		public BoardCoord2D AboveLeft()
		{
			return SquareSpace.AboveLeft(Coord);
		}

		public BoardCoord2D Above()
		{
			return SquareSpace.Above(Coord);
		}

		public BoardCoord2D AboveRight()
		{
			return SquareSpace.AboveRight(Coord);
		}

		public BoardCoord2D Right()
		{
			return SquareSpace.Right(Coord);
		}

		public BoardCoord2D BelowRight()
		{
			return SquareSpace.BelowRight(Coord);
		}

		public BoardCoord2D Below()
		{
			return SquareSpace.Below(Coord);
		}

		public BoardCoord2D BelowLeft()
		{
			return SquareSpace.BelowLeft(Coord);
		}

		public BoardCoord2D Left()
		{
			return SquareSpace.Left(Coord);
		}
		/// <summary>
		/// The order is AboveLeft, Above, AboveRight, Right, BelowRight, Below, BelowLeft, Left,
		/// clockwise from upper left. Callers get the cached list itself, not a copy.
		/// </summary>
		public override IReadOnlyList<BoardCoord2D> GetContiguousAdjacentCoords()
		{
			BList<BoardCoord2D> adjacentCoords;
			if (contiguousAdjacentCoordsByCenter.ContainsKey(Coord)) {
				adjacentCoords = contiguousAdjacentCoordsByCenter[Coord];
			} else {
				adjacentCoords = Factory<BList<BoardCoord2D>>.Create(8);
				adjacentCoords.Add(AboveLeft());
				adjacentCoords.Add(Above());
				adjacentCoords.Add(AboveRight());
				adjacentCoords.Add(Right());
				adjacentCoords.Add(BelowRight());
				adjacentCoords.Add(Below());
				adjacentCoords.Add(BelowLeft());
				adjacentCoords.Add(Left());
				contiguousAdjacentCoordsByCenter[Coord] = adjacentCoords;
			}
			return adjacentCoords;
		}

		/// <summary>
		/// Returns the same cached list as GetContiguousAdjacentCoords, so it holds all eight
		/// neighbors.
		/// </summary>
		public override IReadOnlyList<BoardCoord2D> AdjacentCoords {
			get {
				return GetContiguousAdjacentCoords();
			}
		}

	    #endregion
	}
}
