/*
 * Extends game data with a board of the game's board type, which can be read but not replaced
 * through this interface.
 */
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	public interface IBoardGameGameData<TGameSettings, TPlayerData, TBoardType> : IGameData<TGameSettings, TPlayerData>, IGameData
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IPlayerData, new()
		where TBoardType : IBoard, new()
	{
		TBoardType Board { get; }
	}
}
