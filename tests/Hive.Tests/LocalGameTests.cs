using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Screens;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using Xunit;
using static AlreVan.BoardGames.Hive.Tests.AiTests;

namespace AlreVan.BoardGames.Hive.Tests
{
    /// <summary>
    /// Local games from the main menu to game over, played with the virtual pads. The main menu
    /// keeps its selection, so each test leaves it back at the top.
    /// </summary>
    [Collection("Game")]
    public class LocalGameTests : IDisposable
    {
        // Main menu items, from the top.
        const int PlayVsComputer = 0, TwoPlayerNormal = 1, PassNPlay = 2;

        readonly GameFixture game;

        public LocalGameTests(GameFixture fixture)
        {
            game = fixture;
            Guide.TestAnswersDialogs = true;
        }

        public void Dispose()
        {
            Guide.TestAnswersDialogs = false;
        }

        HiveGameData Data { get { return game.Game.Data; } }

        IPlayer<HivePlayerData> Active { get { return game.Controller.GetActivePlayer(); } }

        IPlayer<HivePlayerData> Other(IPlayer<HivePlayerData> player)
        {
            return Data.Players.First(p => p != player);
        }

        static PlayerIndex PadOf(IPlayer<HivePlayerData> player)
        {
            return LogicalGamer.GetPlayerIndex(player.Data.LogicalGamerIndex.Value);
        }

        IEnumerable ChooseFromMainMenu(int item)
        {
            yield return game.On(ScreenIdentifier.MainMenu);
            for (int i = 0; i < item; i++)
                yield return game.Press(Buttons.DPadDown);
            yield return game.Press(Buttons.A);
        }

        IEnumerable BackAtTheMainMenu(int item)
        {
            yield return game.On(ScreenIdentifier.MainMenu);
            for (int i = 0; i < item; i++)
                yield return game.Press(Buttons.DPadUp);
        }

        /// <summary>
        /// Lobby (A ready), then the settings (cursor on Color): First Move as given, Difficulty
        /// Easy, A.
        /// </summary>
        IEnumerable StartVsComputer(HiveSetting_WhoGoesFirst firstMove)
        {
            yield return ChooseFromMainMenu(PlayVsComputer);
            yield return game.On(HiveScreenIdentifier.SinglePlayerLobby);
            yield return game.Press(Buttons.A);
            yield return game.On(HiveScreenIdentifier.GameSettingsScreen_WithAi);
            yield return game.Press(Buttons.DPadDown);
            while (Data.GameSettings.WhoGoesFirst != firstMove)
                yield return game.Press(Buttons.DPadRight);
            yield return game.Press(Buttons.DPadDown);
            while (Data.GameSettings.AiDifficulty != HiveSetting_AiDifficulty.Easy)
                yield return game.Press(Buttons.DPadRight);
            // Back to the top: when shown again the screen moves its cursor up only one option.
            yield return game.Press(Buttons.DPadUp);
            yield return game.Press(Buttons.DPadUp);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.PlayingMainGame);
        }

