using System;
using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Hex grid in doubled rows: a cell's neighbours are (x, y±2) and, on an even row, (x-1, y±1)
	/// and (x, y±1), on an odd row (x, y±1) and (x+1, y±1). Odd rows sit half a cell to the right.
	/// Above is +Y.
	/// </summary>
	public static class HexSpace
	{
		public const int NumDirections = 6;

		/// <summary>
		/// Clockwise in enum order, so directions[(d ± k) mod 6] walks the ring.
		/// </summary>
		private static readonly HexDirection[] allDirections = {
			HexDirection.AboveCenter, HexDirection.AboveRight, HexDirection.BelowRight,
			HexDirection.BelowCenter, HexDirection.BelowLeft, HexDirection.AboveLeft
		};

		/// <summary>
		/// Returns one shared array; callers must not change it.
		/// </summary>
		public static HexDirection[] GetAllSurroundingDirections()
		{
			return allDirections;
		}

		private static bool IsOddRow(BoardCoord2D coord)
		{
			return Math.Abs(coord.Y) % 2 == 1;
		}

		public static BoardCoord2D Above(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X, coord.Y + 2);
		}

		public static BoardCoord2D AboveRight(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(IsOddRow(coord) ? coord.X + 1 : coord.X, coord.Y + 1);
		}

		public static BoardCoord2D BelowRight(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(IsOddRow(coord) ? coord.X + 1 : coord.X, coord.Y - 1);
		}

		public static BoardCoord2D Below(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X, coord.Y - 2);
		}

		public static BoardCoord2D BelowLeft(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(IsOddRow(coord) ? coord.X : coord.X - 1, coord.Y - 1);
		}

		public static BoardCoord2D AboveLeft(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(IsOddRow(coord) ? coord.X : coord.X - 1, coord.Y + 1);
		}

		public static BoardCoord2D CoordsInDirection(BoardCoord2D originalLocation, HexDirection directionToGo)
		{
			switch (directionToGo) {
			case HexDirection.AboveCenter:
				return Above(originalLocation);
			case HexDirection.AboveRight:
				return AboveRight(originalLocation);
			case HexDirection.BelowRight:
				return BelowRight(originalLocation);
			case HexDirection.BelowCenter:
				return Below(originalLocation);
			case HexDirection.BelowLeft:
				return BelowLeft(originalLocation);
			default:
				return AboveLeft(originalLocation);
			}
		}

		/// <summary>
		/// Throws if b is not a neighbour of a.
		/// </summary>
		public static HexDirection DirectionToGetFromAToB(BoardCoord2D a, BoardCoord2D b)
		{
			foreach (HexDirection direction in allDirections) {
				if (CoordsInDirection(a, direction) == b) {
					return direction;
				}
			}
			throw new ArgumentException(b + " is not adjacent to " + a);
		}

		public static bool AreAdjacent(BoardCoord2D a, BoardCoord2D b)
		{
			foreach (HexDirection direction in allDirections) {
				if (CoordsInDirection(a, direction) == b) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Appends the two cells next to both coords and its neighbour in neighborDirection: the
		/// directions one step clockwise and one step anticlockwise.
		/// </summary>
		public static void SharedNeighborCoordsWithDirection(BoardCoord2D coords, HexDirection neighborDirection, BList<BoardCoord2D> sharedNeighbors)
		{
			sharedNeighbors.Add(CoordsInDirection(coords, allDirections[MathExtensions.Mod((int)neighborDirection + 1, NumDirections)]));
			sharedNeighbors.Add(CoordsInDirection(coords, allDirections[MathExtensions.Mod((int)neighborDirection - 1, NumDirections)]));
		}

		/// <summary>
		/// The six neighbours in direction order.
		/// </summary>
		public static BoardCoord2D[] GetAllSurroundingCoordinates(BoardCoord2D coords)
		{
			BoardCoord2D[] surrounding = new BoardCoord2D[NumDirections];
			for (int i = 0; i < NumDirections; i++) {
				surrounding[i] = CoordsInDirection(coords, allDirections[i]);
			}
			return surrounding;
		}
	}

	/// <summary>
	/// Hex-grid space. The self-referencing constraint lets the base class hand back the concrete
	/// space type.
	/// </summary>
	public class HexSpace<T> : BoardSpace<BoardCoord2D, T> where T : HexSpace<T>, new()
	{
		/// <summary>
		/// Neighbours of the coord they were worked out for; rebuilt when Coord changes.
		/// </summary>
		private BoardCoord2D[] contiguousAdjacentCoords;
		private BoardCoord2D contiguousAdjacentCoordsCenter;

		public BoardCoord2D Above()
		{
			return HexSpace.Above(Coord);
		}

		public BoardCoord2D AboveRight()
		{
			return HexSpace.AboveRight(Coord);
		}

		public BoardCoord2D BelowRight()
		{
			return HexSpace.BelowRight(Coord);
		}

		public BoardCoord2D Below()
		{
			return HexSpace.Below(Coord);
		}

		public BoardCoord2D BelowLeft()
		{
			return HexSpace.BelowLeft(Coord);
		}

		public BoardCoord2D AboveLeft()
		{
			return HexSpace.AboveLeft(Coord);
		}

		/// <summary>
		/// Clockwise from AboveRight, ending at Above, so the wrap-around pair is last and first.
		/// </summary>
		public override IReadOnlyList<BoardCoord2D> GetContiguousAdjacentCoords()
		{
			BoardCoord2D[] coords = contiguousAdjacentCoords;
			if (coords == null || contiguousAdjacentCoordsCenter != Coord) {
				coords = new BoardCoord2D[] { AboveRight(), BelowRight(), Below(), BelowLeft(), AboveLeft(), Above() };
				contiguousAdjacentCoords = coords;
				contiguousAdjacentCoordsCenter = Coord;
			}
			return coords;
		}

		public override IReadOnlyList<BoardCoord2D> AdjacentCoords {
			get {
				return GetContiguousAdjacentCoords();
			}
		}
	}
}
