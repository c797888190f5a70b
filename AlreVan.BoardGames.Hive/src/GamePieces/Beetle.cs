/*
 * Beetle movement rules: the piece steps to one adjacent hex and may climb onto or off occupied
 * spaces. GetValidMoves, HasAtLeastOneMove and IsValidMove each apply the same checks in order:
 * not stunned, owned by the mover, free to leave, one-hive rule, free to climb. Each then adds
 * Pillbug-powered moves or falls back to them. IsFreeToMoveTo routes through the static
 * IsFreeToClimbTo, which compares stack heights at the origin, the destination and the two shared
 * neighbours. Move enumeration temporarily nulls the piece's Space and uses throwaway HiveSpace
 * objects for empty coordinates, disposing each one before the next coordinate is examined.
 */
using System.Collections.Generic;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.GameCommon;

namespace AlreVan.BoardGames.Hive.GamePieces
{
    public class Beetle : HiveGamePiece<Beetle>
    {
        [System.ObsoleteAttribute]
        public Beetle()
        { }

        /// <summary>
        /// Reused result buffer: GetValidMoves clears and refills it on every call and returns it
        /// directly, so a list obtained from an earlier call changes when GetValidMoves runs again.
        /// Capacity 6 matches the six hex neighbours, although Pillbug moves are appended to the
        /// same list.
        /// </summary>
        private readonly BList<BoardCoord2D> validMoves = Factory<BList<BoardCoord2D>>.Create(6);

        public override HiveGamePieceType PieceType { get { return HiveGamePieceType.Beetle; } }

