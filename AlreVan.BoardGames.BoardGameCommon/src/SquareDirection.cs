/*
 * Eight square-grid neighbor directions, clockwise from straight above.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	public enum SquareDirection
	{
		AboveCenter, AboveRight, Right, BelowRight, BelowCenter, BelowLeft, Left, AboveLeft
	}
}
