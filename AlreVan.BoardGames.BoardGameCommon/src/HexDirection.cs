/*
 * Six hex neighbor directions, clockwise from straight above, plus compass aliases sharing those
 * values; e.g. NE equals AboveRight.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Also look in HiveCommon's BoardSpace
	/// </summary>
	public enum HexDirection
	{
		AboveCenter, AboveRight, BelowRight, BelowCenter, BelowLeft, AboveLeft,
		North = AboveCenter, NorthEast = AboveRight, Northeast = AboveRight, NE = AboveRight,
		Southeast = BelowRight, SE = BelowRight, South = BelowCenter,
		Southwest = BelowLeft, SW = BelowLeft, Northwest = AboveLeft, NW = AboveLeft
	}
}
