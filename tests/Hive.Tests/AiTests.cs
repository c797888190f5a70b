/*
 * Tests the Hive minimax agents and their board evaluator on small hand-built positions, then has
 * two computer players play a whole game in the running program. Each AiTests test gets a fresh
 * controller with White to move. Pieces go straight onto its board through Put and Go, and an
 * agent's chosen ply is checked against the plies that controller generates itself. LetsBlackWin
 * looks one Black reply deep for an immediate loss. AiGameTests steps the shared game fixture
 * through its screens and, after each ply, compares the ply read from board events with the legal
 * list taken just before it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.BoardGameCommon.AI;
using AlreVan.BoardGames.Hive.AI;
using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.GameCommon;
using Xunit;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// The minimax agents on positions set up on a HiveController's own board, White to move.
    /// </summary>
    public class AiTests
    {
        /// <summary>
        /// Origin cell from which every set-up position in these tests is laid out.
        /// </summary>
        internal static readonly BoardCoord2D O = BoardCoord2D.Get(0, 0);

        /// <summary>
        /// Takes one step per direction, in order: Go(O, North, NE) is the cell north-east of the
        /// cell north of O. With no directions it returns from unchanged.
        /// </summary>
        internal static BoardCoord2D Go(BoardCoord2D from, params HexDirection[] directions)
        {
            foreach (HexDirection direction in directions)
                from = HexSpace.CoordsInDirection(from, direction);
            return from;
        }

        HiveController controller;
        IPlayer<HivePlayerData> white, black;
        HiveComputerPlayerController whiteController;

        public AiTests()
        {
            // The data object is put on the controller before NewGame, and players are added to it
            // after NewGame, so each test starts with its own controller and game data.
            controller = new HiveController();
            // Game sets this in the program (GameData has an internal setter).
            typeof(GameController<HiveGameData, HiveGameSettings, HivePlayerData>).GetProperty("GameData")
                .SetValue(controller, new HiveGameData());
            controller.NewGame();
            // Both sides get computer controllers, but only White's is used below to build nodes,
            // generate plies and check for game over.
            white = AddPlayer(HivePlayerArmyType.White);
            black = AddPlayer(HivePlayerArmyType.Black);
            whiteController = (HiveComputerPlayerController)white.Controller;
            // White Active and Black Inactive make White the side to move in every root node these
            // tests build.
            white.Data.TurnMode = TurnMode.Active;
            black.Data.TurnMode = TurnMode.Inactive;
        }

        IPlayer<HivePlayerData> AddPlayer(HivePlayerArmyType army)
        {
            var player = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(army);
            player.Controller = new HiveComputerPlayerController(player, controller);
            // ConfigurePieces fills the player's placement supply from the settings before the
            // player is registered; Put later takes its tiles from that supply.
            player.Data.ConfigurePieces(controller.GameData.GameSettings);
            controller.GameData.AddPlayer(player);
            return player;
        }

        HiveBoard Board { get { return controller.GameData.Board; } }

        internal static void Put(HiveBoard board, IPlayer<HivePlayerData> player, HiveGamePieceType type, BoardCoord2D at)
        {
            // Takes the first tile of that type from the player's supply, indexed by the type's
            // numeric value, so each call needs at least one such tile left.
            HiveController.PlacePieceForData(at, player.Data.TilesForPlacement[(int)type][0], board, player.Data);
        }

        /// <summary>
        /// The loser's Queen at O with five neighbours taken; the winner's Grasshopper at O+N+NE
        /// can jump over the winner's Queen into the sixth, O+NW.
        /// </summary>
        internal static void SetUpWinInOne(HiveBoard board, IPlayer<HivePlayerData> winner, IPlayer<HivePlayerData> loser)
        {
            // O's neighbours end up as N (winner's Queen), NE, SE (loser), S, SW (winner), with
            // only NW free. The Grasshopper at N+NE jumps south-west over the Queen at O+N and
            // lands on O+N+SW, which is the same cell as O+NW.
            Put(board, loser, HiveGamePieceType.Queen, O);
            Put(board, winner, HiveGamePieceType.Queen, Go(O, HexDirection.North));
            Put(board, loser, HiveGamePieceType.Ant, Go(O, HexDirection.NE));
            Put(board, loser, HiveGamePieceType.Spider, Go(O, HexDirection.SE));
            Put(board, winner, HiveGamePieceType.Ant, Go(O, HexDirection.South));
            Put(board, winner, HiveGamePieceType.Spider, Go(O, HexDirection.SW));
            Put(board, winner, HiveGamePieceType.Grasshopper, Go(O, HexDirection.North, HexDirection.NE));
        }

        /// <summary>
        /// White's Queen at O with all neighbours but O+N taken. Black's Grasshopper sits two cells
        /// NE of O+N: a White piece moved into the cell between lets it jump into O+N and win.
        /// </summary>
        void SetUpBlackThreat()
        {
            // O's neighbours: NE holds Black's Queen, SE, S and SW hold White Grasshoppers, and NW
            // holds a White Ant. The jump runs south-west from N+NE+NE over N+NE into O+N, so only
            // a piece on N+NE opens it.
            Put(Board, white, HiveGamePieceType.Queen, O);
            Put(Board, black, HiveGamePieceType.Queen, Go(O, HexDirection.NE));
            Put(Board, white, HiveGamePieceType.Grasshopper, Go(O, HexDirection.SE));
            Put(Board, white, HiveGamePieceType.Grasshopper, Go(O, HexDirection.South));
            Put(Board, white, HiveGamePieceType.Grasshopper, Go(O, HexDirection.SW));
            Put(Board, white, HiveGamePieceType.Ant, Go(O, HexDirection.NW));
            Put(Board, white, HiveGamePieceType.Ant, Go(O, HexDirection.NE, HexDirection.NE));
            Put(Board, white, HiveGamePieceType.Ant, Go(O, HexDirection.NE, HexDirection.SE));
            Put(Board, black, HiveGamePieceType.Grasshopper, Go(O, HexDirection.North, HexDirection.NE, HexDirection.NE));
        }

        bool IsLegal(IPly ply)
        {
            // Builds a fresh root of the current position, generates every ply for White and tests
            // membership with the list's Contains, so the result rests on the plies' own equality.
            var root = whiteController.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            whiteController.GetAllPossiblePlies(root, plies);
            bool legal = plies.Contains(ply);
            root.Dispose();
            return legal;
        }

        /// <summary>
        /// Whether, after White's ply, Black has a ply that wins at once.
        /// </summary>
        bool LetsBlackWin(GameTreeNode<HiveGameTreeNode, HivePlayerArmyType, HiveBoard, HivePlayerData> root, IPly whitePly)
        {
            // Each child node comes from ModifyNode on its parent and is disposed after its
            // game-over check. Every Black reply is tried even after a win is found.
            var afterWhite = whiteController.ModifyNode(root, whitePly);
            BList<IPly> replies = Factory<BList<IPly>>.Create();
            whiteController.GetAllPossiblePlies(afterWhite, replies);
            bool blackWins = false;
            foreach (IPly reply in replies)
            {
                var afterBlack = whiteController.ModifyNode(afterWhite, reply);
                var outcome = (ZeroSumGameOutcome)whiteController.CheckIsGameOver(afterBlack);
                // A null outcome means the game goes on. Only a Win for Black counts; a draw after
                // the reply does not.
                blackWins |= outcome != null && outcome.ResultsByArmy[HivePlayerArmyType.Black] == ZeroSumGameOutcome.Result.Win;
                afterBlack.Dispose();
            }
            afterWhite.Dispose();
            return blackWins;
        }

        [Fact]
        public void AgentReturnsALegalPly()
        {
            // The threat position gives White many choices, and the Easy agent's pick must be one
            // the same controller generates.
            SetUpBlackThreat();
            IHivePly ply = new HiveAiAgent_Easy(whiteController).CalculateNextPly();
            Assert.True(IsLegal(ply), "not a legal ply: " + ply);
        }

        [Fact]
        public void AgentTakesAnImmediateWin()
        {
            // Only the Grasshopper jump traced in SetUpWinInOne wins at once, so the agent must
            // return exactly that movement.
            SetUpWinInOne(Board, white, black);
            var ply = Assert.IsType<HivePly_Movement>(new HiveAiAgent_Easy(whiteController).CalculateNextPly());
            Assert.Equal(Go(O, HexDirection.North, HexDirection.NE), ply.SourceLocation);
            Assert.Equal(Go(O, HexDirection.NW), ply.DestinationLocation);
        }

        [Fact]
        public void AgentAvoidsAPlyThatLetsTheOpponentWin()
        {
            // First proves that the position can trap the agent: at least one White ply gives
            // Black an immediate win.
            SetUpBlackThreat();
            var root = whiteController.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            whiteController.GetAllPossiblePlies(root, plies);
            Assert.Contains(plies, p => LetsBlackWin(root, p));

            // The Medium agent then has to pick a ply that is legal and that is not one of those
            // losing plies. The agent builds its own nodes, while root still holds the unchanged
            // position used for the check.
            IHivePly chosen = new HiveAiAgent_Medium(whiteController).CalculateNextPly();
            Assert.True(IsLegal(chosen));
            Assert.False(LetsBlackWin(root, chosen), "lets Black win: " + chosen);
            root.Dispose();
        }

        [Fact]
        public void TimeLimitStopsADeepSearchWithAPly()
        {
            SetUpBlackThreat();
            // A look-ahead of 12 is far deeper than the limit allows, so the search has to stop on
            // time and still hand back a legal ply. The 3000 ms bound is ten times the 300 ms
            // limit.
            HiveAiAgent agent = new HiveAiAgent_Hard(whiteController);
            agent.LookAhead = 12;
            agent.AiTimeLimitMillis = 300;
            Stopwatch watch = Stopwatch.StartNew();
            IHivePly ply = agent.CalculateNextPly();
            Assert.InRange(watch.ElapsedMilliseconds, 0, 3000);
            Assert.True(IsLegal(ply), "not a legal ply: " + ply);
        }

        [Fact]
        public void EvaluatorCountsTheQueenSurroundOnceUnderABeetle()
        {
            // White's Queen at O under White's Beetle, with four Black pieces round it.
            Put(Board, white, HiveGamePieceType.Queen, O);
            // The Beetle is put on O as well, on top of White's Queen.
            Put(Board, white, HiveGamePieceType.Beetle, O);
            Put(Board, black, HiveGamePieceType.Ant, Go(O, HexDirection.North));
            Put(Board, black, HiveGamePieceType.Ant, Go(O, HexDirection.NE));
            Put(Board, black, HiveGamePieceType.Ant, Go(O, HexDirection.SE));
            Put(Board, black, HiveGamePieceType.Spider, Go(O, HexDirection.South));
            var root = (HiveGameTreeNode)whiteController.GetRootNode();
            // The evaluator scores the position from White's side, with the same settings the game
            // uses.
            double score = new HiveBoardEvaluator(white).Heuristic_Dumbot(root, controller.GameData.GameSettings);
            root.Dispose();

            // Only the Beetle moves (0.3 a move); four occupied neighbours cost the Queen -30.
            IHiveGamePiece beetle = (IHiveGamePiece)Board.GetSpace(O).GetTopOccupant();
            MovementRestriction restriction;
            // The Beetle's move count comes from its own GetValidMoves on the live board, so the
            // expected score follows whatever the movement rules allow. Example: 5 moves would
            // give 5 × 0.3 − 30 = −28.5, compared to six decimal places.
            int beetleMoves = beetle.GetValidMoves(Board, beetle.Space, HivePlayerArmyType.White, out restriction).Count;
            Assert.Equal(beetleMoves * 0.3 - 30, score, 6);
        }

        [Fact]
        public void SiblingNodesKeepTheirOwnPositionHistory()
        {
            // Each pass builds a child of the same root with the same first ply and disposes it
            // before the next. NUM_REPEATED_POSITIONS_TO_FORCE_DRAW + 1 passes would reach a
            // forced draw if siblings shared one history.
            SetUpBlackThreat();
            var root = whiteController.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            whiteController.GetAllPossiblePlies(root, plies);
            // The same ply tried in one sibling branch after another is never a repeat.
            for (int i = 0; i < HiveController.NUM_REPEATED_POSITIONS_TO_FORCE_DRAW + 1; i++)
            {
                var child = (HiveGameTreeNode)whiteController.ModifyNode(root, plies[0]);
                Assert.Equal(0, child.NumRepeatedPositions);
                Assert.Null(whiteController.CheckIsGameOver(child));
                child.Dispose();
            }
            root.Dispose();
        }

        internal static List<string> LegalPlies(HivePlayerController mover)
        {
            // Turns the mover's legal plies into the string keys AiGameTests builds from board
            // events: piece type and cell for a placement, source and destination for a movement,
            // and "pass" for any other ply.
            var root = mover.GetRootNode();
            BList<IPly> plies = Factory<BList<IPly>>.Create();
            mover.GetAllPossiblePlies(root, plies);
            List<string> keys = new List<string>();
            foreach (IPly ply in plies)
            {
                if (ply is HivePly_Placement placement)
                    keys.Add(Key(placement.PieceTypeToPlace, placement.LocationToPlacePiece));
                else if (ply is HivePly_Movement movement)
                    keys.Add(Key(movement.SourceLocation, movement.DestinationLocation));
                else
                    keys.Add("pass");
                // Each ply, the list and the root are disposed here, so only the strings outlive
                // the call.
                ply.Dispose();
            }
            plies.Dispose();
            root.Dispose();
            return keys;
        }

        internal static string Key(object a, object b)
        {
            // Joins the two values' string forms with a space. Both sides of the comparison must
            // therefore format piece types and coordinates the same way.
            return a + " " + b;
        }
    }

    [Collection("Game")]
    public class AiGameTests
    {
        readonly GameFixture game;

        public AiGameTests(GameFixture fixture)
        {
            game = fixture;
        }

        /// <summary>
        /// Two Easy agents play a whole game in the running program, set up as the single-player
        /// lobby and the settings screen do.
        /// </summary>
        [Fact]
        public void TwoEasyAgentsPlayAGameToItsEnd()
        {
            game.Run(TwoEasyAgentsPlay(), 240);
        }

        IEnumerable TwoEasyAgentsPlay()
        {
            // Each yielded value goes to GameFixture.Run: a screen wait from game.On, or a
            // Func<bool> to wait on.
            HiveController hive = game.Controller;
            yield return game.On(ScreenIdentifier.MainMenu);
            // Setting NextScreenIdentifier asks for the lobby, and the following yield waits until
            // that screen is showing.
            game.Game.Data.NextScreenIdentifier = HiveScreenIdentifier.SinglePlayerLobby;
            yield return game.On(HiveScreenIdentifier.SinglePlayerLobby);
            // What HiveSinglePlayerLobbyScreen.OnFinished does, with a computer on both sides.
            hive.NewGame();
            // Both armies get a local player with a computer controller and an Easy agent, so the
            // game runs on with no input.
            foreach (HivePlayerArmyType army in new[] { HivePlayerArmyType.White, HivePlayerArmyType.Black })
            {
                var player = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(army);
                var computer = new HiveComputerPlayerController(player, hive);
                computer.SetAgent(new HiveAiAgent_Easy(computer));
                player.Controller = computer;
                game.Game.Data.AddPlayer(player);
            }
            // What the settings screen does when confirmed with Easy chosen.
            game.Game.Data.GameSettings.AiDifficulty = HiveSetting_AiDifficulty.Easy;
            // The difficulty is set first, so ConfigureByGameSettings applies it.
            hive.ConfigureByGameSettings(game.Game.Data.GameSettings);
            game.Game.Data.NextScreenIdentifier = ScreenIdentifier.PlayingMainGame;
            yield return game.On(ScreenIdentifier.PlayingMainGame);

            // Plies go back to their pool once enacted, so each is read off the board's events.
            string enacted = null;
            // Each handler overwrites enacted with the last piece placed or moved, in the same
            // format LegalPlies uses.
            game.Game.Data.Board.PieceAdded += (sender, e) => enacted = AiTests.Key(e.PieceAdded.PieceType, e.PieceAdded.Space.Coord);
            game.Game.Data.Board.PieceMoved += (sender, e) => enacted = AiTests.Key(e.OldCoords, e.NewCoords);
            // plies is the number of plies recorded so far; each round waits for the history to
            // grow past it.
            int plies = game.Game.Data.PlyHistory.Count;
            while (!game.Game.Data.IsGameOver)
            {
                // The legal list is taken from the active player's controller before that player's
                // ply is enacted.
                List<string> legal = AiTests.LegalPlies((HivePlayerController)hive.GetActivePlayer().Controller);
                enacted = null;
                yield return (Func<bool>)(() => game.Game.Data.PlyHistory.Count > plies);
                // A ply that touched no piece is a pass; a further ply is the next player's
                // automatic pass.
                Assert.Contains(enacted ?? "pass", legal);
                // plies takes the new count rather than going up by one, so an automatic pass
                // recorded in the same step is not waited on again.
                plies = game.Game.Data.PlyHistory.Count;
            }
            // Back to the main menu, so the shared fixture ends where this script started.
            game.Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
            yield return game.On(ScreenIdentifier.MainMenu);
        }
    }
}
