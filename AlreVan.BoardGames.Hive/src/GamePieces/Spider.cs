/*
 * Computes a spider's moves: exactly three single-space slides that never revisit a space and keep
 * contact with the hive. GetValidMoves, HasAtLeastOneMove and IsValidMove check in the same order
 * (stunned, owner, freedom to move, one hive), then add or fall back to pillbug-powered moves.
 * GetPathForMove reruns the same search to recover the steps to one destination. All searches go
 * through the recursive FindAllSpiderPathsOfLength, and each list taken from Factory is disposed
 * by the method that created or received it.
 */
#region Using Statements
using System.Collections.Generic;
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive;
using AlreVan.GameCommon;
#endregion

namespace AlreVan.BoardGames.Hive.GamePieces
{
    public class Spider : HiveGamePiece<Spider>
    {
        public override HiveGamePieceType PieceType
        {
            get { return HiveGamePieceType.Spider; }
        }

        /// <summary>
        /// Reused on every GetValidMoves call and returned directly, so the list a caller holds is
        /// cleared and refilled by the next call.
        /// </summary>
        private BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(4);

        [Obsolete]
        public Spider()
        {
        }

        /// <summary>
        /// Spider moves exactly 3 spaces in a legal path and cannot reverse direction exactly.
        /// </summary>
        public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
        {
            restriction = MovementRestriction.None;
            validMoves.Clear();
            // A piece on the stunned location gets no moves of its own and no pillbug moves, only
            // the Pillbug_Stunned restriction.
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                // Stays null when the owner or freedom checks fail, so the pillbug code can tell
                // that the one-hive check was never evaluated.
                bool? isOneHiveRuleSafe = null;
                if (Owner == playerWhoseTurnItIs)
                {
                    if (IsFreeToMoveFrom(board, mySpace))
                    {
                        isOneHiveRuleSafe = ObeysOneHiveRule(board, mySpace);
                        if(isOneHiveRuleSafe.Value)
                        {
                            BList<BoardCoord2D> pathSoFar = Factory<BList<BoardCoord2D>>.Create();
                            BList<BList<BoardCoord2D>> allSpiderPathsOfExactSize3 = Factory<BList<BList<BoardCoord2D>>>.Create(4);
                            // Starting with 3 steps, each recorded path holds the start coordinate
                            // followed by three moves, e.g. [S, A, B, C], so its last entry is the
                            // destination.
                            FindAllSpiderPathsOfLength(board, pathSoFar, mySpace, 3, mySpace.Coord, allSpiderPathsOfExactSize3);
                            pathSoFar.Dispose();
                            foreach (BList<BoardCoord2D> path in allSpiderPathsOfExactSize3)
                            {
                                if (path.Count > 0)
                                {
                                    BoardCoord2D destinationOf3ItemPath = path[path.Count - 1];
                                    // Different paths can end on the same space, and each
                                    // destination is listed once.
                                    if (!validMoves.Contains(destinationOf3ItemPath))
                                    {
                                        validMoves.Add(destinationOf3ItemPath);
                                    }
                                }
                                path.Dispose();
                            }
                            allSpiderPathsOfExactSize3.Dispose();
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
                // Runs for every non-stunned spider, even when a restriction was set above, and
                // takes restriction by ref so the pillbug logic can change what is reported.
                Pillbug.AddValidPillbugPoweredMoves(this, board, mySpace, playerWhoseTurnItIs, this.validMoves, isOneHiveRuleSafe, ref restriction);
            }
            else
            {
                restriction = HiveMovementRestriction.Pillbug_Stunned;
            }
            return validMoves;
        }

        public override bool HasAtLeastOneMove(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs)
        {
            bool hasMove = false;
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                bool? isOneHiveRuleSafe = null;
                if (Owner == playerWhoseTurnItIs && IsFreeToMoveFrom(board, mySpace))
                {
                    isOneHiveRuleSafe = ObeysOneHiveRule(board, mySpace);
                    if (isOneHiveRuleSafe.Value)
                    {
                        BList<BoardCoord2D> pathSoFar = Factory<BList<BoardCoord2D>>.Create();
                        BList<BList<BoardCoord2D>> allSpiderPathsOfExactSize3 = Factory<BList<BList<BoardCoord2D>>>.Create(4);
                        FindAllSpiderPathsOfLength(board, pathSoFar, mySpace, 3, mySpace.Coord, allSpiderPathsOfExactSize3);
                        pathSoFar.Dispose();
                        // Any recorded path counts, because the search records only paths that
                        // used up all three steps.
                        hasMove = allSpiderPathsOfExactSize3.Count > 0;
                        foreach (BList<BoardCoord2D> path in allSpiderPathsOfExactSize3)
                        {
                            path.Dispose();
                        }
                        allSpiderPathsOfExactSize3.Dispose();
                    }
                }

                // Pillbug moves are checked only when the spider has none of its own, which saves
                // the extra search.
                if (!hasMove)
                {
                    hasMove = Pillbug.HasAtLeastOnePillbugPoweredMove(this, board, mySpace, playerWhoseTurnItIs, isOneHiveRuleSafe);
                }
            }
            return hasMove;
        }

        public override void GetPathForMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
        {
            // Pillbug-powered moves are checked first, so the spider path search is skipped when
            // another piece is moving this one.
            if (Pillbug.IsValidPillbugPoweredMove(this, board, this.Space, destCoords, playerWhoseTurnItIs))
            {
                Pillbug.GetPathForPillbugPoweredMove(board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
            }
            else
            {
                int steps = 3;
                BList<BoardCoord2D> localPath = Factory<BList<BoardCoord2D>>.Create();
                HiveSpace currSpace = board.GetSpace(sourceCoords);
                BList<BList<BoardCoord2D>> allSpiderPathsOfLength = Factory<BList<BList<BoardCoord2D>>>.Create(4);
                // Redoes the same search as GetValidMoves from sourceCoords. The first path ending
                // at destCoords is used, and any other path to the same space is ignored.
                FindAllSpiderPathsOfLength(board, localPath, currSpace, steps, sourceCoords, allSpiderPathsOfLength);
                localPath.Dispose();

                foreach (BList<BoardCoord2D> aPath in allSpiderPathsOfLength)
                {
                    if (aPath.Count > 0)
                    {
                        BoardCoord2D pathEnd = aPath[aPath.Count - 1];
                        if (pathEnd == destCoords)
                        {
                            // Path is cleared only when a match is found, so it keeps whatever the
                            // caller passed in if no path reaches destCoords.
                            path.Clear();
                            aPath.CopyTo(path);
                            // Drops the start coordinate so path holds just the three steps: [S,
                            // A, B, C] becomes [A, B, C].
                            path.Remove(path[0]);
                            // The matched path and all later ones go back to the factory before
                            // the break.
                            for (int i = allSpiderPathsOfLength.IndexOf(aPath); i < allSpiderPathsOfLength.Count; i++)
                                allSpiderPathsOfLength[i].Dispose();
                            break;
                        }
                    }
                    // Paths before the match are returned to the factory here, one per loop pass.
                    aPath.Dispose();
                }
                allSpiderPathsOfLength.Dispose();
            }
        }

        /// <summary>
        /// Depth-first search. pathSoFar is the route up to but not including currentSpace,
        /// stepsToAllow is the number of moves still allowed, and coordsToIgnore is the spider's
        /// starting space, treated as empty because the spider has left it. Each completed route is
        /// added as a fresh copy to allSpiderPathsOfLength, and the caller disposes those copies.
        /// </summary>
        private void FindAllSpiderPathsOfLength(HiveBoard board, BList<BoardCoord2D> pathSoFar, HiveSpace currentSpace, int stepsToAllow, BoardCoord2D coordsToIgnore, BList<BList<BoardCoord2D>> allSpiderPathsOfLength)
        {
            pathSoFar.Add(currentSpace.Coord);
            // Counting down after adding the current space makes a call with 3 record a path once
            // three more spaces follow the start: 3→2 at S, 2→1 at A, 1→0 at B, 0→-1 at C, so the
            // path is recorded at C.
            stepsToAllow--;
            if (stepsToAllow < 0)
            {
                allSpiderPathsOfLength.Add(Factory<BList<BoardCoord2D>>.Copy(pathSoFar));
            }
            else
            {
                // Without this branch, an unfinished route tries every adjacent coordinate as the
                // next step.
                IReadOnlyList<BoardCoord2D> coords = currentSpace.GetContiguousAdjacentCoords();
                for (int i = 0; i < coords.Count; ++i)
                {
                    BoardCoord2D coord = coords[i];
                    // Skipping coordinates already on the route keeps the spider from stepping
                    // back or looping onto a space it has used.
                    if (!pathSoFar.Contains(coord))
                    {
                        HiveSpace newSpace = board.GetSpace(coord);
                        // The spider may step only onto a space that has no occupants or isn't on
                        // the board yet.
                        if (newSpace == null || newSpace.IsEmpty() || coord == coordsToIgnore)
                        {
                            bool disposeNewSpace = false;
                            if (newSpace == null)
                            {
                                // A coordinate with no board space gets a temporary HiveSpace so
                                // the search can continue from it. It is disposed once its branch
                                // is explored.
                                newSpace = Factory<HiveSpace>.Create(coord);
                                disposeNewSpace = true;
                            }

                            //  make sure there is space to make the move....

                            HexDirection dir = HexSpace.DirectionToGetFromAToB(currentSpace.Coord, coord);
                            // The two spaces that border both the current and the target
                            // coordinate decide whether the slide is possible.
                            BList<BoardCoord2D> bridgeCoords = Factory<BList<BoardCoord2D>>.Create(2);
                            HexSpace.SharedNeighborCoordsWithDirection(currentSpace.Coord, dir, bridgeCoords);
                            int numOccupiedBridges = 0;
                            foreach (BoardCoord2D bridgeCoord in bridgeCoords)
                            {
                                HiveSpace bridgeSpace = board.GetSpace(bridgeCoord);
                                // The start coordinate is not counted as occupied, because the
                                // moving spider no longer fills it.
                                if (bridgeSpace != null && !bridgeSpace.IsEmpty() && bridgeCoord != coordsToIgnore)
                                {
                                    ++numOccupiedBridges;
                                }
                            }
                            bridgeCoords.Dispose();
                            // Exactly one occupied shared neighbour is required. Zero would leave
                            // the spider touching no piece during the slide, and two would mean
                            // the gap is too narrow to slide through.
                            if (numOccupiedBridges == 1)
                            {
                                // Each branch works on its own copy of the route, so routes
                                // explored from sibling neighbours don't share entries.
                                BList<BoardCoord2D> subPath = Factory<BList<BoardCoord2D>>.Create(pathSoFar.Count);
                                pathSoFar.CopyTo(subPath);
                                BList<BList<BoardCoord2D>> localAllPaths = Factory<BList<BList<BoardCoord2D>>>.Create(4);
                                FindAllSpiderPathsOfLength(board, subPath, newSpace, stepsToAllow, coordsToIgnore, localAllPaths);
                                subPath.Dispose();
                                foreach (BList<BoardCoord2D> localPath in localAllPaths)
                                {
                                    // Results are copied into the caller's list before the local
                                    // list and its entries go back to the factory.
                                    allSpiderPathsOfLength.Add(Factory<BList<BoardCoord2D>>.Copy(localPath));
                                    localPath.Dispose();
                                }
                                localAllPaths.Dispose();
                            }

                            if (disposeNewSpace)
                            {
                                newSpace.Dispose();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A move is valid if:
        /// 1) The move is in the valid set of moves.
        /// 2) There are no movement restrictions preventing the move.
        /// </summary>
        public override bool IsValidMove(HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
        {
            bool isValidMove = false;
            // A stunned spider can't move at all, not even by pillbug, so the result stays false.
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                // Only the owner is checked against the spider's move list. Otherwise isValidMove
                // stays false and the pillbug check decides.
                if (Owner == playerWhoseTurnItIs)
                {
                    MovementRestriction restriction = null;
                    IReadOnlyList<BoardCoord2D> validMoves = GetValidMoves(board, mySpace, playerWhoseTurnItIs, out restriction);
                    isValidMove = validMoves.Contains(destination);
                }

                // Reached when the owner's move list lacks the destination or the player is not
                // the owner, so the move can still be allowed if an adjacent pillbug can carry the
                // spider.
                if (!isValidMove)
                {
                    isValidMove = Pillbug.IsValidPillbugPoweredMove(this, board, mySpace, destination, playerWhoseTurnItIs);
                }
            }
            return isValidMove;
        }
    }
}
