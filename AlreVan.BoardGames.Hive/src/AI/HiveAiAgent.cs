/*
 * Chooses the next move for a computer Hive player. While the board holds three or fewer pieces,
 * it first tries a scripted opening placement and falls back to the inherited minimax search when
 * none is produced. The opening depends on the piece count. On an empty board a weighted random
 * piece type goes on the default starting coordinates. With one piece on the board, the new piece
 * goes north-east of it. With two or three pieces, a ladybug tile is preferred, otherwise a
 * weighted random type is used. Subclasses may replace the weight table.
 */
using System;
using System.Collections.Generic;
using AlreVan.GameCommon;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.Hive.Controllers;

namespace AlreVan.BoardGames.Hive.AI
{
    public abstract class HiveAiAgent : MinimaxBoardGameAgent<HiveGameTreeNode, IHivePly, HiveGameSettings,
       HivePlayerData, HivePlayerArmyType, HiveController, HivePlayerController,
       HiveGameData, HiveBoard>
    {
        /// <summary>
        /// Draw weights keyed by the int value of a piece type and read in the dictionary's
        /// enumeration order; the defaults here sum to 1.0, and a zero weight means that type is
        /// never drawn.
        /// </summary>
        protected Dictionary<int, Double> OpeningWeightByPieceType;

        public HiveAiAgent(HiveComputerPlayerController computerPlayerController)
            : base(computerPlayerController) 
        {
            this.OpeningWeightByPieceType = new Dictionary<int, Double>()
            {
                { (int)HiveGamePieceType.Ant, 0.01 },
                { (int)HiveGamePieceType.Beetle, 0.04 },
                { (int)HiveGamePieceType.Grasshopper, 0.7 },
                { (int)HiveGamePieceType.Ladybug, 0.0 },
                { (int)HiveGamePieceType.Spider, 0.25 }
            };
        }

        /// <summary>
        /// Checks to see if we have an opening move for the AI to play first, if so choose it, otherwise
        ///     revert to default minimax search
        /// </summary>
        public override IHivePly CalculateNextPly()
        {
            IHivePly ply = null;
            // The bound of 3 matches the piece counts 0 to 3 that GetHiveOpening handles; any
            // other count skips straight to the search.
            if (this.BoardGamePlayerController.GameController.GameData.Board.NumPieces <= 3)
            {
                ply = this.GetHiveOpening();
            }

            // A null opening, for example when no valid placement was found, falls back to the
            // full minimax search.
            if (ply == null)
            {
                ply = base.CalculateNextPly();
            }

            return ply;
        }

        /// <summary>
        /// Random & biased hive moves for randomness, but by weight for the pieces and placed adjacent to spaces
        ///     with pieces already so its not an obvious attack move to the opponent
        /// </summary>
        protected IHivePly GetHiveOpening()
        {
            IHivePly ply = null;
            int numPieces = this.BoardGamePlayerController.GameController.GameData.Board.NumPieces;
            if (numPieces == 0)
            {
                // With no pieces on the board, any coordinate is legal, so the fixed starting
                // coordinates are used.
                ply = Factory<HivePly_Placement>.Create(HiveController.DEFAULT_STARTING_COORDS);
                ((HivePly_Placement)ply).PieceTypeToPlace = this.GetRandomPieceByWeight();
            }
            else if(numPieces == 1)
            {
                // Choose the only placed tile and return an adjacent space, that is acceptable
                foreach (HiveSpace otherSpace in this.BoardGamePlayerController.GameController.GameData.Board.SpacesDict.Values)
                {
                    if (otherSpace != null && !otherSpace.IsEmpty())
                    {
                        // Get our local opening ply
                        BoardCoord2D localCoord = HexSpace.CoordsInDirection(otherSpace.Coord, HexDirection.NorthEast);
                        ply = Factory<HivePly_Placement>.Create(localCoord);
                        ((HivePly_Placement)ply).PieceTypeToPlace = this.GetRandomPieceByWeight();
                        break;
                    }
                }
            }
            else if(numPieces == 2 || numPieces == 3)
            {
                // Weighted randomness on next
                BSet<IHiveGamePiece> pieces;
                // Ladybug tiles are taken first if the player still has any, even though the
                // default weights never draw that type.
                this.BoardGamePlayerController.Player.Data.TilesForPlacement.TryGetValue((int)HiveGamePieceType.Ladybug, out pieces);
                if (pieces == null || pieces.Count == 0)
                {
                    // The indexer requires the drawn type to exist as a key in TilesForPlacement.
                    pieces = this.BoardGamePlayerController.Player.Data.TilesForPlacement[(int)this.GetRandomPieceByWeight()];
                }
                // If the chosen set is empty, ply stays null and the caller falls back to search.
                if (pieces.Count > 0)
                {
                    IHiveGamePiece piece = pieces[0];
                    // The list is created with capacity 50 and disposed below once the chosen
                    // coordinate has been read from it.
                    BList<BoardCoord2D> coordsList = Factory<BList<BoardCoord2D>>.Create(50);
                    piece.GetValidPlacements(this.BoardGamePlayerController.GameController.GameData.Board, this.BoardGamePlayerController.GameController.GameData.GameSettings, coordsList);
                    if (coordsList.Count > 0)
                    {
                        // Choose the first
                        BoardCoord2D coord = coordsList[0];
                        ply = Factory<HivePly_Placement>.Create(coord);
                        ((HivePly_Placement)ply).PieceTypeToPlace = piece.PieceType;
                    }
                    coordsList.Dispose();
                }
            }
            return ply;
        }

        /// <summary>
        /// Picks a type by walking the weights and subtracting each from a draw in [0,1): with the
        /// defaults and a draw of 0.3, Ant (0.01) leaves 0.29, Beetle (0.04) leaves 0.25, and
        /// Grasshopper (0.7) exceeds it, so Grasshopper is returned. If the weights are exhausted
        /// first, the result stays Ant.
        /// </summary>
        private HiveGamePieceType GetRandomPieceByWeight()
        {
            HiveGamePieceType piece = HiveGamePieceType.Ant;
            Random random = new Random();
            double randomNum = random.NextDouble();
            foreach (KeyValuePair<int, Double> entry in this.OpeningWeightByPieceType)
            {
                if (entry.Value > randomNum)
                {
                    piece = (HiveGamePieceType)entry.Key;
                    break;
                }
                else
                {
                    randomNum -= entry.Value;
                }
            }
            return piece;
        }
    }
}
