/*
 * Sets up the hardest computer opponent on top of HiveAiAgent. It uses a four-deep lookahead, a
 * one-minute time limit, at most 40 branches and an opening weight for each piece type. The game's
 * Pillbug setting is read once in the constructor and decides which opening table is kept.
 */
#region Using Directives

using System.Collections.Generic;

using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;

#endregion

namespace AlreVan.BoardGames.Hive.AI
{
    /// <summary>
    /// This AI implementation uses the basic 2D space translation heuristic.
    /// </summary>
    public class HiveAiAgent_Insane : HiveAiAgent
    {
        private const int INSANE_AI_LOOKAHEAD = 4;
        public HiveAiAgent_Insane(HiveComputerPlayerController computerPlayerController)
            : base(computerPlayerController)
        {
            base.LookAhead = INSANE_AI_LOOKAHEAD;
            this.AiTimeLimitMillis = 60000;//1 minute
            this.BranchingFactorUpperBound = 40;
            // UseKillerPlies follows whether BranchingFactorUpperBound is null, so it has to be
            // assigned after that bound is set.
            this.UseKillerPlies = (BranchingFactorUpperBound == null);
            this.OpeningWeightByPieceType = new Dictionary<int, double>
				{
                    { (int)HiveGamePieceType.Beetle, 0.0 },
                    { (int)HiveGamePieceType.Grasshopper, 0.05 },
					{ (int)HiveGamePieceType.Spider, 0.7 },
                    { (int)HiveGamePieceType.Queen, 0.0 },
                    { (int)HiveGamePieceType.Ant, 0.25 }
				};
            // With Pillbug enabled the table is replaced, and the Spider's 0.7 is split into 0.35
            // Spider and 0.35 Pillbug. Both tables sum to 1.0 (0.05 + 0.7 + 0.25, or 0.05 + 0.35 +
            // 0.25 + 0.35).
            if (this.BoardGamePlayerController.GameController.GameData.GameSettings.PillbugEnabled)
                this.OpeningWeightByPieceType = new Dictionary<int, double>
				{
                    { (int)HiveGamePieceType.Beetle, 0.0 },
                    { (int)HiveGamePieceType.Grasshopper, 0.05 },
					{ (int)HiveGamePieceType.Spider, 0.35 },
                    { (int)HiveGamePieceType.Queen, 0.0 },
                    { (int)HiveGamePieceType.Ant, 0.25 },
                    { (int)HiveGamePieceType.Pillbug, 0.35 }
				};
        }
    }
}
