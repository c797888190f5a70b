using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// A game controller whose game data carries a board of type TBoardType.
	/// </summary>
	public interface IBoardGameController<TGameData, TGameSettings, TPlayerData, TBoardType> : IGameController<TGameData, TGameSettings, TPlayerData>
		where TGameData : IBoardGameGameData<TGameSettings, TPlayerData, TBoardType>, new()
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IBoardGamePlayerData, new()
		where TBoardType : IBoard, new()
	{
	}
}
