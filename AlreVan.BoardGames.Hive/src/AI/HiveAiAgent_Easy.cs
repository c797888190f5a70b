/*
 * Configures the easy Hive AI: a one-ply minimax search with a ten-second limit, no killer plies
 * and no branching bound, plus opening weights that spread evenly over the standard types, with
 * Pillbug added when the game settings enable it.
 */
using System;
using System.Collections.Generic;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.Hive.Controllers;

namespace AlreVan.BoardGames.Hive.AI
{
    public class HiveAiAgent_Easy : HiveAiAgent
    {
        private const int EASY_AI_LOOKAHEAD = 1;

        public HiveAiAgent_Easy(HiveComputerPlayerController computerPlayerController)
            : base(computerPlayerController)
        {
            // With a lookahead of 1, only the immediate replies are scored.
            this.LookAhead = EASY_AI_LOOKAHEAD;
            this.AiTimeLimitMillis = 10000;
            this.UseKillerPlies = false;
            this.BranchingFactorUpperBound = null;
            // This replaces the base table, so each of the four nonzero types is drawn with
            // probability 0.25, and Ladybug is never drawn.
            this.OpeningWeightByPieceType = new Dictionary<int, Double>()
            {
                { (int)HiveGamePieceType.Ant, 0.25 },
                { (int)HiveGamePieceType.Beetle, 0.25 },
                { (int)HiveGamePieceType.Grasshopper, 0.25 },
                { (int)HiveGamePieceType.Ladybug, 0.0 },
                { (int)HiveGamePieceType.Spider, 0.25 }
            };
            // With Pillbug enabled, five types at 0.2 each still sum to 1.0.
            if (this.BoardGamePlayerController.GameController.GameData.GameSettings.PillbugEnabled)
            {
                this.OpeningWeightByPieceType = new Dictionary<int, Double>()
                {
                    { (int)HiveGamePieceType.Ant, 0.2 },
                    { (int)HiveGamePieceType.Beetle, 0.2 },
                    { (int)HiveGamePieceType.Grasshopper, 0.2 },
                    { (int)HiveGamePieceType.Ladybug, 0.0 },
                    { (int)HiveGamePieceType.Spider, 0.2 },
                    { (int)HiveGamePieceType.Pillbug, 0.2 }
                };
            }
        }
    }
}