        public override IReadOnlyList<BoardCoord2D> GetValidMoves(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs, out MovementRestriction restriction)
        {
            // Starts as None and is overwritten by the first check that fails;
            // Pillbug.AddValidPillbugPoweredMoves may change it again through ref.
            restriction = MovementRestriction.None;
            validMoves.Clear();

            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                // Stays null when the owner or freedom-to-move check fails, so the Pillbug helper
                // is told the one-hive rule was never evaluated rather than given a false answer.
                bool? obeysOneHiveRule = null;
                if (Owner == playerWhoseTurnItIs)
                {
                    if (IsFreeToMoveFrom(board, mySpace))
                    {
                        obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
                        if (obeysOneHiveRule.Value)
                        {
                            // This makes it so that this piece doesn't increase the number of pieces in the occupants of the new spot
                            HiveSpace backupSpace = this.Space;
                            this.Space = null;

                            for (int i = 0; i < mySpace.AdjacentCoords.Count; ++i)
                            {
                                BoardCoord2D adjacentCoord = mySpace.AdjacentCoords[i];
                                // The Contains check keeps each coordinate in the buffer only
                                // once.
                                if (IsFreeToMoveTo(board, mySpace, adjacentCoord) && !this.validMoves.Contains(adjacentCoord))
                                {
                                    // An empty coordinate has no HiveSpace on the board, so a
                                    // temporary one is created only to count its occupied
                                    // neighbours and is disposed right after.
                                    bool destinationSpaceNeedsToBeDisposed = false;
                                    HiveSpace destinationSpace = board.GetSpace(adjacentCoord);
                                    if (destinationSpace == null)
                                    {
                                        destinationSpace = Factory<HiveSpace>.Create(adjacentCoord);
                                        destinationSpaceNeedsToBeDisposed = true;
                                    }

                                    // A beetle alone on its space makes that space one of the
                                    // destination's occupied neighbours, but it empties once the
                                    // beetle leaves, so at least two are needed. On a stack
                                    // (NumOccupants above 1) the origin stays occupied, so one is
                                    // enough. Example: a ground-level beetle whose destination
                                    // touches only its origin gets a count of 1, which is not
                                    // greater than 1, so the move is rejected.
                                    int miniumNeededForCorrectMove = mySpace.NumOccupants > 1 ? 0 : 1;

                                    //if our destination space has at least one occupied space around it and one of them isn't "us"
                                    if (destinationSpace.NumOccupiedAdjacentSpaces(board) > miniumNeededForCorrectMove)
                                        this.validMoves.Add(adjacentCoord);

                                    if (destinationSpaceNeedsToBeDisposed)
                                        destinationSpace.Dispose();
                                }
                            }
                            // Must run before returning so that later rule checks see the piece on
                            // its real space.
                            this.Space = backupSpace;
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

                // Runs even when a restriction was set above, so a piece that cannot move on its
                // own may still gain moves from an adjacent Pillbug.
                Pillbug.AddValidPillbugPoweredMoves(
                    this, board, mySpace, 
                    playerWhoseTurnItIs, validMoves, obeysOneHiveRule, ref restriction);
            }
            else
            {
                // A stunned piece gets neither its own moves nor Pillbug moves, and the cleared,
                // empty buffer is returned.
                restriction = HiveMovementRestriction.Pillbug_Stunned;
            }
            return validMoves;
        }

        /// <summary>
        /// Short-circuit form of GetValidMoves: it uses the same checks and neighbour-count rule,
        /// but stops at the first qualifying coordinate and reports no restriction.
        /// </summary>
        public override bool HasAtLeastOneMove(HiveBoard board, HiveSpace mySpace, HivePlayerArmyType playerWhoseTurnItIs)
        {
            bool hasOneMove = false;
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                bool? obeysOneHiveRule = null;
                if (Owner == playerWhoseTurnItIs && IsFreeToMoveFrom(board, mySpace))
                {
                    obeysOneHiveRule = ObeysOneHiveRule(board, mySpace);
                    if (obeysOneHiveRule.Value)
                    {
                        // This makes it so that this piece doesn't increase the number of pieces in the occupants of the new spot
                        HiveSpace backupSpace = this.Space;
                        this.Space = null;

                        for (int i = 0; i < mySpace.AdjacentCoords.Count; ++i)
                        {
                            BoardCoord2D adjacentCoord = mySpace.AdjacentCoords[i];

                            if (IsFreeToMoveTo(board, mySpace, adjacentCoord))
                            {
                                bool destinationSpaceNeedsToBeDisposed = false;
                                HiveSpace destinationSpace = board.GetSpace(adjacentCoord);
                                if (destinationSpace == null)
                                {
                                    destinationSpace = Factory<HiveSpace>.Create(adjacentCoord);
                                    destinationSpaceNeedsToBeDisposed = true;
                                }
                                int miniumNeededForCorrectMove = mySpace.NumOccupants > 1 ? 0 : 1;
                                int numOccupied = destinationSpace.NumOccupiedAdjacentSpaces(board);
                                // The temporary space is disposed before the comparison, so the
                                // early break below cannot skip its disposal.
                                if (destinationSpaceNeedsToBeDisposed)
                                    destinationSpace.Dispose();

                                if (numOccupied > miniumNeededForCorrectMove)
                                {
                                    hasOneMove = true;
                                    break;
                                }
                            }
                        }
                        // Also reached after the break, because break only leaves the for loop.
                        this.Space = backupSpace;
                    }
                }

                // Pillbug moves are checked only when the beetle found no move of its own,
                // including when the owner or freedom checks failed.
                if (!hasOneMove)
                    hasOneMove = Pillbug.HasAtLeastOnePillbugPoweredMove(
                        this, board, mySpace, playerWhoseTurnItIs, obeysOneHiveRule);
            }

            return hasOneMove;
        }

        public override void GetPathForMove(
            HiveBoard board, BoardCoord2D sourceCoords, BoardCoord2D destCoords, 
            BList<BoardCoord2D> path, HivePlayerArmyType playerWhoseTurnItIs)
        {
            // Checks against this.Space, not sourceCoords. A Pillbug-powered move takes its path
            // from the Pillbug, while a beetle's own move is the single adjacent step.
            if (Pillbug.IsValidPillbugPoweredMove(
                this, board, this.Space, destCoords, playerWhoseTurnItIs))
            {
                Pillbug.GetPathForPillbugPoweredMove(
                    board, sourceCoords, destCoords, path, playerWhoseTurnItIs);
            }
            else
            {
                path.Add(destCoords);
            }
        }

        /// <summary>
        /// Validates one destination without building the move list. The destination must be a
        /// different, adjacent coordinate that passes the climb, freedom and one-hive checks. It
        /// must then touch at least one contiguous occupied neighbour other than a vacated origin.
        /// </summary>
        public override bool IsValidMove(HiveBoard board, HiveSpace mySpace, BoardCoord2D destination, HivePlayerArmyType playerWhoseTurnItIs)
        {
            bool isValidMove = false;
            if (mySpace.Coord != board.StunnedPieceLocation)
            {
                if (Owner == playerWhoseTurnItIs)
                {
                    if (mySpace.Coord != destination
                    && HexSpace.AreAdjacent(mySpace.Coord, destination)
                    && IsFreeToMoveTo(board, mySpace, destination)
                    && IsFreeToMoveFrom(board, mySpace) && ObeysOneHiveRule(board, mySpace))
                    {
                        bool destinationSpaceNeedsToBeDisposed = false;
                        HiveSpace destinationSpace = board.GetSpace(destination);
                        if (destinationSpace == null)
                        {
                            destinationSpace = Factory<HiveSpace>.Create(destination);
                            destinationSpaceNeedsToBeDisposed = true;
                        }

                        BList<HiveSpace> contiguousAdjacentSpaces = Factory<BList<HiveSpace>>.Create(6);
                        destinationSpace.GetContiguousOccupiedAdjacentSpaces(board, contiguousAdjacentSpaces);

                        // A lone beetle's origin empties after the move, so it cannot count as the
                        // hive contact; on a stack the origin stays occupied and remains in the
                        // list.
                        if (mySpace.NumOccupants <= 1)
                        {
                            contiguousAdjacentSpaces.Remove(mySpace);
                        }

                        if (contiguousAdjacentSpaces.Count > 0)
                            isValidMove = true;

                        contiguousAdjacentSpaces.Dispose();

                        if (destinationSpaceNeedsToBeDisposed)
                            destinationSpace.Dispose();
                    }
                }

                // Falls back to Pillbug-powered movement when the owner differs or a check failed,
                // but never for a stunned piece.
                if (!isValidMove)
                    isValidMove = Pillbug.IsValidPillbugPoweredMove(
                        this, board, mySpace, destination, playerWhoseTurnItIs);
            }
            return isValidMove;
        }

        public override bool IsFreeToMoveFrom(HiveBoard board, HiveSpace originalSpace)
        {
            // A covered piece cannot move. The queen check uses the owner of the top occupant,
            // which is this piece whenever it is not covered.
            return !IsCovered(originalSpace) && board.QueenHasBeenPlaced(originalSpace.GetTopOccupant().Owner);
        }

        public override bool IsFreeToMoveTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination)
        {
            return IsFreeToClimbTo(board, originalSpace, destination);
        }

