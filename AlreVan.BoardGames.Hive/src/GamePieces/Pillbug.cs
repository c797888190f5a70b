using System;
using System.Collections.Generic;
using System.Linq;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
    /// <summary>
    /// Pillbug: moves one step like the Queen. Its power, used on the turn of its owner, lifts an
    /// adjacent unstacked piece of either colour over itself onto an empty cell next to it. That
    /// piece is then stunned for a turn. The power may not take the piece moved last, a piece that
    /// would split the hive, or a piece through a gate of two stacks.
    /// </summary>
    public class Pillbug : HiveGamePiece<Pillbug>
    {
        /// <summary>
        /// Persisted flag written only by Unlock (and by the relock code of the unlock screen).
        /// </summary>
        private const string UNLOCKED_KEY = "pillbugIsUnlocked";

        public override HiveGamePieceType PieceType
        {
            get { return HiveGamePieceType.Pillbug; }
        }

        /// <summary>
        /// Reused across calls and returned directly, so it is overwritten by the next call.
        /// </summary>
        private BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(6);

        [Obsolete]
        public Pillbug()
        {
        }

        public static bool IsUnlocked
        {
            get { return PersistentKeyValueStore.GetSingleton().GetBool(UNLOCKED_KEY, false); }
        }

        public static void Unlock()
        {
            PersistentKeyValueStore.GetSingleton().Set(UNLOCKED_KEY, true);
        }

        #region Own movement

        public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
        {
            restriction = MovementRestriction.None;
            validMoves.Clear();
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                bool? obeysOneHiveRule = null;
                if (Owner == playerWhoseTurnItIs)
                {
                    if (IsFreeToMoveFrom(board, mySpace))
                    {
                        obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
                        if (obeysOneHiveRule.Value)
                        {
                            // One step, as the Queen: through no gate, onto a cell that touches
                            // another piece besides this one.
                            for (int i = 0; i < mySpace.AdjacentCoords.Count; i++)
                            {
                                BoardCoord2D destination = mySpace.AdjacentCoords[i];
                                if (IsFreeToMoveTo(board, mySpace, destination) && CountOccupiedNeighbors(board, destination) > 1)
                                {
                                    validMoves.Add(destination);
                                }
                            }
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
                // The opponent's pillbug may move this one.
                AddValidPillbugPoweredMoves(this, board, mySpace, playerWhoseTurnItIs, validMoves, obeysOneHiveRule, ref restriction);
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

        public override void GetPathForMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
        {
            if (IsValidPillbugPoweredMove(this, board, Space, destCoords, playerWhoseTurnItIs))
            {
                GetPathForPillbugPoweredMove(board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
            }
            else
            {
                path.Add(destCoords);
            }
        }

        private static int CountOccupiedNeighbors(HiveBoard board, BoardCoord2D coord)
        {
            int count = 0;
            foreach (BoardCoord2D neighbor in HexSpace.GetAllSurroundingCoordinates(coord))
            {
                HiveSpace space = board.GetSpace(neighbor);
                if (space != null && !space.IsEmpty())
                {
                    count++;
                }
            }
            return count;
        }

        #endregion

        #region Pillbug-powered moves

        /// <summary>
        /// Adds the cells a pillbug of the player whose turn it is can carry the piece in mySpace
        /// to. When an adjacent pillbug could act but a rule forbids it, restriction names the rule.
        /// obeysOneHiveRule is null when the piece has not been checked yet.
        /// </summary>
        public static void AddValidPillbugPoweredMoves(IHiveGamePiece piece, HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs,
            BList<BoardCoord2D> moves, bool? obeysOneHiveRule, ref MovementRestriction restriction)
        {
            BoardCoord2D pillbugCoords;
            FindPillbugPoweredMoves(piece, board, mySpace, playerWhoseTurnItIs, obeysOneHiveRule, null, moves, ref restriction, out pillbugCoords);
        }

        public static bool HasAtLeastOnePillbugPoweredMove(IHiveGamePiece piece, HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, bool? obeysOneHiveRule)
        {
            MovementRestriction restriction = MovementRestriction.None;
            BoardCoord2D pillbugCoords;
            return FindPillbugPoweredMoves(piece, board, mySpace, playerWhoseTurnItIs, obeysOneHiveRule, null, null, ref restriction, out pillbugCoords);
        }

        public static bool IsValidPillbugPoweredMove(IHiveGamePiece piece, HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
        {
            MovementRestriction restriction = MovementRestriction.None;
            BoardCoord2D pillbugCoords;
            return FindPillbugPoweredMoves(piece, board, mySpace, playerWhoseTurnItIs, null, destination, null, ref restriction, out pillbugCoords);
        }

        /// <summary>
        /// Adds the pillbug's cell, then the destination.
        /// </summary>
        public static void GetPathForPillbugPoweredMove(HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
        {
            HiveSpace sourceSpace = board.GetSpace(sourceCoords);
            MovementRestriction restriction = MovementRestriction.None;
            BoardCoord2D pillbugCoords;
            FindPillbugPoweredMoves(sourceSpace.GetTopOccupant(), board, sourceSpace, playerWhoseTurnItIs, null, destCoords, null, ref restriction, out pillbugCoords);
            path.Add(pillbugCoords);
            path.Add(destCoords);
        }

        /// <summary>
        /// The one search behind the public helpers. With onlyDestination set only that cell
        /// counts; with moves null it stops at the first cell found. pillbugCoords is the cell of
        /// the pillbug giving the last move found.
        /// </summary>
        private static bool FindPillbugPoweredMoves(IHiveGamePiece piece, HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs,
            bool? obeysOneHiveRule, BoardCoord2D onlyDestination, BList<BoardCoord2D> moves, ref MovementRestriction restriction, out BoardCoord2D pillbugCoords)
        {
            pillbugCoords = null;
            // Without a pillbug on the board, on a piece not on the board, on a stunned piece, or
            // before the mover's Queen is down, there is nothing to find.
            if (!board.PillbugInPlay || mySpace == null || mySpace.Coord == board.StunnedPieceLocation
                || playerWhoseTurnItIs == null || !board.QueenHasBeenPlaced(playerWhoseTurnItIs))
            {
                return false;
            }
            bool found = false;
            IReadOnlyList<BoardCoord2D> pillbugCandidates = mySpace.AdjacentCoords;
            for (int i = 0; i < pillbugCandidates.Count; i++)
            {
                BoardCoord2D pillbugCoord = pillbugCandidates[i];
                HiveSpace pillbugSpace = board.GetSpace(pillbugCoord);
                Pillbug pillbug = pillbugSpace == null ? null : pillbugSpace.GetTopOccupant() as Pillbug;
                // A stunned pillbug cannot use its power.
                if (pillbug == null || pillbug.Owner != playerWhoseTurnItIs || pillbugCoord == board.StunnedPieceLocation)
                {
                    continue;
                }
                if (mySpace.Coord == board.LastPieceMovedLocation)
                {
                    restriction = HiveMovementRestriction.Pillbug_CantMoveLastPieceMoved;
                    continue;
                }
                if (mySpace.NumOccupants > 1)
                {
                    restriction = HiveMovementRestriction.Pillbug_CantMoveStack;
                    continue;
                }
                if (!obeysOneHiveRule.HasValue)
                {
                    obeysOneHiveRule = piece.ObeysOneHiveRule(board, mySpace);
                }
                if (!obeysOneHiveRule.Value)
                {
                    restriction = HiveMovementRestriction.OneHiveRule;
                    continue;
                }
                // Up onto the pillbug from the ground, then down from level 1 to an empty cell.
                if (!Beetle.IsFreeToClimbTo(board, mySpace, pillbugCoord, 0))
                {
                    restriction = HiveMovementRestriction.FreedomToMove;
                    continue;
                }
                IReadOnlyList<BoardCoord2D> destinations = pillbugSpace.AdjacentCoords;
                for (int j = 0; j < destinations.Count; j++)
                {
                    BoardCoord2D destination = destinations[j];
                    if (destination == mySpace.Coord || (onlyDestination != null && destination != onlyDestination))
                    {
                        continue;
                    }
                    HiveSpace destinationSpace = board.GetSpace(destination);
                    if ((destinationSpace == null || destinationSpace.IsEmpty()) && Beetle.IsFreeToClimbTo(board, pillbugSpace, destination, 1))
                    {
                        found = true;
                        pillbugCoords = pillbugCoord;
                        if (moves == null)
                        {
                            return true;
                        }
                        if (!moves.Contains(destination))
                        {
                            moves.Add(destination);
                        }
                    }
                }
            }
            return found;
        }

        #endregion
    }
}
