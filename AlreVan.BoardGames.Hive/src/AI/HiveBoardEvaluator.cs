/*
 * Scores game-tree nodes from one player's point of view for the computer player's search. The
 * constructor builds fixed weight tables, and the enemy weights are the friendly ones negated.
 * Heuristic_AlreVan_1 resets two raw-count tables, fills them through RecordPlacementScores, a
 * board scan and GetQueenSurroundCount, then adds weight times raw count for chosen factors.
 * DebugBoardScoreOnScreen reruns that heuristic and prints the tables it leaves behind, so those
 * tables are shared state that every evaluation overwrites. Heuristic_Dumbot is a separate scoring
 * built from move counts and distances to the opposing queen.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;

using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;

#endregion

namespace AlreVan.BoardGames.Hive.AI
{
    /// <summary>
    /// This class holds the methods used for evaluating the board scoring heuristics of the computer player.
    /// </summary>
    public class HiveBoardEvaluator
    {
        /// <summary>
        /// Player fixes whose point of view every score takes; the weight tables are built once
        /// here.
        /// </summary>
        public HiveBoardEvaluator(IPlayer<HivePlayerData> player)
        {
            this.Player = player;
            this.SetUpWeightingFactors();
        }

        public void DebugBoardScoreOnScreen(HiveGameTreeNode node, HiveGameSettings gameSettings)
        {
            // This runs the full heuristic first, because the raw-score tables shown below only
            // hold values after a call to Heuristic_AlreVan_1.
            double score = Heuristic_AlreVan_1(node, gameSettings);

            OnScreenDebugger.ClearAll();
            OnScreenDebugger.SetTag("Score for", this.Player.Data.PlayerArmyType.ArmyTypeName);
            OnScreenDebugger.SetTag("[FACTOR NAME]", String.Format("[Raw] *  [Weight] = [Score]"));
            // Each row shows raw count, weight and their product; for example, raw 4 with weight
            // 10 prints as "  4 *   10.00 =   40.00". Enemy rows use the negated weights.
            foreach (KeyValuePair<int, int> pair in _rawFriendlyScoresByFactor)
                OnScreenDebugger.SetTag("Friendly" + pair.Key,
                                        String.Format("{0,3:0} * {1,7:0.00} = {2,7:0.00}",
                                                      pair.Value, _friendlyWeightingFactors[pair.Key], pair.Value * _friendlyWeightingFactors[pair.Key]));
            foreach (KeyValuePair<int, int> pair in _rawEnemyScoresByFactor)
                OnScreenDebugger.SetTag("Enemy" + pair.Key,
                                        String.Format("{0,3:0} * {1,7:0.00} = {2,7:0.00}",
                                                      pair.Value, _enemyWeightingFactors[pair.Key], pair.Value * _enemyWeightingFactors[pair.Key]));

            // The printed total can differ from the sum of the rows. The enemy placement rows
            // never enter the score, the friendly tile rows count only when placements exist, and
            // a deadlocked node shows Double.MinValue.
            OnScreenDebugger.SetTag("TOTAL SCORE", score.ToString());
        }

        /// <summary>
        /// This method sets up the weighting factors used by the Heuristic method.
        /// The weighting factors in this AI are based on the AlreVan 1 AI's weighting factors.
        /// </summary>
        private void SetUpWeightingFactors()
        {
            // QueenSurroundCount dominates at 10 per counted space. TotalAvailableMoves at 0.05
            // turns the 5 or 20 raw points per movable piece into 0.25 or 1.0.
            _friendlyWeightingFactors = new Dictionary<int, double>
				{
					{ (int)HeuristicFactor.QueenSurroundCount, 10.00 },
					{ (int)HeuristicFactor.AvailablePlacements, 0.50 },
					{ (int)HeuristicFactor.TilesAvailableToPlace, 1.0 },
					{ (int)HeuristicFactor.TileTypesAvailableToPlace, 1.0 },
                    { (int)HeuristicFactor.PiecesAbleToMove, 1.25 },
                    { (int)HeuristicFactor.TotalAvailableMoves, 0.05 },
				};

            _enemyWeightingFactors = new Dictionary<int, double>(_friendlyWeightingFactors.Count);

            foreach (KeyValuePair<int, double> pair in this._friendlyWeightingFactors)
            {
                // Negating the weights means an enemy count lowers the score by exactly what an
                // equal friendly count adds.
                _enemyWeightingFactors[pair.Key] = -1.0 * pair.Value;
            }

            // Raw tables hold one integer per factor, keyed like the weights. TempoBonus has no
            // key here, so Score and EnemyScore accept only these six factors.
            _rawFriendlyScoresByFactor = new Dictionary<int, int>(_friendlyWeightingFactors.Count)
				{
					{ (int)HeuristicFactor.QueenSurroundCount, 0 },
					{ (int)HeuristicFactor.AvailablePlacements, 0 },
					{ (int)HeuristicFactor.TilesAvailableToPlace, 0 },
					{ (int)HeuristicFactor.TileTypesAvailableToPlace, 0 },
                    { (int)HeuristicFactor.PiecesAbleToMove, 0 },
                    { (int)HeuristicFactor.TotalAvailableMoves, 0 },
				};

            _rawEnemyScoresByFactor = new Dictionary<int, int>(_friendlyWeightingFactors.Count)
				{
					{ (int)HeuristicFactor.QueenSurroundCount, 0 },
					{ (int)HeuristicFactor.AvailablePlacements, 0 },
					{ (int)HeuristicFactor.TilesAvailableToPlace, 0 },
					{ (int)HeuristicFactor.TileTypesAvailableToPlace, 0 },
                    { (int)HeuristicFactor.PiecesAbleToMove, 0 },
                    { (int)HeuristicFactor.TotalAvailableMoves, 0 },
				};
        }

        private double Score(HeuristicFactor heuristicFactor)
        {
            // Reads the raw table as last filled by Heuristic_AlreVan_1, so the result is only
            // meaningful during or after that call.
            return _friendlyWeightingFactors[(int)heuristicFactor] * _rawFriendlyScoresByFactor[(int)heuristicFactor];
        }

        private double EnemyScore(HeuristicFactor heuristicFactor)
        {
            return _enemyWeightingFactors[(int)heuristicFactor] * _rawEnemyScoresByFactor[(int)heuristicFactor];
        }

        /// <summary>
        /// The basic board evaluation function based on the AlreVan_1 heuristic.
        /// This takes into account such factors as how many tiles are available to place,
        /// how many overall possible moves are available, 
        /// and how many adjacent tiles are touching the queen.
        /// </summary>
        /// <param name="gameSettings"></param>
        /// <returns>The game board state's score according to this heuristic. Higher scores are better for the player that called this method.</returns>
        public double Heuristic_AlreVan_1(HiveGameTreeNode node, HiveGameSettings gameSettings)
        {
            double score = 0.0;

            // Both tables persist between calls, and RecordPlacementScores and the board scan only
            // add to them, so every factor must be zeroed first.
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.QueenSurroundCount] = 0;
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.AvailablePlacements] = 0;
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.TilesAvailableToPlace] = 0;
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.TileTypesAvailableToPlace] = 0;
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.PiecesAbleToMove] = 0;
            _rawFriendlyScoresByFactor[(int)HeuristicFactor.TotalAvailableMoves] = 0;

            _rawEnemyScoresByFactor[(int)HeuristicFactor.QueenSurroundCount] = 0;
            _rawEnemyScoresByFactor[(int)HeuristicFactor.AvailablePlacements] = 0;
            _rawEnemyScoresByFactor[(int)HeuristicFactor.TilesAvailableToPlace] = 0;
            _rawEnemyScoresByFactor[(int)HeuristicFactor.TileTypesAvailableToPlace] = 0;
            _rawEnemyScoresByFactor[(int)HeuristicFactor.PiecesAbleToMove] = 0;
            _rawEnemyScoresByFactor[(int)HeuristicFactor.TotalAvailableMoves] = 0;

            HivePlayerData playerData = this.Player.Data;
            HivePlayerData enemyPlayerData;
            IReadOnlyList<HivePlayerData> playerDatas = node.PlayerDatas;
            // The opponent is whichever of the first two entries has a different army type, which
            // requires the node to hold at least two player entries.
            if (playerDatas[0].PlayerArmyType == playerData.PlayerArmyType)
                enemyPlayerData = playerDatas[1];
            else
                enemyPlayerData = playerDatas[0];

            // Mobility below is tested with the side to move at this node, for pieces of both
            // owners alike.
            HivePlayerArmyType activePlayer = node.GetActivePlayer().PlayerArmyType;

            // Placement factors are recorded for both sides. Only the friendly ones feed the
            // score; the enemy ones are kept for the debug display.
            this.RecordPlacementScores(node, gameSettings, playerData, _rawFriendlyScoresByFactor);
            this.RecordPlacementScores(node, gameSettings, enemyPlayerData, _rawEnemyScoresByFactor);

            // Only the top piece of each occupied space counts. A movable Beetle adds 20 to
            // TotalAvailableMoves and any other movable piece adds 5, so a movable friendly Beetle
            // is worth 1.25 + 1.0 = 2.25 and any other friendly piece 1.5. The same amounts are
            // subtracted for enemy pieces.
            foreach (KeyValuePair<BoardCoord2D, HiveSpace> pair in node.Board.SpacesDict)
            {
                HiveSpace space = pair.Value;
                if (space != null &&
                    space.NumOccupants > 0)
                {
                    IHiveGamePiece gamePiece = space.GetTopOccupant();

                    if (gamePiece.HasAtLeastOneMove(node.Board, space, activePlayer))
                    {
                        int freeMovementScore = gamePiece.PieceType == HiveGamePieceType.Beetle ? 20 : 5;
                        if (gamePiece.Owner == playerData.PlayerArmyType)
                        {
                            _rawFriendlyScoresByFactor[(int)HeuristicFactor.PiecesAbleToMove]++;
                            _rawFriendlyScoresByFactor[(int)HeuristicFactor.TotalAvailableMoves] += freeMovementScore;
                        }
                        else
                        {
                            _rawEnemyScoresByFactor[(int)HeuristicFactor.PiecesAbleToMove]++;
                            _rawEnemyScoresByFactor[(int)HeuristicFactor.TotalAvailableMoves] += freeMovementScore;
                        }
                    }
                }
            }

            // If this ply would cause friendly deadlock, then return lowest possible score
            if (_rawFriendlyScoresByFactor[(int)HeuristicFactor.AvailablePlacements] == 0 &&
                _rawFriendlyScoresByFactor[(int)HeuristicFactor.PiecesAbleToMove] == 0)
            {
                // Double.MinValue is the most negative finite double, so this node ranks below any
                // scored one. This happens, for example, when the player is out of tiles and every
                // friendly top piece is stuck.
                score = Double.MinValue;
            }
            else
            {
                // The queen counts are crossed: the friendly count comes from the opponent's queen
                // and the enemy count from this player's own queen. At weight 10, with 4 counted
                // around theirs and 2 around ours, the result is 40 - 20 = +20.
                _rawFriendlyScoresByFactor[(int)HeuristicFactor.QueenSurroundCount] = GetQueenSurroundCount(node, (HivePlayerArmyType) playerData.PlayerArmyType.OtherType());
                _rawEnemyScoresByFactor[(int)HeuristicFactor.QueenSurroundCount] = GetQueenSurroundCount(node, playerData.PlayerArmyType);

                score += Score(HeuristicFactor.AvailablePlacements);
                // Tile counts are rewarded only while at least one placement spot exists, so tiles
                // with nowhere to go earn nothing.
                if (_rawFriendlyScoresByFactor[(int)HeuristicFactor.AvailablePlacements] > 0)
                {
                    score += Score(HeuristicFactor.TileTypesAvailableToPlace);
                    score += Score(HeuristicFactor.TilesAvailableToPlace);
                }

                score += Score(HeuristicFactor.PiecesAbleToMove);
                score += Score(HeuristicFactor.TotalAvailableMoves);

                score += EnemyScore(HeuristicFactor.PiecesAbleToMove);
                score += EnemyScore(HeuristicFactor.TotalAvailableMoves);

                score += Score(HeuristicFactor.QueenSurroundCount);
                score += EnemyScore(HeuristicFactor.QueenSurroundCount);
            }

            return score;
        }        

        public double Heuristic_iOS(HiveGameTreeNode node, HiveGameSettings gameSettings)
        {
            double score = 0.0;

            return score;
        }

        private IPlayer<HivePlayerData> Player;

        private Dictionary<int, double> _friendlyWeightingFactors;
        private Dictionary<int, double> _enemyWeightingFactors;

        /// <summary>
        /// These hold the raw counts of the latest Heuristic_AlreVan_1 call, so one instance only
        /// ever holds the numbers of its last evaluation.
        /// </summary>
        private Dictionary<int, int> _rawFriendlyScoresByFactor;
        private Dictionary<int, int> _rawEnemyScoresByFactor;

        /// <summary>
        /// The integer values double as dictionary keys, running from QueenSurroundCount at 0 to
        /// TempoBonus at 6.
        /// </summary>
        private enum HeuristicFactor
        {
            QueenSurroundCount
                = 0,
            AvailablePlacements,
            TilesAvailableToPlace,
            TileTypesAvailableToPlace,
            PiecesAbleToMove,
            TotalAvailableMoves,
            TempoBonus
        }

        #region Heuristic_Dumbot

        private Random _randGen = new Random();

        /// <summary>
        /// For every piece on every level, this adds a mobility reward and, once the opponent's
        /// queen is placed, a reward for being near it. It then subtracts a penalty for occupied
        /// spaces around this player's queen that were not already counted as movable neighbours.
        /// </summary>
        public double Heuristic_Dumbot(HiveGameTreeNode node, HiveGameSettings gameSettings)
        {
            bool logSingleMoveScores = false;

            double score = 0.0;

            // Points per legal move direction; for example, a Queen with 3 moves gives 15 and an
            // Ant with 10 moves gives 1.5.
            Dictionary<int, double> pieceTypeToMovementScoreMapAway = new Dictionary<int, double>
				{
					{ (int)HiveGamePieceType.Queen, 5 },
					{ (int)HiveGamePieceType.Beetle, 0.3 },
					{ (int)HiveGamePieceType.Spider, 0.2 },//Not 0.136 since we like things packed together and not having spiders go crazy on the opponent takes about that many turns anyway - that's a lot of food
					{ (int)HiveGamePieceType.Grasshopper, 0.2 },
					{ (int)HiveGamePieceType.Ant, 0.15 }
				};
            // The penalty table is indexed by the number of uncounted occupied neighbours of this
            // player's queen. Index 3 costs 15 and index 6 costs 100, and the code only reads
            // indexes above 0.
            double[] distanceFromGoalToScoreMap = new double[]
				{
					0.0, 0.0, -5, -15, -30, -50, -100
				};
            // Points per step of closeness to the opposing queen, multiplied by distFromGoal
            // below.
            Dictionary<int, double> pieceTypeToMovementScoreMapTowards = new Dictionary<int, double>
				{
					{ (int)HiveGamePieceType.Queen, 0.1 },
					{ (int)HiveGamePieceType.Beetle, 0.03 },
					{ (int)HiveGamePieceType.Spider, 0.4 },
					{ (int)HiveGamePieceType.Grasshopper, 2.0 },
					{ (int)HiveGamePieceType.Ant, 1.0 }
				};
            // This flag is set only when the opponent's queen is placed, because the chase term
            // needs its coordinate.
            bool queenFound = false;
            string logString = "";
            // Twice the piece count is the base from which distance is subtracted, so the chase
            // reward scales with the size of the hive.
            int numPieces = node.Board.NumPieces;

            HivePlayerData myPlayerData = Player.Data;
            IReadOnlyList<HivePlayerData> playerDatas = node.PlayerDatas;
            HivePlayerData enemyPlayerData;
            if (playerDatas[0].PlayerArmyType == myPlayerData.PlayerArmyType)
                enemyPlayerData = playerDatas[1];
            else
                enemyPlayerData = playerDatas[0];

            Queen myQueen = node.Board.GetQueenIfPlaced(myPlayerData.PlayerArmyType),
                  opQueen = node.Board.GetQueenIfPlaced(enemyPlayerData.PlayerArmyType);

            BoardCoord2D myQueenCoord = (myQueen != null ? myQueen.Space.Coord : null),
                         opQueenCoord = (opQueen != null ? opQueen.Space.Coord : null);
            int numAdjacentToMyQueen = 0;
            if (opQueen != null)
                queenFound = true;

            HivePlayerArmyType activePlayer = node.GetActivePlayer().PlayerArmyType;

            foreach (KeyValuePair<BoardCoord2D, HiveSpace> keyValue in node.Board.SpacesDict)
            {
                HiveSpace space = keyValue.Value;

                // Every occupant is scored, not only the top one. A covered piece gets zero move
                // directions but still gets the chase term.
                for (int i = 0; i < space.Occupants.Count; ++i)
                {
                    IHiveGamePiece gamePiece = (IHiveGamePiece)space.Occupants[i];

                    BoardCoord2D spaceCoord = space.Coord;
                    HiveGamePieceType gamePieceType = gamePiece.PieceType;
                    double pieceMoveScore = pieceTypeToMovementScoreMapAway[(int)gamePieceType];
                    MovementRestriction movementRestriction = null;
                    // The cast requires GetValidMoves to return a List<BoardCoord2D>.
                    List<BoardCoord2D> moveDirections = (List<BoardCoord2D>)gamePiece.GetValidMoves(node.Board, space, activePlayer, out movementRestriction);

                    int numMoveDirs = gamePiece.IsCovered(space) ? 0 : moveDirections.Count;//Covered pieces cannot make a move.

                    if (numMoveDirs > 0 || queenFound)
                    {
                        if (logSingleMoveScores)
                        {
                            logString += " " + gamePiece.PieceType.ToString() + "[";
                            // Only moveable pieces get this
                            if (numMoveDirs > 0)
                                logString += numMoveDirs + "=" + numMoveDirs * pieceMoveScore;
                        }

                        // Only moveable pieces get this
                        if (numMoveDirs > 0)
                        {
                            score += numMoveDirs * pieceMoveScore;
                            // This counts ground-level movable pieces next to our own queen. The
                            // count only includes spaces visited before the queen's space, because
                            // the check on the queen's own space below reads the running total.
                            if (gamePiece.Level == 0 && myQueenCoord != null && HexSpace.AreAdjacent(spaceCoord, myQueenCoord))
                                numAdjacentToMyQueen++;
                        }

                        if (queenFound)
                        {
                            int distToOpQueen = -1;
                            switch (gamePieceType)
                            {
                                case HiveGamePieceType.Beetle:
                                case HiveGamePieceType.Grasshopper:
                                    distToOpQueen = (int)Math.Round(BoardCoord2D.Distance(spaceCoord, opQueenCoord));
                                    break;
                                default:
                                    distToOpQueen = (int)Math.Round(BoardCoord2D.Distance(spaceCoord, opQueenCoord));
                                    break;
                            }

                            // With 10 pieces on the board, a Grasshopper 3 away gets distFromGoal
                            // 17 and scores 17 * 2.0 = 34, while one 8 away scores 24.
                            int distFromGoal = (distToOpQueen < 0 ? 0 : (numPieces * 2) - distToOpQueen);

                            double endChaseScore = distFromGoal * pieceTypeToMovementScoreMapTowards[(int)gamePieceType];
                            score += endChaseScore;
                            if (logSingleMoveScores)
                                logString += " d=" + distToOpQueen + "=" + endChaseScore;
                        }
                    }

                    // The queen-safety penalty is applied when the loop reaches this player's
                    // queen itself.
                    if (spaceCoord == myQueenCoord && gamePiece == myQueen)
                    {
                        BList<HiveSpace> adjacentToJeweledQueen = Factory<BList<HiveSpace>>.Create(6);
                        space.GetContiguousOccupiedAdjacentSpaces(node.Board, adjacentToJeweledQueen);
                        // For example, 4 occupied spaces found and 1 movable neighbour counted
                        // earlier leave 3, which costs 15 points.
                        int numNotAdjacentToQueen = adjacentToJeweledQueen.Count - numAdjacentToMyQueen;
                        adjacentToJeweledQueen.Dispose();
                        if (numNotAdjacentToQueen > 0)
                        {
                            if (logSingleMoveScores)
                                logString += " qsaf " + numNotAdjacentToQueen + "=" + distanceFromGoalToScoreMap[numNotAdjacentToQueen];
                            score += distanceFromGoalToScoreMap[numNotAdjacentToQueen];
                        }
                    }

                    if (logSingleMoveScores)
                    {
                        logString += "]";
                    }
                }
            }
            // Turning logSingleMoveScores on writes each piece's breakdown as one Info line.
            if (logSingleMoveScores) Logger.log(LogLevel.Info, logString);
            return score;
        }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Returns 0 when that queen is not placed. Otherwise it returns the number of spaces
        /// GetContiguousOccupiedAdjacentSpaces puts into a list created with 6, and the list is
        /// disposed once counted.
        /// </summary>
        private int GetQueenSurroundCount(HiveGameTreeNode node, HivePlayerArmyType queenToCount)
        {
            int numAdjacent = 0;

            Queen queen = node.Board.GetQueenIfPlaced(queenToCount);
            if (queen != null)
            {
                BList<HiveSpace> adjacentToJeweledQueen = Factory<BList<HiveSpace>>.Create(6);
                queen.Space.GetContiguousOccupiedAdjacentSpaces(node.Board, adjacentToJeweledQueen);
                numAdjacent = adjacentToJeweledQueen.Count;
                adjacentToJeweledQueen.Dispose();
            }

            return numAdjacent;
        }

        private void RecordPlacementScores(HiveGameTreeNode node, HiveGameSettings gameSettings, HivePlayerData playerData, Dictionary<int, int> scoreByFactor)
        {
            // Once the player is out of tiles, nothing is added and all three placement factors
            // stay at the zero set by the caller.
            if (!playerData.OutOfTiles)
            {
                bool placementsExist = false;
                int numValidPlayerPlacementLocations = 0;

                foreach (BSet<IHiveGamePiece> bugGroup in playerData.TilesForPlacement.Values)
                {
                    if (bugGroup.Count > 0)
                    {
                        if (!placementsExist)
                        {
                            // Valid spots are fetched once, from the first tile of the first
                            // non-empty group, and that count is added again for every non-empty
                            // group. With 8 spots and non-empty groups of 1, 2 and 2 tiles,
                            // AvailablePlacements gets 24, TileTypesAvailableToPlace 3 and
                            // TilesAvailableToPlace 5.
                            BList<BoardCoord2D> validPlacements = Factory<BList<BoardCoord2D>>.Create(50);
                            bugGroup[0].GetValidPlacements(node.Board, gameSettings, validPlacements);
                            numValidPlayerPlacementLocations = validPlacements.Count;
                            validPlacements.Dispose();
                            placementsExist = true;
                        }

                        if (placementsExist)
                        {
                            scoreByFactor[(int)HeuristicFactor.TileTypesAvailableToPlace]++;
                            scoreByFactor[(int)HeuristicFactor.AvailablePlacements] += numValidPlayerPlacementLocations;
                            scoreByFactor[(int)HeuristicFactor.TilesAvailableToPlace] += bugGroup.Count;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
