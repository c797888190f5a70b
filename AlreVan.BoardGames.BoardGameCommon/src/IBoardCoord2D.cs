/*
 * A read-only X and Y pair over a value type, such as int or float.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	public interface IBoardCoord2D<TValueType> where TValueType : struct
	{
		TValueType X { get; }
		TValueType Y { get; }
	}
}
