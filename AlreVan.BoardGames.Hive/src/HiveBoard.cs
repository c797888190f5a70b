/*
 * Keeps the Hive board state: a sparse set of hex spaces that each hold a stack of pieces, plus
 * bookkeeping that the game rules read. That bookkeeping is each army's placed queen, where the
 * last piece landed, which piece is stunned by a pillbug move, and whether a pillbug has entered
 * play. AddPiece, MovePiece and RemovePiece update it around the base board operations, Reset
 * clears it, and CopyTo carries it to another board. It also converts between integer hex-grid
 * coordinates and continuous float coordinates, and raises events when the view should reveal or
 * hide a stack.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using AlreVan.GameCommon.FakeNunit;

namespace AlreVan.BoardGames.Hive
{
    public class HiveBoard : Board<HiveBoard, IHiveGamePiece, HiveSpace,
        BoardCoord2D, BoardCoord2DF>
    {
        public const float TILE_WIDTH = 2;
        public const float TILE_HEIGHT = 2;
        public const float TILE_TOP_OFFSET = 0.14f;
        public const float TILE_PADDING = 0.28f;
        public const float EDGE_LENGTH = 1.04f;
        public const float RIGHT_OF_TOP_EDGE = 1.52f;
        /// <summary>
        /// Maps each army to its queen on the board; a null value means that army's queen has not
        /// been placed yet.
        /// </summary>
        private Dictionary<HivePlayerArmyType, Queen>
            QueenPieceIfPlaced_ByArmy;
        
        /// <summary>
        /// Set to the destination by both AddPiece and MovePiece, and cleared by Reset.
        /// </summary>
        public BoardCoord2D LastPieceMovedLocation { get; set; }
        /// <summary>
        /// Holds the destination of the most recent pillbug-powered move, and is null after any
        /// other move or placement.
        /// </summary>
        public BoardCoord2D StunnedPieceLocation { get; set; }
        public bool PillbugInPlay { get; set; }
        
        /// <summary>
        /// Marking the attribute as an error makes direct use in code fail to compile; the body
        /// still calls Reset, so any instance starts with both queen slots present and empty.
        /// </summary>
        [Obsolete("Use FactoryCreatable instead", true)]
        public HiveBoard() {
            Reset();
        }
        
        /// <summary>
        /// Rebuilds Dest's spaces and piece index from copies of each space, so pieces in a stack
        /// keep their order. The queen map points at the copied Queens.
        /// </summary>
        public override void CopyTo(HiveBoard Dest) {
            Dest.spaces.Clear();
            Dest.pieces.Clear();
            // Spaces are copied before the queen map is rebuilt, because that step looks up the
            // queens inside Dest's copied spaces.
            foreach( KeyValuePair<BoardCoord2D, HiveSpace> spaceKeyValue in SpacesDict ) {
                HiveSpace s = spaceKeyValue.Value;
                HiveSpace newSpot = s.Copy();
                Dest.spaces.Add( s.Coord, newSpot );
                for (int i = 0; i < newSpot.Occupants.Count; i++)
                {
                    // Each copied piece is indexed by the same coordinate as its space, once per
                    // level of the stack.
                    IHiveGamePiece piece = (IHiveGamePiece) newSpot.Occupants[i];
                    Dest.pieces.Add(piece , s.Coord);
                }
            }

            Dest.CursorEnabled = CursorEnabled;
            Dest.CursorCoordsF = CursorCoordsF;

            // Copy QueenPieceIfPlaced_ByArmy
            if (Dest.QueenPieceIfPlaced_ByArmy == null)
            {
                Dest.QueenPieceIfPlaced_ByArmy = new Dictionary<HivePlayerArmyType, Queen>(2);
            }
            else
            {
                Dest.QueenPieceIfPlaced_ByArmy.Clear();
            }
            foreach (var kvp in QueenPieceIfPlaced_ByArmy)
            {
                // A queen's Level is its index in its space's Occupants, so this picks the copied
                // Queen object rather than pointing Dest at this board's queen.
                Dest.QueenPieceIfPlaced_ByArmy[kvp.Key] = kvp.Value == null ? null : (Queen)Dest.GetSpace(kvp.Value.Space.Coord).Occupants[kvp.Value.Level];
            }
            Dest.LastPieceMovedLocation = LastPieceMovedLocation;
            Dest.StunnedPieceLocation = StunnedPieceLocation;
            Dest.PillbugInPlay = PillbugInPlay;
        }

        public event EventHandler<HoverPieceEventArgs> HoverStack_Start;
        public event EventHandler<HoverPieceEventArgs> HoverStack_Stop;

        /// <param name="stackToHover">Must NOT contain pieces which are already
        ///     hovering due to a recursive call from within the instance of
        ///     HoverPieceEventHandler governing these pieces. Otherwise, the
        ///     pieces appear to fly all over the place, and then it doesn't
        ///     mend.</param>
        public void StartRevealingStack(IReadOnlyList<IGamePiece> stackToHover,
                BoardCoord2D coords, bool instant)
        {
            // With no subscribers the request is dropped silently.
            if (HoverStack_Start != null) {
                HoverStack_Start( this, new HoverPieceEventArgs(stackToHover, coords, instant) );
            }
        }
        public void StopRevealingStack(IReadOnlyList<IGamePiece> stackThatWasProbablyHovered,
                BoardCoord2D coords, bool instant)
        {
            if (HoverStack_Stop != null)
            {
                HoverStack_Stop( this, new HoverPieceEventArgs(stackThatWasProbablyHovered, coords, instant) );
            }
        }

        public override void Reset() {
            // Both armies are seeded with null, so QueenHasBeenPlaced and GetQueenIfPlaced find a
            // key for either army and report "not placed".
            QueenPieceIfPlaced_ByArmy = new Dictionary<HivePlayerArmyType, Queen>(2);
            QueenPieceIfPlaced_ByArmy[HivePlayerArmyType.White] = null;
            QueenPieceIfPlaced_ByArmy[HivePlayerArmyType.Black] = null;
            LastPieceMovedLocation = null;
            StunnedPieceLocation = null;
            PillbugInPlay = false;
            // base.Reset runs after the Hive fields are cleared.
            base.Reset();
        }

        public bool QueenHasBeenPlaced(HivePlayerArmyType forArmy) {
            // Returns false both for an army missing from the map and for one whose queen entry is
            // null.
            return QueenPieceIfPlaced_ByArmy.ContainsKey(forArmy) &&
                QueenPieceIfPlaced_ByArmy[forArmy] != null;
        }

        public Queen GetQueenIfPlaced(HivePlayerArmyType forArmy) {
            Queen q = null;
            if (QueenPieceIfPlaced_ByArmy.ContainsKey(forArmy)) {
                q = QueenPieceIfPlaced_ByArmy[forArmy];
            }
            return q;
        }

        public void SetQueenAsHavingBeenPlaced(HivePlayerArmyType forArmy, Queen queenReference) {
            QueenPieceIfPlaced_ByArmy[forArmy] = queenReference;
        }

        public override void MovePiece(BoardCoord2D spaceBeingMovedFrom, IHiveGamePiece pieceBeingMoved,
                BoardCoord2D destinationToMovePieceTo, PlyFinishedCallback plyFinished) {
            Assert.Fail("Should NOT be calling MovePiece without the parameter to indicate whose turn it is.");
            MovePiece(spaceBeingMovedFrom, pieceBeingMoved, destinationToMovePieceTo, plyFinished, null);
        }
        public void MovePiece(BoardCoord2D coordsBeingMovedFrom, IHiveGamePiece pieceBeingMoved,
                BoardCoord2D destinationToMovePieceTo, PlyFinishedCallback plyFinished, HivePlayerArmyType playerWhoseTurnItIs) {
            LastPieceMovedLocation = destinationToMovePieceTo;
            bool isPillbugPowered = false;
            // A null player skips the pillbug check, so the move counts as unpowered and
            // StunnedPieceLocation is cleared.
            if (playerWhoseTurnItIs != null &&
                Pillbug.IsValidPillbugPoweredMove(pieceBeingMoved,
                    this, pieceBeingMoved.Space, destinationToMovePieceTo, playerWhoseTurnItIs)) {
                isPillbugPowered = true;
            }
            base.MovePiece(coordsBeingMovedFrom, pieceBeingMoved, destinationToMovePieceTo, plyFinished);
            if (isPillbugPowered) {
                StunnedPieceLocation = destinationToMovePieceTo;
            } else {
                StunnedPieceLocation = null;
            }
        }

        public override bool AddPiece(BoardCoord2D Coord, IHiveGamePiece Piece) {
            // Spaces exist only where pieces are placed, so one is created on demand at the target
            // coordinate.
            if (GetSpace(Coord) == null) {
                HiveSpace space = Factory<HiveSpace>.Create(Coord);
                AddSpace(space);
            }

            if (Piece is Queen) {
                SetQueenAsHavingBeenPlaced(Piece.Owner, (Queen)Piece);
            }

            LastPieceMovedLocation = Coord;
            StunnedPieceLocation = null;
            // The flag is only ever set here and cleared by Reset, so removing the pillbug later
            // does not turn it off.
            if (!PillbugInPlay && Piece.PieceType == HiveGamePieceType.Pillbug) {
                PillbugInPlay = true;
            }
            return base.AddPiece(Coord, Piece);
        }

        public override bool RemovePiece(BoardCoord2D Coord, IHiveGamePiece Piece) {
            bool removed = base.RemovePiece(Coord, Piece);
            if (removed) {
                HiveSpace space = this.GetSpace(Coord);
                // Once the last piece leaves a space, the space itself is dropped.
                if (space.NumOccupants == 0) {
                    RemoveSpace(space);
                }
            }
            return removed;
        }

        public override BoardCoord2D DefaultCursorCoords {
            get {
                return BoardCoord2D.Get(0, 0);
            }
        }

        public override BoardCoord2DF ConvertCoordToF(BoardCoord2D Coord) {
            float fx = Coord.X;
            // Odd rows are shifted half a tile to the right. Math.Abs is needed because C# % gives
            // -1 for a negative odd Y. For example, (2, 3) and (2, -3) map to (2.5, 3) and (2.5,
            // -3), while (2, 4) maps to (2, 4).
            if (Math.Abs(Coord.Y) % 2 == 1) {
                fx += 0.5f;
            }
            return new BoardCoord2DF(fx, Coord.Y);
        }

        public override BoardCoord2D ConvertCoordFromF(BoardCoord2DF Coord) {
            BoardCoord2D gridCoords;

            float halfTileWidth = TILE_WIDTH / 2;
            // With TILE_WIDTH 2, halfTileWidth is 1, diagAdj is about 0.667, and mappedDist is X
            // shifted right by about 0.333.
            float diagAdj = halfTileWidth / 1.5f;
            float mappedDist = Coord.X + (diagAdj / 2);
            int gridX = (int)Math.Floor(mappedDist);
            int gridY;
            // The left side is the fractional part of mappedDist for either sign. Above diagAdj,
            // the point falls in an odd row. For example, X = 0.5 and Y = 0.5 give mappedDist
            // 0.833 and gridX 0; 0.833 exceeds 0.667, so the result is (0, 1).
            if (Math.Abs(Math.Abs(mappedDist) - Math.Abs(gridX)) > diagAdj) { // Too far from the LEFT
                gridY = (int)Math.Floor(Coord.Y / TILE_HEIGHT) * 2 + 1;
                gridCoords = BoardCoord2D.Get(gridX, gridY);
            } else { // In-centre. determine closeness.
                // For X = 0.2 and Y = 0.5: offset is 1.5 and gridY is 0, xDecimal is 0.533 × 1.5 ×
                // 100 = 80, and yDecimal is 1.5 / 2 × 100 = 75. These values are then passed to
                // RewriteCoordsIfOutsideOfHexagon.
                float offset = Coord.Y + (TILE_HEIGHT / 2);
                gridY = (int)(Math.Floor(offset / TILE_HEIGHT) * 2);
                float xDecimal = (mappedDist - gridX) * (halfTileWidth / diagAdj);
                xDecimal *= 100;
                float yDecimal = (offset - gridY) / TILE_HEIGHT * 100;
                gridCoords = BoardCoord2D.Get(gridX, gridY);
                gridCoords = RewriteCoordsIfOutsideOfHexagon(gridCoords, xDecimal, yDecimal);
            }
            return gridCoords;
        }

        /// <summary>
        /// x and y are positions on a 0–100 scale within the candidate cell. In each of the four
        /// corner regions a straight-line test decides whether the point lies past the corner edge;
        /// if it does, the coordinates move to the neighbour in that direction. A y from 49 to 50
        /// inclusive, or 100 and above, leaves Coords unchanged.
        /// </summary>
        public static BoardCoord2D RewriteCoordsIfOutsideOfHexagon(BoardCoord2D Coords, float x, float y) {
            if (y < 49) { // Top half
                if (x < 24) { // Left half
                    float distFromEdge_x = 24;
                    float distFromEdge_y = 49;
                    y -= 0;
                    // The point is past the line through (0, 49) and (24, 0) when 49x + 24y <
                    // 1176; for example, x = 5 and y = 10 give 245 + 240 − 1176 < 0, so the cell
                    // becomes SW.
                    if (distFromEdge_y * x + distFromEdge_x * y - distFromEdge_x * distFromEdge_y < 0) {
                        Coords = HexSpace.CoordsInDirection(Coords, HexDirection.SW);
                    }
                } else if (x > 75) { // Right half
                    float distFromEdge_x = 24;
                    float distFromEdge_y = 49;
                    y -= 0;
                    x -= 75;
                    if (distFromEdge_y * x - distFromEdge_x * y > 0) {
                        Coords = HexSpace.CoordsInDirection(Coords, HexDirection.SE);
                    }
                }
            } else if (y > 50 && y < 100) { // Bottom half
                if (x < 24) { // Left half
                    float distFromEdge_x = 24;
                    float distFromEdge_y = 49;
                    y -= 50;
                    if (distFromEdge_y * x - distFromEdge_x * y < 0) {
                        Coords = HexSpace.CoordsInDirection(Coords, HexDirection.NW);
                    }
                } else if (x > 75) { // Right half
                    float distFromEdge_x = 24;
                    float distFromEdge_y = 49;
                    x -= 75;
                    y -= 50;
                    // Continuing the example from ConvertCoordFromF, x = 80 and y = 75 shift to 5
                    // and 25, giving 245 + 600 − 1176 = −331, which is not above 0, so (0, 0) is
                    // kept.
                    if (distFromEdge_y * x + distFromEdge_x * y - distFromEdge_x * distFromEdge_y > 0) {
                        Coords = HexSpace.CoordsInDirection(Coords, HexDirection.NE);
                    }
                }
            }
            return Coords;
        }

        public bool CoordsAreSurrounded(BoardCoord2D coords) {
            // Returns true only if all surrounding directions lead to an existing space that is
            // not empty; the loop stops at the first gap.
            bool surrounded = true;
            var hexDirections = HexSpace.GetAllSurroundingDirections();
            foreach (HexDirection hd in hexDirections) {
                BoardCoord2D coordsInDirection = HexSpace.CoordsInDirection(coords, hd);
                HiveSpace space = GetSpace(coordsInDirection);
                // Space didn't exist.
                if (space == null || space.IsEmpty()) {
                    surrounded = false;
                    break;
                }
            }
            return surrounded;
        }
    }
}
