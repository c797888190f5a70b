using System.Collections.Generic;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.BoardGameCommon
{
	/// <summary>
	/// Game data with a board and the history of plies played on it. The board is created with the
	/// game data and reset by every NewGame.
	/// </summary>
	public class BoardGameGameData<TGameSettings, TPlayerData, TBoardType> : GameData<TGameSettings, TPlayerData>, IBoardGameGameData<TGameSettings, TPlayerData, TBoardType>
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IBoardGamePlayerData, new()
		where TBoardType : IBoard, IFactoryCreatable<TBoardType>, new()
	{
		public TBoardType Board { get; protected set; }

		/// <summary>
		/// Plies in the order they were enacted, the last one on top.
		/// </summary>
		public Stack<IPly> PlyHistory { get; private set; }

		public override void NewGame()
		{
			base.NewGame();
			if (Board == null) {
				Board = Factory<TBoardType>.Create();
			} else {
				Board.Reset();
			}
			if (PlyHistory == null) {
				PlyHistory = new Stack<IPly>();
			} else {
				PlyHistory.Clear();
			}
		}

		/// <summary>
		/// The data of the first player whose turn it is; default when no player has the turn.
		/// </summary>
		public TPlayerData GetActivePlayerData()
		{
			for (int i = 0; i < Players.Count; i++) {
				if (Players[i].Data.IsMyTurn) {
					return Players[i].Data;
				}
			}
			return default(TPlayerData);
		}
	}
}
