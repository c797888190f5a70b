using System.Collections.Generic;

#region AlreVan.LiveSuite.GameCommon

using AlreVan.GameCommon;

#endregion

#region AlreVan.BoardGames.BoardGameCommon

using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.BoardGameCommon.AI;

#endregion

#region AlreVan.BoardGames.Hive

using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.GamePieces;

#endregion

namespace AlreVan.BoardGames.Hive.AI
{
    /// <summary>
    /// Medium-strength Hive opponent that only tunes the search and opening settings inherited from
    /// HiveAiAgent.
    /// </summary>
    public class HiveAiAgent_Medium
        : HiveAiAgent
    {
        #region Constants

        /// <summary>
        /// A two-ply lookahead covers the computer's move and the opponent's reply, and nothing
        /// deeper.
        /// </summary>
        private const int MEDIUM_AI_LOOKAHEAD = 2;

        #endregion

        #region Constructor

        public HiveAiAgent_Medium(HiveComputerPlayerController computerPlayerController)
            : base(computerPlayerController)
        {
            // We want this AI to look ahead 2 plies
            LookAhead = MEDIUM_AI_LOOKAHEAD;

            // Max time taken before the alpha-beta method gives up and returns
            AiTimeLimitMillis = 10000d;

            // We don't want to save killer plies at each level of the ply tree
            UseKillerPlies = false;

            // We want the branching factor of the game tree to never exceed this number
            BranchingFactorUpperBound = 50;

            // Opening weights are keyed by piece type and sum to 1.0. The queen gets 0, so it is
            // never favoured in the opening.
            OpeningWeightByPieceType = new Dictionary<int, double>()
            {
                { (int)HiveGamePieceType.Ant, 0.25 },
                { (int)HiveGamePieceType.Beetle, 0.25 },
                { (int)HiveGamePieceType.Grasshopper, 0.25 },
                { (int)HiveGamePieceType.Queen, 0 },
                { (int)HiveGamePieceType.Spider, 0.25 },
            };

            // The settings are read at construction, so this agent must be created after the game
            // settings are fixed.
            if (BoardGamePlayerController.GameController.GameData.GameSettings.PillbugEnabled)
            {
                // This replaces the map instead of adding to it, so five types share 1.0 as 0.2
                // each and the queen stays at 0.
                OpeningWeightByPieceType = new Dictionary<int, double>()
                {
                    { (int)HiveGamePieceType.Ant, 0.2 },
                    { (int)HiveGamePieceType.Beetle, 0.2 },
                    { (int)HiveGamePieceType.Grasshopper, 0.2 },
                    { (int)HiveGamePieceType.Queen, 0 },
                    { (int)HiveGamePieceType.Spider, 0.2 },
                    { (int)HiveGamePieceType.Pillbug, 0.2 },
                };
            }
        }

        #endregion
    }
}
