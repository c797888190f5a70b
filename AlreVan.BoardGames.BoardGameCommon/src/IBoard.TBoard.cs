/*
 * Lets a board produce a copy typed as its own board type.
 */
namespace AlreVan.BoardGames.BoardGameCommon
{
	public interface IBoard<TBoard> where TBoard : IBoard
	{
		TBoard Copy();
	}
}
