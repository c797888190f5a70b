using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Player data of a board game.
	/// </summary>
	public interface IBoardGamePlayerData : IPlayerData
	{
	}
}
