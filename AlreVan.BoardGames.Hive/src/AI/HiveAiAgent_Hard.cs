/*
 * Sets up the hard AI agent: a three-ply lookahead, a 30-second time budget, at most 20 branches
 * per node, and a weight per piece type for openings, swapped for a second table when the Pillbug
 * setting is on.
 */
using System.Collections.Generic;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.GameCommon;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive.AI
{
	public class HiveAiAgent_Hard : HiveAiAgent
	{
		private const int HARD_AI_LOOKAHEAD = 3;

		public HiveAiAgent_Hard(Controllers.HiveComputerPlayerController computerPlayerController)
			: base(computerPlayerController)
		{
			LookAhead = HARD_AI_LOOKAHEAD;
			AiTimeLimitMillis = 30 * 1000d;
			BranchingFactorUpperBound = 20;
			// BranchingFactorUpperBound was just set to 20, so this is false and killer plies stay
			// off; clearing the bound would turn them on.
			UseKillerPlies = (BranchingFactorUpperBound == null);

			OpeningWeightByPieceType = new Dictionary<int, double>
			{
				{(int)HiveGamePieceType.Ant, 0},
				{(int)HiveGamePieceType.Beetle, .2},
				{(int)HiveGamePieceType.Grasshopper, .6},
				{(int)HiveGamePieceType.Queen, 0},
				{(int)HiveGamePieceType.Spider, .2},
			};

			if (BoardGamePlayerController.GameController.GameData.GameSettings.PillbugEnabled)
			{
				// Replaces the table above. Both tables sum to 1.0; the Pillbug's 0.35 is taken
				// from Grasshopper and Spider.
				OpeningWeightByPieceType = new Dictionary<int, double>
				{
					{(int)HiveGamePieceType.Ant, 0},
					{(int)HiveGamePieceType.Beetle, .2},
					{(int)HiveGamePieceType.Grasshopper, .35},
					{(int)HiveGamePieceType.Queen, 0},
					{(int)HiveGamePieceType.Spider, .1},
					{(int)HiveGamePieceType.Pillbug, .35},
				};
			}
		}
	}
}
