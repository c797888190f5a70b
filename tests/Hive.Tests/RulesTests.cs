/*
 * Checks the Hive rule code with xUnit facts that each build their own board, then ask about
 * placements, moves, move paths or the game outcome. Pieces go straight onto the board through the
 * Put helper, which calls AddPiece. The fact itself then puts the rule under test to the piece,
 * player data, traverser or controller. The Moves helpers call GetValidMoves from the piece's
 * current space for a given turn's army and return the result as a list. The only state the facts
 * share is the pair of static army fields; boards and player data are made new in each fact.
 */
using System.Collections.Generic;
using System.Linq;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// Hive rules on boards built piece by piece. Cells use the board's doubled rows: the
    /// neighbours of (0,0) are (0,2), (0,1), (0,-1), (0,-2), (-1,-1) and (-1,1).
    /// </summary>
    public class RulesTests
    {
        /// <summary>
        /// Short names for the two armies, used as the owner of placed pieces and as the side whose
        /// turn it is.
        /// </summary>
        static readonly HivePlayerArmyType White = HivePlayerArmyType.White;
        static readonly HivePlayerArmyType Black = HivePlayerArmyType.Black;

        static BoardCoord2D C(int x, int y)
        {
            return BoardCoord2D.Get(x, y);
        }

        /// <summary>
        /// Creates a T for the owner through the factory and adds it at (x, y). The piece is
        /// returned so the fact can ask it for moves, paths or its level.
        /// </summary>
        static T Put<T>(HiveBoard board, int x, int y, HivePlayerArmyType owner) where T : HiveGamePiece<T>, new()
        {
            T piece = Factory<T>.Create(owner);
            board.AddPiece(C(x, y), piece);
            return piece;
        }

        /// <summary>
        /// Moves are taken from piece.Space, the cell the piece sits on now. The restriction tells
        /// why the list came out empty, so facts can assert on the rule that blocked it.
        /// </summary>
        static List<BoardCoord2D> Moves(HiveBoard board, IHiveGamePiece piece, HivePlayerArmyType turn, out MovementRestriction restriction)
        {
            return piece.GetValidMoves(board, piece.Space, turn, out restriction).ToList();
        }

        /// <summary>
        /// For facts that only check which cells are reachable, not why a move was refused.
        /// </summary>
        static List<BoardCoord2D> Moves(HiveBoard board, IHiveGamePiece piece, HivePlayerArmyType turn)
        {
            MovementRestriction restriction;
            return Moves(board, piece, turn, out restriction);
        }

        /// <summary>
        /// ConfigurePieces(null) is what fills TilesForPlacement, which later facts index by piece
        /// type to get a tile to place.
        /// </summary>
        static HivePlayerData PlayerData(HivePlayerArmyType army)
        {
            // A new one, as Player makes it: a pooled one keeps the flags of its last use.
            HivePlayerData data = new HivePlayerData();
            data.PlayerArmyType = army;
            data.ConfigurePieces(null);
            return data;
        }

        /// <summary>
        /// Only TournamentRules is set; the other settings keep their defaults.
        /// </summary>
        static HiveGameSettings Settings(bool tournamentRules)
        {
            HiveGameSettings settings = new HiveGameSettings();
            settings.TournamentRules = tournamentRules;
            return settings;
        }

        [Fact]
        public void PlacementMustTouchOwnColourOnly()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, 2, Black);
            Ant ant = Factory<Ant>.Create(White);
            // White queen at (0,0) and black queen at (0,2): (0,-1) touches only white; (0,1) is a
            // neighbour of both queens; (0,-4) touches nothing.
            Assert.True(ant.IsValidPlacement(board, null, C(0, -1)));
            Assert.False(ant.IsValidPlacement(board, null, C(0, 1)));
            Assert.False(ant.IsValidPlacement(board, null, C(0, -4)));
        }

        [Fact]
        public void FirstPiecesAndTournamentRule()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            BList<BoardCoord2D> placements = Factory<BList<BoardCoord2D>>.Create();
            Factory<Ant>.Create(White).GetValidPlacements(board, null, placements);
            // On an empty board the only legal cell for the first piece is the controller's
            // default starting coordinate.
            Assert.Equal(new[] { HiveController.DEFAULT_STARTING_COORDS }, placements);

            Put<Ant>(board, 0, 0, White);
            // The second piece of the game may touch the opponent's first one.
            Assert.True(Factory<Ant>.Create(Black).IsValidPlacement(board, null, C(0, 1)));
            Queen blackQueen = Factory<Queen>.Create(Black);
            // With tournament rules the queen may not be an opening piece. The same cell is legal
            // when the rule is off.
            Assert.False(blackQueen.IsValidPlacement(board, Settings(true), C(0, 1)));
            Assert.True(blackQueen.IsValidPlacement(board, Settings(false), C(0, 1)));
        }

        [Fact]
        public void QueenMustBePlacedByFourthPlacement()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            HivePlayerData white = PlayerData(White);
            // Three non-queen stacks, indexed by casting the piece type to int; each loop pass
            // places the first tile of one stack.
            int[] stacks = { (int)HiveGamePieceType.Ant, (int)HiveGamePieceType.Spider, (int)HiveGamePieceType.Beetle };
            for (int i = 0; i < stacks.Length; i++)
            {
                Assert.False(white.NextPlacementMustBeQueen());
                // The pieces go in a straight line at (0,0), (0,2) and (0,4), so each new one
                // touches the last.
                HiveController.PlacePieceForData(C(0, 2 * i), white.TilesForPlacement[stacks[i]][0], board, white);
            }
            Assert.True(white.NextPlacementMustBeQueen());
        }

        [Fact]
        public void MoveThatSplitsTheHiveIsRefused()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Ant ant = Put<Ant>(board, 0, 2, White);
            Put<Queen>(board, 0, 4, Black);
            MovementRestriction restriction;
            // The ant at (0,2) is the only link between the two queens. Lifting it would split the
            // hive, so no move is offered and the one-hive rule is named.
            Assert.Empty(Moves(board, ant, White, out restriction));
            Assert.Same(HiveMovementRestriction.OneHiveRule, restriction);
        }

        [Fact]
        public void SlideThroughClosedGateIsRefused()
        {
            // (0,0) is empty with five occupied neighbours; its open side (-1,1) is a closed gate.
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 2, White);
            Put<Beetle>(board, 0, 1, White);
            Put<Beetle>(board, 0, -1, White);
            Put<Grasshopper>(board, 0, -2, White);
            Put<Grasshopper>(board, -1, -1, White);
            // Placed at (0,4) it touches only the queen at (0,2), so it can leave without
            // splitting the hive and can walk round to the gate.
            Ant ant = Put<Ant>(board, 0, 4, White);
            List<BoardCoord2D> moves = Moves(board, ant, White);
            Assert.Contains(C(-1, 1), moves);
            Assert.DoesNotContain(C(0, 0), moves);
        }

        [Fact]
        public void NoMovementBeforeOwnQueenIsPlaced()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Ant ant = Put<Ant>(board, 0, 0, White);
            Put<Queen>(board, 0, 2, Black);
            // The black queen on the board does not count; White's own queen is still in hand, so
            // the ant has no moves.
            Assert.Empty(Moves(board, ant, White));
        }

        [Fact]
        public void QueenStepsOneCellAlongTheHive()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Queen queen = Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, 2, Black);
            // Both results are cells beside the black queen at (0,2) as well as beside (0,0), so
            // the queen slides round it without losing contact.
            Assert.Equal(new[] { C(-1, 1), C(0, 1) }, Moves(board, queen, White).OrderBy(c => c));
            // Listing the moves first (as the move list does) leaves the Queen a move.
            Assert.True(queen.HasAtLeastOneMove(board, queen.Space, White));
        }

        [Fact]
        public void BeetleClimbsAndPinsThePieceBelow()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Queen queen = Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, -2, Black);
            Beetle beetle = Put<Beetle>(board, 0, 2, White);
            // The two slides, plus (0,0) itself, where the beetle climbs on top of the white
            // queen.
            Assert.Equal(new[] { C(-1, 1), C(0, 0), C(0, 1) }, Moves(board, beetle, White).OrderBy(c => c));

            board.MovePiece(C(0, 2), beetle, C(0, 0), null, White);
            // Level 1 means one piece lies under the beetle.
            Assert.Equal(1, beetle.Level);
            Assert.Same(beetle, board.GetSpace(C(0, 0)).GetTopOccupant());
            // With the beetle on top, the queen underneath cannot move.
            Assert.Empty(Moves(board, queen, White));
        }

        [Fact]
        public void GrasshopperJumpsToFirstEmptyCellInLine()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, -2, Black);
            Grasshopper grasshopper = Put<Grasshopper>(board, 0, 2, White);
            // The grasshopper jumps over (0,0) and (0,-2) in the y-step -2 direction and lands on
            // the first empty cell. No other direction has a piece next to it to jump over.
            Assert.Equal(new[] { C(0, -4) }, Moves(board, grasshopper, White));
        }

        [Fact]
        public void SpiderMovesExactlyThreeSteps()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, -2, Black);
            Spider spider = Put<Spider>(board, 0, 2, White);
            // Two end cells, one down each side of the line, each exactly three steps from (0,2).
            Assert.Equal(new[] { C(-1, -3), C(0, -3) }, Moves(board, spider, White).OrderBy(c => c));
        }

        [Fact]
        public void AntReachesEveryCellAroundTheHiveStepByStep()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, -2, Black);
            Ant ant = Put<Ant>(board, 0, 2, White);
            List<BoardCoord2D> moves = Moves(board, ant, White);
            // Without the ant the hive is two adjacent cells. Each has 6 neighbours, but each
            // counts the other and they share 2, so 12 - 2 - 2 = 8 border cells; the ant's own
            // start (0,2) leaves 7.
            Assert.Equal(7, moves.Count);

            BList<BoardCoord2D> path = Factory<BList<BoardCoord2D>>.Create();
            // The path excludes the start cell and ends at the target. The loop therefore starts
            // comparing from (0,2) and checks that every step is adjacent to the one before.
            ant.GetPathForMove(board, C(0, 2), C(0, -4), path, White);
            Assert.Equal(C(0, -4), path.Last());
            BoardCoord2D previous = C(0, 2);
            foreach (BoardCoord2D step in path)
            {
                Assert.True(HexSpace.AreAdjacent(previous, step));
                previous = step;
            }
        }

        [Fact]
        public void PillbugStepsLikeTheQueen()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Pillbug pillbug = Put<Pillbug>(board, 0, 2, White);
            // With no black piece on the board the pillbug still moves one cell, like the queen:
            // the two cells it shares with (0,0).
            Assert.Equal(new[] { C(-1, 1), C(0, 1) }, Moves(board, pillbug, White).OrderBy(c => c));
        }

        [Fact]
        public void PillbugLiftsAdjacentPieceOverItselfAndStunsIt()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Pillbug>(board, 0, 2, White);
            Queen blackQueen = Put<Queen>(board, 0, 3, Black);
            // The adds leave (0,3) recorded as the last piece moved, which would block the pillbug
            // (see the next fact). Clearing it isolates the lift.
            board.LastPieceMovedLocation = null;

            // On White's turn the black queen's targets are the pillbug's empty neighbours. (0,2)
            // borders (0,4), (0,3), (0,1), (0,0), (-1,1) and (-1,3); with (0,3) and (0,0) taken,
            // the four listed remain.
            Assert.Equal(new[] { C(-1, 1), C(-1, 3), C(0, 1), C(0, 4) }, Moves(board, blackQueen, White).OrderBy(c => c));
            BList<BoardCoord2D> path = Factory<BList<BoardCoord2D>>.Create();
            blackQueen.GetPathForMove(board, C(0, 3), C(0, 4), path, White);
            // The lift passes over the pillbug's cell (0,2) before landing.
            Assert.Equal(new[] { C(0, 2), C(0, 4) }, path);

            board.MovePiece(C(0, 3), blackQueen, C(0, 4), null, White);
            MovementRestriction restriction;
            // On Black's next turn the lifted queen is stunned and cannot move.
            Assert.Empty(Moves(board, blackQueen, Black, out restriction));
            Assert.Same(HiveMovementRestriction.Pillbug_Stunned, restriction);
        }

        [Fact]
        public void PillbugCannotMoveThePieceMovedLast()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Pillbug>(board, 0, 2, White);
            Queen blackQueen = Put<Queen>(board, 0, 3, Black);
            MovementRestriction restriction;
            // Same layout as the fact above, but LastPieceMovedLocation is left as the adds set
            // it. The pillbug may not lift the queen just added at (0,3).
            Assert.Empty(Moves(board, blackQueen, White, out restriction));
            Assert.Same(HiveMovementRestriction.Pillbug_CantMoveLastPieceMoved, restriction);
        }

        [Fact]
        public void PlayerWithoutPlacementOrMoveMustPass()
        {
            HiveBoard board = Factory<HiveBoard>.Create();
            HivePlayerData white = PlayerData(White);
            HiveController.PlacePieceForData(C(0, 0), white.TilesForPlacement[(int)HiveGamePieceType.Queen][0], board, white);
            // A lone queen still leaves White a legal placement or move.
            Assert.True(HivePlayerController.HasAtLeastOneMove(board, null, white));
            // Black ants on five of the queen's six neighbours leave only (-1,1) open. That cell
            // also borders the black ant at (0,2), so White cannot place there, and the queen
            // cannot move there.
            foreach (BoardCoord2D coord in new[] { C(0, 2), C(0, 1), C(0, -1), C(0, -2), C(-1, -1) })
            {
                board.AddPiece(coord, Factory<Ant>.Create(Black));
            }
            Assert.False(HivePlayerController.HasAtLeastOneMove(board, null, white));
        }

        /// <summary>
        /// Fills only the empty neighbours of the centre with black spiders. Cells that already
        /// hold a piece are skipped and keep it.
        /// </summary>
        static void Surround(HiveBoard board, BoardCoord2D center)
        {
            foreach (BoardCoord2D coord in HexSpace.GetAllSurroundingCoordinates(center))
            {
                if (!board.SpaceExists(coord))
                {
                    board.AddPiece(coord, Factory<Spider>.Create(Black));
                }
            }
        }

        /// <summary>
        /// Assumes a non-null ZeroSumGameOutcome; the cast throws for any other outcome type.
        /// </summary>
        static ZeroSumGameOutcome.Result ResultOf(GameOutcome outcome, HivePlayerArmyType army)
        {
            return ((ZeroSumGameOutcome)outcome).ResultsByArmy[army];
        }

        [Fact]
        public void HiveTraversalListsEachSpaceOnce()
        {
            // Two of (0,0)'s neighbours are also joined round the empty (0,1), so the traversal
            // from the first reaches the second before (0,0) turns to it.
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Surround(board, C(0, 1));
            BList<BoardCoord2D> connected = Factory<BList<BoardCoord2D>>.Create();
            HiveBoardTraverser.GetAllCoordsConnected(board, C(0, 0), null, connected);
            // Equal counts and equal distinct counts together show that every space is reached and
            // none is listed twice.
            Assert.Equal(board.SpacesCount, connected.Count);
            Assert.Equal(board.SpacesCount, connected.Distinct().Count());
        }

        [Fact]
        public void SurroundedQueenLosesAndTwoSurroundedQueensDraw()
        {
            HivePlayerData[] players = { PlayerData(White), PlayerData(Black) };
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, 4, Black);
            Surround(board, C(0, 0));
            // The last argument is the count of repeated positions; 0 keeps repetition out of
            // these checks.
            GameOutcome outcome = HiveController.CheckIsGameOver(board, players, 0);
            Assert.Equal(ZeroSumGameOutcome.Result.Loss, ResultOf(outcome, White));
            Assert.Equal(ZeroSumGameOutcome.Result.Win, ResultOf(outcome, Black));

            // (0,2) already holds a spider from the first surround, so it is skipped here and
            // serves both queens.
            Surround(board, C(0, 4));
            outcome = HiveController.CheckIsGameOver(board, players, 0);
            Assert.Equal(ZeroSumGameOutcome.Result.Tie, ResultOf(outcome, White));
            Assert.Equal(ZeroSumGameOutcome.Result.Tie, ResultOf(outcome, Black));
        }

        [Fact]
        public void AllPlayersPassingIsADraw()
        {
            HivePlayerData[] players = { PlayerData(White), PlayerData(Black) };
            HiveBoard board = Factory<HiveBoard>.Create();
            Put<Queen>(board, 0, 0, White);
            Put<Queen>(board, 0, 2, Black);
            players[0].LastMoveWasAutomaticallyPassed = true;
            // One automatic pass alone leaves the game going, shown by a null outcome.
            Assert.Null(HiveController.CheckIsGameOver(board, players, 0));
            players[1].LastMoveWasAutomaticallyPassed = true;
            Assert.Equal(ZeroSumGameOutcome.Result.Tie, ResultOf(HiveController.CheckIsGameOver(board, players, 0), White));
        }

        [Fact]
        public void PositionRepeatedThreeTimesIsADraw()
        {
            HivePlayerData[] players = { PlayerData(White), PlayerData(Black) };
            HiveGameData gameData = new HiveGameData();
            Put<Queen>(gameData.Board, 0, 0, White);
            Put<Queen>(gameData.Board, 0, 2, Black);
            for (int i = 0; i < 3; i++)
            {
                gameData.StoreCurrentPositionInHistory();
            }
            // The first store records the position; the next two count as repeats, giving 2.
            Assert.Equal(2, gameData.NumRepeatedPositions);
            // Two repeats do not end the game; the fourth store raises the count to 3, which gives
            // a tie.
            Assert.Null(HiveController.CheckIsGameOver(gameData.Board, players, gameData.NumRepeatedPositions));
            gameData.StoreCurrentPositionInHistory();
            Assert.Equal(ZeroSumGameOutcome.Result.Tie, ResultOf(HiveController.CheckIsGameOver(gameData.Board, players, gameData.NumRepeatedPositions), Black));
        }
    }
}
