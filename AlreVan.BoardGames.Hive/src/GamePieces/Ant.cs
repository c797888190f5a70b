using System;
using System.Collections.Generic;
using System.Linq;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
    /// <summary>
    /// Soldier Ant: slides any number of steps around the hive, plus any move a pillbug can give
    /// it. Each step must slide along exactly one piece, so it neither leaves the hive nor passes
    /// through a closed gate.
    /// </summary>
    public class Ant : HiveGamePiece<Ant>
    {
        public override HiveGamePieceType PieceType
        {
            get { return HiveGamePieceType.Ant; }
        }

        /// <summary>
        /// Reused across calls and returned directly, so the list a caller gets from GetValidMoves
        /// is overwritten by the next call on this piece.
        /// </summary>
        private BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(20);

        [Obsolete]
        public Ant()
        {
        }

        public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
        {
            restriction = MovementRestriction.None;
            validMoves.Clear();
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                // Null means the One Hive check was never run, which the pillbug helper receives
                // as-is.
                bool? obeysOneHiveRule = null;
                if (Owner == playerWhoseTurnItIs)
                {
                    if (IsFreeToMoveFrom(board, mySpace))
                    {
                        obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
                        if (obeysOneHiveRule.Value)
                        {
                            SlideAroundHive(board, mySpace.Coord, validMoves, null);
                        }
                        else
                        {
                            restriction = HiveMovementRestriction.OneHiveRule;
                        }
                    }
                    else
                    {
                        restriction = HiveMovementRestriction.FreedomToMove;
                    }
                }
                else
                {
                    restriction = HiveMovementRestriction.NotOwner;
                }
                Pillbug.AddValidPillbugPoweredMoves(this, board, mySpace, playerWhoseTurnItIs, validMoves, obeysOneHiveRule, ref restriction);
            }
            else
            {
                restriction = HiveMovementRestriction.Pillbug_Stunned;
            }
            return validMoves;
        }

        public override bool IsValidMove(HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
        {
            MovementRestriction restriction;
            return GetValidMoves(board, mySpace, playerWhoseTurnItIs, out restriction).Contains(destination);
        }

        /// <summary>
        /// The path holds every cell stepped onto, ending at destCoords, without the start.
        /// </summary>
        public override void GetPathForMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
        {
            if (Pillbug.IsValidPillbugPoweredMove(this, board, this.Space, destCoords, playerWhoseTurnItIs))
            {
                Pillbug.GetPathForPillbugPoweredMove(board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
                return;
            }
            BList<BoardCoord2D> reached = Factory<BList<BoardCoord2D>>.Create(20);
            Dictionary<BoardCoord2D, BoardCoord2D> cameFrom = new Dictionary<BoardCoord2D, BoardCoord2D>();
            SlideAroundHive(board, sourceCoords, reached, cameFrom);
            reached.Dispose();
            // Walks back from the destination, inserting each step ahead of the later ones.
            int insertAt = path.Count;
            BoardCoord2D step = destCoords;
            while (step != sourceCoords)
            {
                path.Insert(insertAt, step);
                if (!cameFrom.TryGetValue(step, out step))
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Breadth-first search from start, which counts as empty because the ant has left it.
        /// Appends every reachable cell to reached, nearest first; cameFrom, when given, maps each
        /// cell to the one it was entered from.
        /// </summary>
        private static void SlideAroundHive(HiveBoard board, BoardCoord2D start, BList<BoardCoord2D> reached, Dictionary<BoardCoord2D, BoardCoord2D> cameFrom)
        {
            HexDirection[] directions = HexSpace.GetAllSurroundingDirections();
            BList<BoardCoord2D> gate = Factory<BList<BoardCoord2D>>.Create(2);
            int firstReached = reached.Count;
            BoardCoord2D current = start;
            for (int next = firstReached; current != null; next++)
            {
                foreach (HexDirection direction in directions)
                {
                    BoardCoord2D neighbor = HexSpace.CoordsInDirection(current, direction);
                    if (neighbor == start || reached.Contains(neighbor) || IsOccupied(board, neighbor, start))
                    {
                        continue;
                    }
                    gate.Clear();
                    HexSpace.SharedNeighborCoordsWithDirection(current, direction, gate);
                    // Exactly one occupied side: none would leave the hive, two is a closed gate.
                    if (IsOccupied(board, gate[0], start) != IsOccupied(board, gate[1], start))
                    {
                        reached.Add(neighbor);
                        if (cameFrom != null)
                        {
                            cameFrom[neighbor] = current;
                        }
                    }
                }
                current = next < reached.Count ? reached[next] : null;
            }
            gate.Dispose();
        }

        private static bool IsOccupied(HiveBoard board, BoardCoord2D coord, BoardCoord2D coordsToIgnore)
        {
            HiveSpace space = board.GetSpace(coord);
            return space != null && !space.IsEmpty() && coord != coordsToIgnore;
        }
    }
}
