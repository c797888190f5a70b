/*
 * Sets up an AI agent by fixing search and opening parameters on the base HiveAiAgent inside its
 * constructor. These are a three-ply lookahead, a 45-second time limit and a branching cap of 30.
 * It also sets an opening weight table keyed by piece type, picked by whether the game settings
 * enable the Pillbug.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.GamePieces;

namespace AlreVan.BoardGames.Hive.AI
{
	public class HiveAiAgent_Expert : HiveAiAgent
	{
		const int EXPERT_AI_LOOKAHEAD = 3;

		public HiveAiAgent_Expert(HiveComputerPlayerController computerPlayerController )
			: base( computerPlayerController )
		{
			this.LookAhead = EXPERT_AI_LOOKAHEAD;

			// some level of time control seems necessary but there is minimal value in extending it beyond ~45 seconds
			this.AiTimeLimitMillis = 45.0 * 1000.0;

			this.BranchingFactorUpperBound = 30;

			// Must stay after the branching cap is set: the cap of 30 gives HasValue true, so
			// killer plies end up disabled.
			this.UseKillerPlies = !this.BranchingFactorUpperBound.HasValue;

			// Weights add to 1.00 here (0.05 + 0.70 + 0.25).
			this.OpeningWeightByPieceType = new Dictionary<int, double>()
            {
                { (int)HiveGamePieceType.Ant, 				0.00 },
                { (int)HiveGamePieceType.Beetle, 			0.05 },
				{ (int)HiveGamePieceType.Grasshopper, 		0.70 },
				{ (int)HiveGamePieceType.Queen, 			0.00 },
				{ (int)HiveGamePieceType.Spider, 			0.25 }
            };
            
            // if Pill Bugs are enabled, our AI will use this OpeningWeightByPieceType instead
            if (this.BoardGamePlayerController.GameController.GameData.GameSettings.PillbugEnabled)
            {
                // Replaces the table above, moving 0.35 from Grasshopper to Pillbug so the total
                // stays 1.00.
                this.OpeningWeightByPieceType = new Dictionary<int, double>()
                {
					{ (int)HiveGamePieceType.Ant, 				0.00 },
                    { (int)HiveGamePieceType.Beetle, 			0.05 },
					{ (int)HiveGamePieceType.Grasshopper, 		0.35 },
					{ (int)HiveGamePieceType.Queen, 			0.00 },
					{ (int)HiveGamePieceType.Spider, 			0.25 },
					{ (int)HiveGamePieceType.Pillbug, 			0.35 }
                };
            }
		}


	}
}