        /// <summary>
        /// The second pad joins with Start, both get ready with A, settings A.
        /// </summary>
        IEnumerable StartOnTwoPads()
        {
            yield return ChooseFromMainMenu(TwoPlayerNormal);
            yield return game.On(HiveScreenIdentifier.LocalMultiplayerLobby);
            yield return game.Press(Buttons.Start, PlayerIndex.Two);
            yield return game.Press(Buttons.A, PlayerIndex.Two);
            yield return game.Press(Buttons.A);
            yield return game.On(HiveScreenIdentifier.GameSettingsScreen);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.PlayingMainGame);
        }

        IEnumerable StartPassNPlay()
        {
            yield return ChooseFromMainMenu(PassNPlay);
            yield return game.On(HiveScreenIdentifier.GameSettingsScreen);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.PlayingMainGame);
        }

        /// <summary>
        /// Back while paused, answered with the given button of the quit prompt. The open prompt
        /// hides the pads from the game, so Back is let go once it is open.
        /// </summary>
        IEnumerable AnswerQuitPrompt(int button)
        {
            game.Pad.Set(Buttons.Back, true);
            yield return (Func<bool>)(() => GuideUtil.IsVisible);
            game.Pad.Set(Buttons.Back, false);
            Guide.TestAnswer(button);
            // A frame for the answer to be acted on, then until Back is seen let go.
            yield return null;
            yield return (Func<bool>)(() => !InputHelper.GamePads[PlayerIndex.One].IsDown(Buttons.Back));
        }

        IEnumerable QuitToTheMainMenu(int item)
        {
            yield return game.Press(Buttons.Start);
            yield return AnswerQuitPrompt(1);
            yield return BackAtTheMainMenu(item);
        }

        /// <summary>
        /// The winner's move set up by SetUpWinInOne: B to move, the wand onto the Grasshopper, A,
        /// the wand onto the last free space round the Queen, A. Ends when the game-over overlay shows.
        /// </summary>
        IEnumerable PlayTheWinningMove(IPlayer<HivePlayerData> winner)
        {
            PlayerIndex pad = PadOf(winner);
            Func<bool> overlayShows = GameOverOverlayShows();
            yield return game.Press(Buttons.B, pad);
            yield return MoveWandTo(Go(O, HexDirection.North, HexDirection.NE), pad);
            yield return game.Press(Buttons.A, pad);
            Assert.Equal(HiveTurnMode.MovingPiece, winner.Data.TurnMode);
            yield return MoveWandTo(Go(O, HexDirection.NW), pad);
            yield return game.Press(Buttons.A, pad);
            yield return overlayShows;
        }

        /// <summary>
        /// Steers the wand with the player's left stick until it is over the space.
        /// </summary>
        IEnumerable MoveWandTo(BoardCoord2D space, PlayerIndex player)
        {
            VirtualPad pad = player == PlayerIndex.One ? game.Pad : game.Pad2;
            BoardCoord2DF to = Data.Board.ConvertCoordToF(space);
            // A slow machine may run a few updates on the pushed stick after it is let go, so
            // the wand is steered back until it rests on the space.
            do
            {
                while (!space.Equals(Data.Board.CursorCoords))
                {
                    // Each axis pushed well past the pad's dead zone while far from the centre.
                    BoardCoord2DF at = Data.Board.CursorCoordsF;
                    Vector2 stick = new Vector2(Math.Abs(to.X - at.X) > 0.15f ? Math.Sign(to.X - at.X) : 0,
                        Math.Abs(to.Y - at.Y) > 0.3f ? -Math.Sign(to.Y - at.Y) : 0) * 0.8f;
                    pad.SetStick(0, stick);
                    yield return null;
                }
                pad.SetStick(0, Vector2.Zero);
                yield return (Func<bool>)(() => !InputHelper.GamePads[player].ThumbstickMovementIsSignificant(Thumbstick.Left));
            } while (!space.Equals(Data.Board.CursorCoords));
        }

        /// <summary>
        /// Set once the last ply's animation has finished after the game ended (the overlay shows
        /// from then on).
        /// </summary>
        Func<bool> GameOverOverlayShows()
        {
            bool finished = false;
            Data.PlyAnimationFinished += (sender, e) => finished |= Data.IsGameOver;
            return () => finished;
        }

        [Fact]
        public void PlayVsComputerStartsAGameAgainstTheChosenAgent()
        {
            game.Run(PlayVsComputerStartsAGameAgainstTheChosenAgentScript());
        }

        IEnumerable PlayVsComputerStartsAGameAgainstTheChosenAgentScript()
        {
            yield return StartVsComputer(HiveSetting_WhoGoesFirst.P1);
            Assert.Equal(HiveController.GAMETYPE_AI_EASY, Data.GameType);
            Assert.Equal(LogicalGamerIndex.One, Data.Players[0].Data.LogicalGamerIndex);
            Assert.IsType<HiveComputerPlayerController>(Data.Players[1].Controller);
            // From the lobby's computer slot; the HUD draws the computer's progress bar under it.
            Assert.NotNull(Data.Players[1].Data.GamerPicture);
            // The human goes first; the first tile goes to the middle, then the computer answers.
            Assert.Same(Data.Players[0], Active);
            yield return game.Press(Buttons.A);
            yield return (Func<bool>)(() => Data.PlyHistory.Count == 2);
            Assert.Same(Data.Players[0], Active);
            yield return QuitToTheMainMenu(PlayVsComputer);
        }

        [Fact]
        public void TwoPlayerNormalStartsAGameOnTwoPads()
        {
            game.Run(TwoPlayerNormalStartsAGameOnTwoPadsScript());
        }

        IEnumerable TwoPlayerNormalStartsAGameOnTwoPadsScript()
        {
            yield return StartOnTwoPads();
            Assert.Equal(HiveController.GAMETYPE_LOCAL_MULTIPLAYER, Data.GameType);
            Assert.Equal(new[] { PlayerIndex.One, PlayerIndex.Two }, Data.Players.Select(PadOf));
            yield return QuitToTheMainMenu(TwoPlayerNormal);
        }

        [Fact]
        public void PassNPlayStartsAGameOnOnePad()
        {
            game.Run(PassNPlayStartsAGameOnOnePadScript());
        }

        IEnumerable PassNPlayStartsAGameOnOnePadScript()
        {
            yield return StartPassNPlay();
            Assert.Equal(HiveController.GAMETYPE_PASSNPLAY, Data.GameType);
            Assert.All(Data.Players, p => Assert.Equal(PlayerIndex.One, PadOf(p)));
            // Both sides play from pad One.
            IPlayer<HivePlayerData> first = Active;
            yield return game.Press(Buttons.A);
            Assert.Same(Other(first), Active);
            yield return game.Press(Buttons.A);
            yield return game.Press(Buttons.A);
            Assert.Equal(2, Data.PlyHistory.Count);
            Assert.Same(first, Active);
            yield return QuitToTheMainMenu(PassNPlay);
        }

        [Fact]
        public void TurnsPassBetweenThePads()
        {
            game.Run(TurnsPassBetweenThePadsScript());
        }

        IEnumerable TurnsPassBetweenThePadsScript()
        {
            yield return StartOnTwoPads();
            IPlayer<HivePlayerData> first = Active;
            // The waiting player's pad does nothing.
            yield return game.Press(Buttons.A, PadOf(Other(first)));
            Assert.Empty(Data.PlyHistory);
            yield return game.Press(Buttons.A, PadOf(first));
            Assert.Single(Data.PlyHistory);
            Assert.Same(Other(first), Active);
            // Choose the tile, then place it where the wand starts (the first highlighted space).
            yield return game.Press(Buttons.A, PadOf(Active));
            Assert.Equal(HiveTurnMode.PlacingPiece, Active.Data.TurnMode);
            yield return game.Press(Buttons.A, PadOf(Active));
            Assert.Equal(2, Data.PlyHistory.Count);
            Assert.Same(first, Active);
            yield return QuitToTheMainMenu(TwoPlayerNormal);
        }

        [Fact]
        public void APlayerWithNoMovePassesAutomatically()
        {
            game.Run(APlayerWithNoMovePassesAutomaticallyScript());
        }

        IEnumerable APlayerWithNoMovePassesAutomaticallyScript()
        {
            yield return StartPassNPlay();
            IPlayer<HivePlayerData> mover = Active, other = Other(mover);
            // The other side's only piece is under the mover's Beetle: nothing to place next to,
            // no Queen down to move with.
            Put(Data.Board, mover, HiveGamePieceType.Queen, O);
            Put(Data.Board, other, HiveGamePieceType.Ant, Go(O, HexDirection.North));
            Put(Data.Board, mover, HiveGamePieceType.Beetle, Go(O, HexDirection.North));
            // A tile still in the tray, then place it.
            yield return game.Press(Buttons.DPadDown);
            yield return game.Press(Buttons.A);
            yield return game.Press(Buttons.A);
            Assert.Equal(2, Data.PlyHistory.Count);
            Assert.IsType<Plies.HivePly_Pass>(Data.PlyHistory.Peek());
            Assert.True(other.Data.LastMoveWasAutomaticallyPassed);
            Assert.Same(mover, Active);
            Assert.False(Data.IsGameOver);
            yield return QuitToTheMainMenu(PassNPlay);
        }

        [Fact]
        public void StartPausesAndBackAsksToResumeOrQuit()
        {
            game.Run(StartPausesAndBackAsksToResumeOrQuitScript());
        }

        IEnumerable StartPausesAndBackAsksToResumeOrQuitScript()
        {
            yield return StartPassNPlay();
            yield return game.Press(Buttons.Start);
            Assert.True(Data.IsPaused);
            // Paused, A does not play.
            yield return game.Press(Buttons.A);
            Assert.Empty(Data.PlyHistory);
            yield return game.Press(Buttons.Start);
            Assert.False(Data.IsPaused);
            yield return game.Press(Buttons.Start);
            yield return AnswerQuitPrompt(0);
            Assert.Equal(ScreenIdentifier.PlayingMainGame, game.Game.CurrentScreenIdentifier);
            Assert.True(Data.IsPaused);
            yield return AnswerQuitPrompt(1);
            yield return BackAtTheMainMenu(PassNPlay);
            Assert.False(Data.IsPaused);
        }

        [Fact]
        public void ASavedGameLoadsBackFromTheStorageContainer()
        {
            game.Run(ASavedGameLoadsBackFromTheStorageContainerScript());
        }

        string BoardText()
        {
            return string.Join(" ", Data.Board.SpacesDict.Where(s => s.Value.Occupants.Count > 0).OrderBy(s => s.Key)
                .Select(s => s.Key + ":" + string.Join(",", s.Value.Occupants.Select(p => ((IHiveGamePiece)p).PieceType + "/" + p.Owner))));
        }

        /// <summary>
        /// A game in progress, with a stack, saved into the storage container and loaded back
        /// onto an emptied board.
        /// </summary>
        IEnumerable ASavedGameLoadsBackFromTheStorageContainerScript()
        {
            const string file = "LocalGameTests.xml";
            yield return StartPassNPlay();
            IPlayer<HivePlayerData> first = Active, other = Other(first);
            Put(Data.Board, first, HiveGamePieceType.Queen, O);
            Put(Data.Board, other, HiveGamePieceType.Ant, Go(O, HexDirection.North));
            Put(Data.Board, first, HiveGamePieceType.Beetle, Go(O, HexDirection.North));
            string saved = BoardText();
            game.Controller.Save(file);
            // Saved into the container and let go of: FileShare.None fails while another handle is open.
            new FileStream(Path.Combine(Environment.GetEnvironmentVariable("ALREVAN_STORAGE_DIR"), GameBase.Settings.CONTAINER_NAME, file),
                FileMode.Open, FileAccess.Read, FileShare.None).Dispose();
            Data.Board.Reset();
            game.Controller.LoadGame(file);
            Assert.Equal(saved, BoardText());
            yield return QuitToTheMainMenu(PassNPlay);
        }

        [Fact]
        public void TheComputerWinsAndAReturnsToTheMainMenu()
        {
            game.Run(TheComputerWinsAndAReturnsToTheMainMenuScript());
        }

        IEnumerable TheComputerWinsAndAReturnsToTheMainMenuScript()
        {
            yield return StartVsComputer(HiveSetting_WhoGoesFirst.P2);
            IPlayer<HivePlayerData> computer = Active;
            Assert.False(computer.IsHuman);
            // A game-over layer already shut down, as of a screen built again, no longer follows the game.
            var shutDown = new GameOverScreenLayer(game.Game.GetScreenByIdentifier(ScreenIdentifier.PlayingMainGame));
            shutDown.Shutdown();
            SetUpWinInOne(Data.Board, computer, Other(computer));
            Func<bool> overlayShows = GameOverOverlayShows();
            yield return overlayShows;
            Assert.False(shutDown.IsVisible);
            Assert.Equal(ZeroSumGameOutcome.Result.Win,
                ((ZeroSumGameOutcome)Data.GameOutcome).ResultsByArmy[computer.Data.PlayerArmyType]);
            yield return game.Press(Buttons.A);
            yield return BackAtTheMainMenu(PlayVsComputer);
        }

        [Fact]
        public void AStorageRequestWhileTheGuideIsUpHearsOfNoDevice()
        {
            game.Run(AStorageRequestWhileTheGuideIsUpHearsOfNoDeviceScript());
        }

        IEnumerable AStorageRequestWhileTheGuideIsUpHearsOfNoDeviceScript()
        {
            StorageDevice device = GameBase.StorageDevice;
            GameBase.StorageDevice = null;
            // As at the start, before a save in an earlier test chose a device.
            typeof(MotiveUtil).GetField("storageDeviceHasBeenSelected", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
            GuideUtil.BeginShowMessageBox(PlayerIndex.One, "Up", "", new[] { "OK" }, 0, MessageBoxIcon.Alert, r => GuideUtil.EndShowMessageBox(r), null);
            bool heard = false;
            MotiveUtil.BeginShowStorageDeviceSelectorWithPossibleAlert(r => heard = r == null);
            Guide.TestAnswer(0);
            GameBase.StorageDevice = device;
            Assert.True(heard);
            yield return (Func<bool>)(() => !GuideUtil.IsVisible);
            // With the Guide gone the selector opens: no device had been selected before.
            GameBase.StorageDevice = null;
            MotiveUtil.BeginShowStorageDeviceSelectorWithPossibleAlert(r => GameBase.StorageDevice = StorageDevice.EndShowSelector(r));
            Assert.NotNull(GameBase.StorageDevice);
        }

        [Fact]
        public void GameOverRecordsEachPlayersScoreAndYShowsTheStatistics()
        {
            game.Run(GameOverRecordsEachPlayersScoreAndYShowsTheStatisticsScript());
        }

        static ZeroSumScore Record(string gametype, string gamertag)
        {
            Highscores2.Highscore score = Highscores2.Storage.Instance.QueryHighscores(null, gametype, null, null, int.MaxValue)
                .FirstOrDefault(h => h.Gamertag == gamertag);
            return score == null ? new ZeroSumScore() : new ZeroSumScore(score);
        }

        IEnumerable GameOverRecordsEachPlayersScoreAndYShowsTheStatisticsScript()
        {
            yield return StartOnTwoPads();
            IPlayer<HivePlayerData> winner = Active, loser = Other(winner);
            PlayerIndex pad = PadOf(winner);
            ZeroSumScore winnerBefore = Record(Data.GameType, winner.Data.GamerTag);
            ZeroSumScore loserBefore = Record(Data.GameType, loser.Data.GamerTag);
            SetUpWinInOne(Data.Board, winner, loser);
            // Player one has used up the rating prompts, so none opens at the main menu.
            RatingPromptsShown = 2;
            yield return PlayTheWinningMove(winner);

            ZeroSumScore winnerAfter = Record(Data.GameType, winner.Data.GamerTag);
            ZeroSumScore loserAfter = Record(Data.GameType, loser.Data.GamerTag);
            Assert.Equal(winnerBefore.Wins + 1, winnerAfter.Wins);
            Assert.Equal(loserBefore.Losses + 1, loserAfter.Losses);
            yield return game.Press(Buttons.Y, pad);
            yield return game.On(ScreenIdentifier.HighScoreScreen);
            yield return game.Press(Buttons.B);
            yield return BackAtTheMainMenu(TwoPlayerNormal);
        }

        /// <summary>
        /// The count of rating prompts kept for player one in the high-score storage container.
        /// </summary>
        static int RatingPromptsShown
        {
            get
            {
                using (var file = GameBase.HighscoresStorage.GetStorageContainer().OpenFile(RatingFile, System.IO.FileMode.Open))
                    return (int)new XmlSerializer(typeof(int)).Deserialize(file);
            }
            set
            {
                using (var file = GameBase.HighscoresStorage.GetStorageContainer().CreateFile(RatingFile))
                    new XmlSerializer(typeof(int)).Serialize(file, value);
            }
        }

        static string RatingFile
        {
            get
            {
                return GameBase.Settings.GAME_NAME + "_" + GameBase.Settings.VERSION.Replace('.', '_') + "_promptedE_"
                    + Gamer.SignedInGamers[PlayerIndex.One].Gamertag + ".xml";
            }
        }

        /// <summary>
        /// Pass-n-play won in one move, then A at game over back to the main menu.
        /// </summary>
        IEnumerable WinThenAToTheMainMenu()
        {
            yield return StartPassNPlay();
            IPlayer<HivePlayerData> winner = Active;
            SetUpWinInOne(Data.Board, winner, Other(winner));
            yield return PlayTheWinningMove(winner);
            yield return game.Press(Buttons.A);
            yield return game.On(ScreenIdentifier.MainMenu);
        }

        [Fact]
        public void AWinAsksForARatingAtTheMainMenu()
        {
            game.Run(AWinAsksForARatingAtTheMainMenuScript());
        }

        IEnumerable AWinAsksForARatingAtTheMainMenuScript()
        {
            RatingPromptsShown = 0;
            yield return WinThenAToTheMainMenu();
            yield return (Func<bool>)(() => GuideUtil.IsVisible);
            Assert.Equal("Please rate this game! :)", Guide.TestAnswer(0));
            Assert.Equal(1, RatingPromptsShown);
            yield return BackAtTheMainMenu(PassNPlay);
        }

        [Fact]
        public void NoRatingPromptAfterTwo()
        {
            game.Run(NoRatingPromptAfterTwoScript());
        }

        IEnumerable NoRatingPromptAfterTwoScript()
        {
            RatingPromptsShown = 2;
            yield return WinThenAToTheMainMenu();
            yield return game.Frames(5);
            Assert.False(GuideUtil.IsVisible);
            Assert.Equal(2, RatingPromptsShown);
            yield return BackAtTheMainMenu(PassNPlay);
        }

        [Fact]
        public void AnEmptyRatingCountFileCountsAsNoPrompts()
        {
            game.Run(AnEmptyRatingCountFileScript());
        }

        IEnumerable AnEmptyRatingCountFileScript()
        {
            yield return game.On(ScreenIdentifier.MainMenu);
            // As a save cut short leaves it; then what a win does for player one.
            GameBase.HighscoresStorage.GetStorageContainer().CreateFile(RatingFile).Dispose();
            AskForRatingUtil.PlayerWon(PlayerIndex.One);
            yield return (Func<bool>)(() => GuideUtil.IsVisible);
            Assert.Equal("Please rate this game! :)", Guide.TestAnswer(0));
            Assert.Equal(1, RatingPromptsShown);
        }
    }
}