        public static bool IsFreeToClimbTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination)
        {
            return IsFreeToClimbTo(board, originalSpace, destination, null);
        }

        /// <summary>
        /// Gate test for climbing. Levels are occupant counts, and an empty space is level 0.
        /// originalLevel defaults to the origin's count minus one, the height under the moving top
        /// piece. The two coordinates adjacent to both origin and destination form the gate, and
        /// movement is blocked when every gate neighbour is taller than both the origin and
        /// destination levels. Example: a ground beetle (level 0) moving to an empty hex (0)
        /// between two single pieces (1 and 1) leaves both flags true, so it is blocked.
        /// </summary>
        public static bool IsFreeToClimbTo(HiveBoard board, HiveSpace originalSpace, BoardCoord2D destination, int? originalLevel)
        {
            bool isFree = true;

            HiveSpace destinationSpace = board.GetSpace(destination);
            int destinationLevel = destinationSpace == null ? 0 : destinationSpace.NumOccupants;

            BList<BoardCoord2D> sharedCoords = Factory<BList<BoardCoord2D>>.Create(2);
            HexSpace.SharedNeighborCoordsWithDirection(originalSpace.Coord, HexSpace.DirectionToGetFromAToB(originalSpace.Coord, destination), sharedCoords);

            bool A_notEnoughRoomToClimb = true;
            bool B_notEnoughRoomToClimb = true;
            int originalLevelOrDefault = originalLevel.HasValue ? originalLevel.Value : originalSpace.NumOccupants - 1;

            foreach (BoardCoord2D coord in sharedCoords)
            {
                HiveSpace neighborSpace = board.GetSpace(coord); int levelOfNeighbor = neighborSpace == null ? 0 : neighborSpace.NumOccupants;
                if (destinationLevel >= levelOfNeighbor) B_notEnoughRoomToClimb = false;
                if (originalLevelOrDefault >= levelOfNeighbor) A_notEnoughRoomToClimb = false;
            }
            sharedCoords.Dispose();

            if (A_notEnoughRoomToClimb && B_notEnoughRoomToClimb != false)
            {
                isFree = false; // Piece is stuck. Even though it thinks it's free to move to this destination,
                // it really can't without touching at least one piece
            }
            else if (originalLevelOrDefault >= destinationLevel)
            {
                // A level or downward move is passed on to the shared HiveGamePiece check at
                // height originalLevelOrDefault + 1. Example: a beetle on a two-piece stack (level
                // 1) moving to an empty hex (level 0) is checked at height 2.
                isFree = HiveGamePiece.IsFreeToMoveTo_Static(board, originalSpace, destination, originalLevelOrDefault + 1);
            }
            else
            {
                // A move up onto a taller stack that passed the gate test needs no further check.
                isFree = true;
            }

            return isFree;
        }
    }
}
