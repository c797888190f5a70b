/*
 * Gives the eight square-grid neighbours of a cell, one static method per direction, each building
 * its result through BoardCoord2D.Get with X and Y offsets of -1, 0 or +1.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Neighbours on a square grid; Above is +Y and Right is +X.
	/// </summary>
	public static class SquareSpace
	{
		/// <summary>
		/// Diagonal steps change both axes, so AboveLeft of (3, 5) is (2, 6).
		/// </summary>
		public static BoardCoord2D AboveLeft(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X - 1, coord.Y + 1);
		}

		public static BoardCoord2D Above(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X, coord.Y + 1);
		}

		public static BoardCoord2D AboveRight(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X + 1, coord.Y + 1);
		}

		/// <summary>
		/// Straight steps change one axis only: Right of (3, 5) is (4, 5).
		/// </summary>
		public static BoardCoord2D Right(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X + 1, coord.Y);
		}

		public static BoardCoord2D BelowRight(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X + 1, coord.Y - 1);
		}

		public static BoardCoord2D Below(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X, coord.Y - 1);
		}

		public static BoardCoord2D BelowLeft(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X - 1, coord.Y - 1);
		}

		public static BoardCoord2D Left(BoardCoord2D coord)
		{
			return BoardCoord2D.Get(coord.X - 1, coord.Y);
		}
	}
}
