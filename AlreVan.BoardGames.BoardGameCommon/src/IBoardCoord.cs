namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Marker for a cell coordinate on a board. Callers cast to the concrete type (BoardCoord2D).
	/// </summary>
	public interface IBoardCoord
	{
	}

	/// <summary>
	/// Marker for a fractional position on a board, used by the free-moving cursor.
	/// </summary>
	public interface IBoardCoordF
	{
	}
}
