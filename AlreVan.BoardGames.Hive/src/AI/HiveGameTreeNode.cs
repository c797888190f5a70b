/*
 * Adds repetition tracking to the generic game-tree node. Each time the active player switches,
 * the board is turned into a character sequence, hashed, and recorded in this node's history,
 * which yields how often that position has occurred. Nodes come from a factory and are reused, so
 * Initialize empties the history and CopyTo carries it into each derived node.
 */
using System;
using System.Collections.Generic;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.BoardGameCommon.AI;

namespace AlreVan.BoardGames.Hive.AI
{
	public class HiveGameTreeNode : GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData>
	{
		public int NumRepeatedPositions { get; set; }

		/// <summary>
		/// Keyed by position hash. Outside reset and copy, it is written only through
		/// HiveGameData.StorePositionHashInHistoryAndGetNumRepeats.
		/// </summary>
		public Dictionary<int, int> PositionHistory;

		[Obsolete("Do not use. This is only for creating objects that will be reclaimed by the Factory.")]
		public HiveGameTreeNode()
		{
			PositionHistory = new Dictionary<int, int>();
			NumRepeatedPositions = 0;
		}

		public override void Initialize(object A, object B)
		{
			base.Initialize(A, B);
			// Clears any history left from an earlier use of this reused object.
			PositionHistory.Clear();
			NumRepeatedPositions = 0;
		}

		/// <summary>
		/// PositionHistory is copied into Dest's own dictionary, so each node derived from this one
		/// keeps the history of its own line of play.
		/// </summary>
		public override void CopyTo(HiveGameTreeNode Dest)
		{
			base.CopyTo(Dest);
			Dest.PositionHistory.Clear();
			foreach (KeyValuePair<int, int> position in this.PositionHistory)
				Dest.PositionHistory[position.Key] = position.Value;
			Dest.NumRepeatedPositions = this.NumRepeatedPositions;
		}

		public override void SwitchActivePlayer()
		{
			base.SwitchActivePlayer();

			// The temporary character list is disposed as soon as it has been hashed, before the
			// history is updated.
			BList<char> hashBoard = Factory<BList<char>>.Create(100);
			HiveGameData.GetBoardPositionHashBoard(Board, hashBoard);
			int hashCodeOfHashBoard = GetHashCodeOfHashBoard(hashBoard);
			hashBoard.Dispose();
			NumRepeatedPositions = HiveGameData.StorePositionHashInHistoryAndGetNumRepeats(hashCodeOfHashBoard, PositionHistory);
		}

		/// <summary>
		/// Starts from the first character, then computes h * 17 + c for each later one; for
		/// example, "AB" gives 65 * 17 + 66 = 1171. An empty list gives 0. Long boards wrap around
		/// in int arithmetic, so two different boards can share a hash.
		/// </summary>
		public static int GetHashCodeOfHashBoard(BList<char> hashBoard)
		{
			int hashCodeOfHashBoard = 0;
			for (int i = 0; i < hashBoard.Count; ++i)
			{
				if (i == 0)
				{
					hashCodeOfHashBoard = hashBoard[i];
				}
				else
				{
					hashCodeOfHashBoard = (hashCodeOfHashBoard * 17) + hashBoard[i];
				}
			}
			return hashCodeOfHashBoard;
		}
	}
}
