/*
 * Runs a two-player Hive game on top of a generic board-game controller. It registers the screen
 * chain, which goes from a preallocation loading screen through two timed splash screens to menus,
 * lobbies, the game screen, high scores, rules and credits. It sets up each new game from its
 * settings: AI agents, army colors, piece sets, the first player and gamer presence. During play,
 * cursor and selection methods highlight legal placements or movements, then build a placement or
 * movement ply and hand it to the player's controller to enact. After each turn it records the
 * position, checks the win and draw rules, saves scores when the game first ends, and recomputes
 * the cursor bounds. The board can also be written to and read back from XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.BoardGames.BoardGameCommon;
using System.IO;
using System.Xml;
using AlreVan.GameCommon.Animations;
using AlreVan.BoardGames.Hive.AI;
using AlreVan.BoardGames.Hive.Controllers;
using AlreVan.BoardGames.Hive.Screens;
using AlreVan.BoardGames.Hive.Screens.Lobbies;
using Highscores2;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.GameCommon.SplashScreens;
using AlreVan.GameCommon.Screens;
using AlreVan.GameCommon.Dialogs;
using Microsoft.Xna.Framework.Graphics.PackedVector;
using KonamiCodeXna;

namespace AlreVan.BoardGames.Hive
{
    public class HiveController : BoardGameController<HiveGameData, HiveGameSettings, HivePlayerData, HiveBoard>
    {
        #region Constants

        private const float tileHeight = 1.7320508f;
        /// <summary>
        /// Half of tileHeight, returned as Y_PERIOD for the base controller's coordinate grid.
        /// </summary>
        private const float yPeriod = tileHeight / 2;
        private const float _cursorBufferNumTiles = 5;
        /// <summary>
        /// Margin added above and below the occupied Y range in CURSOR_Y_MIN and CURSOR_Y_MAX, so
        /// the cursor can travel 10 units past the outermost occupied spaces.
        /// </summary>
        private const float _cursorBufferY = 10;
        /// <summary>
        /// Margin added to each side of the occupied X range in CURSOR_X_MIN and CURSOR_X_MAX.
        /// </summary>
        private const float _cursorBufferX = 2.5f;
        /// <summary>
        /// These six strings list the valid game types, are stored as GameData.GameType through
        /// SetGameType, and are written into score records, so renaming one changes how scores are
        /// grouped.
        /// </summary>
        public const string GAMETYPE_PASSNPLAY = "Pass-n-play";
        public const string GAMETYPE_LOCAL_MULTIPLAYER = "Local Multiplayer";
        public const string GAMETYPE_ONLINE_MULTIPLAYER = "Online Multiplayer";
        public const string GAMETYPE_AI_EASY = "AI: Easy";
        public const string GAMETYPE_AI_MEDIUM = "AI: Medium";
        public const string GAMETYPE_AI_HARD = "AI: Hard";
        public const int MAX_ALLOWED_MOVES_BEFORE_PLACING_QUEEN = 3;
        /// <summary>
        /// Shared by the repetition warning in OnTurnEnd and the draw rule in the static
        /// CheckIsGameOver; with 3, a warning shows at counts 1 and 2 and the game is drawn at 3.
        /// </summary>
        public const int NUM_REPEATED_POSITIONS_TO_FORCE_DRAW = 3;

        #endregion
        #region Fields

        public static ControllerMapping controllerMapping;

        /// <summary>
        /// -1 marks that no settings seed has been applied yet; ConfigureByGameSettings compares
        /// against it to decide whether to replace _randGen.
        /// </summary>
        private int _seedUsed = -1;

        /// <summary>
        /// Set to true whenever GameData reports a finished ply animation; this class never sets it
        /// back to false.
        /// </summary>
        public bool AllowShowingStacks = false;
        /// <summary>
        /// Mirrors the last hover state requested through SetHoverStateForAllHighTiles, even when
        /// the board has no stacks to reveal.
        /// </summary>
        public bool StacksAreBeingShown = false;

        /// <summary>
        /// Extents of the occupied spaces in board float coordinates, recomputed at the end of
        /// every turn; until the first turn ends they span 0 to 0.5.
        /// </summary>
        private float _cursorMinX;
        private float _cursorMinY;
        private float _cursorMaxX = .5f;
        private float _cursorMaxY = .5f;

        /// <summary>
        /// Built lazily by VALID_GAME_TYPES and reused afterward.
        /// </summary>
        private BList<string> _validGameTypes;

        /// <summary>
        /// Holds the player who last received or finished a turn; GiveTurnTo reads it to end the
        /// previous turn, and placement logging and SetCursorToOneOfMySpaces read its army type.
        /// </summary>
        private IPlayer<HivePlayerData> _activeHivePlayer;
        /// <summary>
        /// Unseeded until ConfigureByGameSettings sees a new seed; it decides random colors and who
        /// goes first.
        /// </summary>
        private Random _randGen;

        /// <summary>
        /// Captured in BuildScreenMap, so PlayerIsDoneWithTurn can only clear input once the screen
        /// map has been built.
        /// </summary>
        private Game<HiveGameData, HiveGameSettings, HivePlayerData> _game;

        public KonamiCode KonamiCode = new KonamiCode();
        #endregion

        #region Properties

        protected override float X_PERIOD
        {
            get { return 3; }
        }
        protected override float Y_PERIOD
        {
            get { return yPeriod; }
        }
        /// <summary>
        /// Example: if occupied spaces span X from -3 to 3, the cursor may range from -5.5 to 5.5;
        /// the same pattern with a 10-unit margin applies to Y below.
        /// </summary>
        protected override float CURSOR_X_MIN
        {
            get { return _cursorMinX - _cursorBufferX; }
        }
        protected override float CURSOR_X_MAX
        {
            get { return _cursorMaxX + _cursorBufferX; }
        }
        protected override float CURSOR_Y_MIN
        {
            get { return _cursorMinY - _cursorBufferY; }
        }
        protected override float CURSOR_Y_MAX
        {
            get { return _cursorMaxY + _cursorBufferY; }
        }

        #region VALID_GAME_TYPES

        /// <summary>
        /// Six entries in fixed order, created on first read; every later read returns the same
        /// list instance, and that instance is also handed to the high score screen.
        /// </summary>
        public override IReadOnlyList<string> VALID_GAME_TYPES
        {
            get
            {
                if (_validGameTypes == null)
                {
                    _validGameTypes = Factory<BList<string>>.Create();
                    _validGameTypes.Add(GAMETYPE_PASSNPLAY);
                    _validGameTypes.Add(GAMETYPE_LOCAL_MULTIPLAYER);
                    _validGameTypes.Add(GAMETYPE_ONLINE_MULTIPLAYER);
                    _validGameTypes.Add(GAMETYPE_AI_EASY);
                    _validGameTypes.Add(GAMETYPE_AI_MEDIUM);
                    _validGameTypes.Add(GAMETYPE_AI_HARD);
                }
                return _validGameTypes;
            }
        }

        #endregion

        #region SpaceBeingMovedFrom

        /// <summary>
        /// Written by SelectPieceAtCursorForMovement, then read by HighlightValidMovements for
        /// legal destinations and by MovePiece as the ply's origin, so a piece must be selected
        /// before either of those runs.
        /// </summary>
        public HiveSpace SpaceBeingMovedFrom
        {
            get;
            set;
        }

        #endregion
        #endregion

        #region Methods

        #region (public) Initialize

        /// <summary>
        /// After the base setup, subscribes to GameData so a finished ply animation permits stack
        /// reveals and any game-over change hides revealed stacks.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //don't move this up before the call to base.Initialize, because that's what creates the GameData!!!
            GameData.PlyAnimationFinished += new EventHandler<EventArgs>(GameData_PlyAnimationFinished);
            GameData.GameOverStateChangedCallback += new EventHandler<EventArgs>(Data_GameOverStateChanged);
        }

        #endregion

        #region (public) PreAllocateObjects
        /// <summary>
        /// Loads the piece, wand and tile models, then asks each Factory type for a minimum object
        /// count, and reports progress after every step. A model counts as one step, and each
        /// SetMinimumSize call counts as the number of objects it requests. The completion flag is
        /// set only after every request has run.
        /// </summary>
        public void PreAllocateObjects(PreAllocatorLoadingScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> loadingScreen)
        {
            // Equals the exact sum of every increment below: 8 models plus all requested counts
            // add up to 139692. Changing any count without changing this total keeps the bar from
            // ending at 100.
            const double TOTAL_STEPS = 139692;
            double stepsCompleted = 0;

            #region Models

            MotiveUtil.LoadContent<Model>("Models\\Ant\\ant");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Beetle\\beetle");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Grasshopper\\grasshopper");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Queen\\queen");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Spider\\spider");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Pillbug\\pillbug");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Wand\\Kunai");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            MotiveUtil.LoadContent<Model>("Models\\Tile\\tile");

            stepsCompleted++;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region Plies

            // Each SetMinimumSize call is paired with adding the same number to stepsCompleted, so
            // the two values must change together.
            Factory<HivePly_Movement>.SetMinimumSize(1024);
            stepsCompleted += 1024;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<HivePly_Placement>.SetMinimumSize(256);
            stepsCompleted += 256;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<HivePly_Pass>.SetMinimumSize(2);
            stepsCompleted += 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            // 384 * 129 = 49536 objects, the largest single request and about a third of the total
            // progress.
            Factory<BList<BoardCoord2D>>.SetMinimumSize(384 * 129, 50);
            stepsCompleted += 384 * 129;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region Pieces

            Factory<Ant>.SetMinimumSize(12 * 129);
            stepsCompleted += 12 * 129;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            // The piece counts are fractions of 12 * 129 = 1548: Queen gets 516, Beetle 1032, and
            // Grasshopper and Spider the full 1548 each. Every division comes out exact, so the
            // integer math loses nothing.
            Factory<Queen>.SetMinimumSize((12 * 129) / 3);
            stepsCompleted += (12 * 129) / 3;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<Beetle>.SetMinimumSize((12 * 129) * 2 / 3);
            stepsCompleted += (12 * 129) * 2 / 3;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<Grasshopper>.SetMinimumSize((12 * 129) * 3 / 3);
            stepsCompleted += (12 * 129) * 3 / 3;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<Spider>.SetMinimumSize((12 * 129) * 3 / 3);
            stepsCompleted += (12 * 129) * 3 / 3;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region Board

            // 22 * 1290 = 28380, requested for both piece lists and spaces; together the two lines
            // account for about 40 percent of TOTAL_STEPS.
            Factory<BList<IGamePiece>>.SetMinimumSize(22 * 1290);
            stepsCompleted += 22 * 1290;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<HiveSpace>.SetMinimumSize(22 * 1290);
            stepsCompleted += 22 * 1290;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<HiveBoard>.SetMinimumSize(129 * 2);
            stepsCompleted += 129 * 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BSet<IHiveGamePiece>>.SetMinimumSize(129 * 20);
            stepsCompleted += 129 * 20;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<IHiveGamePiece>>.SetMinimumSize(129 * 20);
            stepsCompleted += 129 * 20;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region Players

            Factory<BList<HivePlayerData>>.SetMinimumSize(129 * 4);
            stepsCompleted += 129 * 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<HivePlayerData>.SetMinimumSize(129 * 4);
            stepsCompleted += 129 * 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region AI

            Factory<HiveGameTreeNode>.SetMinimumSize(129 * 2);
            stepsCompleted += 129 * 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region Booleans

            Factory<BList<IPly>>.SetMinimumSize(2 * 129);
            stepsCompleted += 2 * 129;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BSet<IPly>>.SetMinimumSize(4);
            stepsCompleted += 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            // 128 * 128 = 16384 coordinate sets.
            Factory<BSet<BoardCoord2D>>.SetMinimumSize(128 * 128);
            stepsCompleted += 128 * 128;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BSet<String>>.SetMinimumSize(8);
            stepsCompleted += 8;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<HiveGamePieceType>>.SetMinimumSize(2);
            stepsCompleted += 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<HiveSpace>>.SetMinimumSize(10);
            stepsCompleted += 10;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);
            #endregion

            #region MonoGame

            Factory<BList<IView>>.SetMinimumSize(4 * 16);
            stepsCompleted += 4 * 16;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<Visual>>.SetMinimumSize(16 * 4);
            stepsCompleted += 16 * 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<Sprite>>.SetMinimumSize(32 * 4);
            stepsCompleted += 32 * 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #region GameCommon
            Factory<BList<IAnimatableProperty>>.SetMinimumSize(2);
            stepsCompleted += 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<LogicalGamerIndex>>.SetMinimumSize(2);
            stepsCompleted += 2;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<BList<string>>.SetMinimumSize(4);
            stepsCompleted += 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);


            #region Animations

            // 2 * 4 * 4 * 32 = 1024, the same count used for the single-value animations below.
            Factory<Vector3FromToByAnimation>.SetMinimumSize(2 * 4 * 4 * 32);
            stepsCompleted += 2 * 4 * 4 * 32;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<Vector2FromToByAnimation>.SetMinimumSize(4 * 32);
            stepsCompleted += 4 * 32;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<ColorFromToByAnimation>.SetMinimumSize(32);
            stepsCompleted += 32;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<SingleFromToByAnimation>.SetMinimumSize(2 * 4 * 4 * 32);
            stepsCompleted += 2 * 4 * 4 * 32;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            Factory<QuaternionFromToByAnimation>.SetMinimumSize(4);
            stepsCompleted += 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            #endregion

            #region Lists of Lists
            Factory<BList<BList<BoardCoord2D>>>.SetMinimumSize(16 * 4);
            stepsCompleted += 16 * 4;
            UpdateProgress(loadingScreen, TOTAL_STEPS, stepsCompleted);

            #endregion

            // The loading screen learns here that allocation has finished; nothing above sets this
            // flag.
            loadingScreen.AllocationIsComplete = true;
        }

        /// <summary>
        /// Maps allocation progress onto the upper half of the loading bar. Example: at 69846 of
        /// 139692 steps, floor(69846 * 100 / 139692 / 2) = 25, plus 50 gives 75. At completion the
        /// value is 100.
        /// </summary>
        private void UpdateProgress(PreAllocatorLoadingScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> loadingScreen, double totalObjects, double objectsDoneSoFar)
        {
            int percentAllocated = (int)Math.Floor(objectsDoneSoFar* 100/ totalObjects/2) + 50; //50 is to show that this is completing the last 50% of the loading bar
            loadingScreen.PercentAllocated = percentAllocated;
        }
        #endregion

        #region BuildScreenMap
        /// <summary>
        /// Stores the game for later input clearing and builds one screen instance per identifier.
        /// The flow starts at the preallocation screen, which runs PreAllocateObjects and names the
        /// first splash screen as next; that splash names the second, and the second names
        /// MainMenu. Dictionary.Add throws on a duplicate key, so each identifier may appear only
        /// once.
        /// </summary>
        public override Dictionary<ScreenIdentifier, IScreen> BuildScreenMap(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
        {
            _game = game;
            Dictionary<ScreenIdentifier, IScreen> screenMap = new Dictionary<ScreenIdentifier, IScreen>();

            // Both splash screens receive this value, 3000 milliseconds, as their delay.
            const int ms_delayBeforeMovingScreens = 3000;

            // PreAllocateObjects is passed as a delegate, so the allocation work runs under this
            // loading screen and updates it through UpdateProgress.
            PreAllocatorLoadingScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> preAllocationLoadingScreen = new PreAllocatorLoadingScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>(
                game,
                "Textures/loading_screen",
                HiveSound.Concept_Music.ToString(),
                HiveScreenIdentifier.AlreVanSplashScreen,
                PreAllocateObjects);
            screenMap.Add(ScreenIdentifier.PreAllocationLoadingScreen, preAllocationLoadingScreen);

            TimedTextureSplashScreen<HiveGameData, HiveGameSettings, HivePlayerData> alreVanSplashScreen =
                new TimedTextureSplashScreen<HiveGameData, HiveGameSettings, HivePlayerData>(
                    game,
                    "Textures/alrevan_logo_black_bg_870x370",
                    HiveSound.Concept_Music.ToString(),
                    HiveScreenIdentifier.Gen42SplashScreen,
                    Color.Black,
                    ms_delayBeforeMovingScreens);
            screenMap.Add(HiveScreenIdentifier.AlreVanSplashScreen, alreVanSplashScreen);
            TimedTextureSplashScreen<HiveGameData, HiveGameSettings, HivePlayerData> gen42SplashScreen =
                new TimedTextureSplashScreen<HiveGameData, HiveGameSettings, HivePlayerData>(
                    game,
                    "Textures/fenmetia_logo_pin_style",
                    HiveSound.Concept_Music.ToString(),
                    ScreenIdentifier.MainMenu,
                    Color.White,
                    ms_delayBeforeMovingScreens);
            screenMap.Add(HiveScreenIdentifier.Gen42SplashScreen, gen42SplashScreen);

            HiveMainMenuScreen mainMenuScreen = new HiveMainMenuScreen(game);
            screenMap.Add(ScreenIdentifier.MainMenu, mainMenuScreen);

            HiveSinglePlayerLobbyScreen singlePlayerLobbyScreen = new HiveSinglePlayerLobbyScreen(game);
            screenMap.Add(HiveScreenIdentifier.SinglePlayerLobby, singlePlayerLobbyScreen);

            HiveHotseatLobbyScreen hotseatLobbyScreen = new HiveHotseatLobbyScreen(game);
            screenMap.Add(HiveScreenIdentifier.HotseatLobby, hotseatLobbyScreen);

            HiveLocalMultiplayerLobbyScreen localMultiplayerLobbyScreen = new HiveLocalMultiplayerLobbyScreen(game);
            screenMap.Add(HiveScreenIdentifier.LocalMultiplayerLobby, localMultiplayerLobbyScreen);

            HiveOnlineGamesMenuScreen onlineGamesMenuScreen = new HiveOnlineGamesMenuScreen(game);
            screenMap.Add(ScreenIdentifier.OnlineMultiplayerMainMenu, onlineGamesMenuScreen);

            HiveGameSettingsMenuScreen_Online gameSettingsMenuScreen_Online = new HiveGameSettingsMenuScreen_Online(game);
            screenMap.Add(HiveScreenIdentifier.GameSettingsScreen_Online, gameSettingsMenuScreen_Online);

            HiveOnlineMultiplayerLobbyScreen onlineMultiplayerLobbyScreen = new HiveOnlineMultiplayerLobbyScreen(game);
            screenMap.Add(ScreenIdentifier.OnlineMultiplayerLobby, onlineMultiplayerLobbyScreen);

            HiveGameSettingsMenuScreen gameSettingsMenuScreen = new HiveGameSettingsMenuScreen(game);
            screenMap.Add(HiveScreenIdentifier.GameSettingsScreen, gameSettingsMenuScreen);

            HiveGameSettingsMenuScreen_WithAi gameSettingsMenuScreen_WithAi = new HiveGameSettingsMenuScreen_WithAi(game);
            screenMap.Add(HiveScreenIdentifier.GameSettingsScreen_WithAi, gameSettingsMenuScreen_WithAi);

            HiveGameScreen hiveGameScreen = new HiveGameScreen(game, "Textures/main_game_bg");
            screenMap.Add(ScreenIdentifier.PlayingMainGame, hiveGameScreen);
            // Resets the camera whenever the game screen is enabled or disabled.
            hiveGameScreen.EnabledChanged += new EventHandler<EventArgs>(actualGameScreen_EnabledChanged);

            // Receives the same list that names the game types stored in score records.
            ZeroSumHighScoreScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> highScoreScreen = new ZeroSumHighScoreScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>(game, VALID_GAME_TYPES);
            screenMap.Add(ScreenIdentifier.HighScoreScreen, highScoreScreen);

            HiveRulesDialog instructionsDialog = new HiveRulesDialog(game, null);
            DialogWrapperScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer> instructionsDialogScreen = new DialogWrapperScreen<HiveGameData, HiveGameSettings, HivePlayerData, IBackgroundLayer>(game, instructionsDialog, ScreenIdentifier.MainMenu);
            screenMap.Add(HiveScreenIdentifier.Instructions, instructionsDialogScreen);

            HiveCreditsScreen creditsScreen = new HiveCreditsScreen(game);
            screenMap.Add(HiveScreenIdentifier.Credits, creditsScreen);
            
            HiveUnlockScreen unlockScreen = new HiveUnlockScreen(game);
            screenMap.Add(ScreenIdentifier.UnlockScreen, unlockScreen);


            return screenMap;
        }
        #endregion

        /// <summary>
        /// Runs on both enabling and disabling of the game screen: it resets the camera and pitches
        /// it by -45 degrees. It does nothing while PrimaryCamera is still null.
        /// </summary>
        public void actualGameScreen_EnabledChanged(object sender, EventArgs e)
        {
            if (PrimaryCamera != null)
            {
                PrimaryCamera.Reset();
                PrimaryCamera.PitchBy(MathHelper.ToRadians(-45));
            }
        }

        /// <summary>
        /// The game always starts at the preallocation loading screen, so allocation runs before
        /// any splash or menu.
        /// </summary>
        public override ScreenIdentifier GetInitialScreenIdentifier()
        {
            return ScreenIdentifier.PreAllocationLoadingScreen;
        }

        #region LoadSettings

        public override void LoadSettings()
        {
            // Replaces the global settings object with the contents of "settings.xml".
            GameBase.Settings = Settings.Load("settings.xml");
        }
        #endregion

        #region (public) Constructor

        /// <summary>
        /// Starts with an unseeded Random and the -1 seed marker, so games use time-based
        /// randomness until settings supply a different seed.
        /// </summary>
        public HiveController()
        {
            _randGen = new Random();
            _seedUsed = -1;


            KonamiCode.CodeEnteredRight += konami_CodeEnteredRight;
            KonamiCode.CodeEnteredWrong += konami_CodeEnteredWrong;
        }

        #endregion

        /// <summary>
        /// Lets stacks be revealed once a ply's animation has finished; subscribed in Initialize.
        /// </summary>
        public void GameData_PlyAnimationFinished(object sender, System.EventArgs e)
        {
            AllowShowingStacks = true;
        }
        #region (public) ConfigureByGameSettings

        /// <summary>
        /// Sets up a new game from its settings. AI agents and the game type are applied first,
        /// then colors, pieces and the first player; PlayersHaveBeenChanged runs before GiveTurnTo
        /// starts the first turn. Presence goes to every player, and the tournament and pillbug
        /// options are persisted.
        /// </summary>
        public override void ConfigureByGameSettings(HiveGameSettings gameSettings)
        {
            // Replacing the generator only on a changed seed means repeated setups with the same
            // seed keep drawing from one sequence instead of restarting it.
            if (_seedUsed != gameSettings.RandGenSeed)
            {
                _randGen = new Random(gameSettings.RandGenSeed);
                _seedUsed = gameSettings.RandGenSeed;
            }
            // Stays AtMenu when no player is a computer or remote controller; when several match,
            // the last one in the list sets the mode.
            GamerPresenceMode presenceMode = GamerPresenceMode.AtMenu;
            for (int i = 0; i < GameData.Players.Count; i++)
            {
                IPlayer<HivePlayerData> hivePlayer = GameData.Players[i];
                // Compares exact runtime types, so a subclass of either controller type matches
                // neither branch.
                if (hivePlayer.Controller.GetType() == typeof(HiveComputerPlayerController))
                {
                    HiveAiAgent agent;
                    String gameMode;
                    // Any difficulty other than Hard or Medium, including unknown values, gets the
                    // easy agent.
                    switch (gameSettings.AiDifficulty)
                    {
                        case HiveSetting_AiDifficulty.Hard:
                            agent = new HiveAiAgent_Hard((HiveComputerPlayerController)hivePlayer.Controller);
                            presenceMode = GamerPresenceMode.PlayingHardAI;
                            gameMode = GAMETYPE_AI_HARD;
                            break;
                        case HiveSetting_AiDifficulty.Medium:
                            agent = new HiveAiAgent_Medium((HiveComputerPlayerController)hivePlayer.Controller);
                            presenceMode = GamerPresenceMode.PlayingMediumAI;
                            gameMode = GAMETYPE_AI_MEDIUM;
                            break;
                        case HiveSetting_AiDifficulty.Easy:
                        default:
                            agent = new HiveAiAgent_Easy((HiveComputerPlayerController)hivePlayer.Controller);
                            presenceMode = GamerPresenceMode.PlayingEasyAI;
                            gameMode = GAMETYPE_AI_EASY;
                            break;
                    }
                    ((HiveComputerPlayerController)hivePlayer.Controller).SetAgent(agent);
                    // Game type is set only for games with a computer player; other games keep
                    // whatever type was set elsewhere.
                    SetGameType(gameMode);
                }
                else if (hivePlayer.Controller.GetType() == typeof(HiveRemotePlayerController))
                {
                    presenceMode = GamerPresenceMode.AtGameCompetitive2;
                }
            }

            // Only the first two players get colors and pieces and can be chosen to go first.
            IPlayer<HivePlayerData> playerOne = GameData.Players[0];
            IPlayer<HivePlayerData> playerTwo = GameData.Players[1];
#region Assign player color(s)
            HivePlayerArmyType playerOneColor;
            HivePlayerArmyType playerTwoColor;
            if (gameSettings.Colors == HiveSetting_Colors.Random)
            {
                // Next(2) returns 0 or 1, so % 2 leaves it unchanged: 1 gives player one White, 0
                // gives Black. Player two always gets the opposite army.
                playerOneColor = (_randGen.Next(2) % 2 == 1) ? 
                    HivePlayerArmyType.White : 
                    HivePlayerArmyType.Black;
                playerTwoColor = (HivePlayerArmyType)playerOneColor.OtherType();
            }
            else if (gameSettings.Colors == HiveSetting_Colors.P1_IsBlack)
            {
                playerOneColor = HivePlayerArmyType.Black;
                playerTwoColor = HivePlayerArmyType.White;
            }
            else 
            {
                playerOneColor = HivePlayerArmyType.White;
                playerTwoColor = HivePlayerArmyType.Black;
            }
            playerOne.Data.PlayerArmyType = playerOneColor;
            HivePlayerArmyType.White.ClaimArmyType(playerOneColor);

            playerTwo.Data.PlayerArmyType = playerTwoColor;
            HivePlayerArmyType.Black.ClaimArmyType(playerTwoColor);

            #endregion

            // Both players' pieces come from the same settings object.
            playerOne.Data.ConfigurePieces(gameSettings);
            playerTwo.Data.ConfigurePieces(gameSettings);

#region Assign first player
            IPlayer<HivePlayerData> playerWhoGoesFirst;
            if (gameSettings.WhoGoesFirst == HiveSetting_WhoGoesFirst.Random)
            {
                playerWhoGoesFirst = (_randGen.Next(2) % 2 == 1) ? 
                    playerOne : 
                    playerTwo;
            } 
            else
            {
                // Compares the underlying integer values of two different enums, so this depends
                // on Player_One having the same number in both; any other non-random value hands
                // the first turn to player two.
                playerWhoGoesFirst = ((int)gameSettings.WhoGoesFirst == (int)HiveSetting_PlayerNumber.Player_One) ? 
                    playerOne : 
                    playerTwo;
            }
#endregion

            // Runs before GiveTurnTo, so whatever depends on the player change is updated before
            // the first turn starts.
            GameData.PlayersHaveBeenChanged();
            GiveTurnTo(playerWhoGoesFirst);

            // Every player, local or remote, gets the same presence mode chosen above.
            foreach (IPlayer<HivePlayerData> player in GameData.Players)
            {
                player.SetGamerPresence(
                     presenceMode
                     );
            }

            // Writes the tournament-rules and pillbug choices to the persistent store under their
            // setting keys.
            PersistentKeyValueStore.GetSingleton().Set(HiveGameSettings.SETTING_TOURNAMENTRULES_KEY, gameSettings.TournamentRules);
            PersistentKeyValueStore.GetSingleton().Set(HiveGameSettings.SETTING_PILLBUGENABLED_KEY, gameSettings.PillbugEnabled);
        }
        #endregion

        protected override void BuildBoard()
        { }

        /// <summary>
        /// Ends the previous holder's turn only when it is a different player, so giving the turn
        /// to the same player again skips OnTurnEnd but still calls OnTurnStart. OnTurnStart runs
        /// before the new TurnMode is set, so the controller sees the old mode during that call.
        /// </summary>
        public void GiveTurnTo(IPlayer<HivePlayerData> playerWhoseTurnItShouldBe)
        {
            // Tell the old player that they're done
            if (_activeHivePlayer != null && _activeHivePlayer != playerWhoseTurnItShouldBe)
            {
                _activeHivePlayer.Data.TurnMode = TurnMode.Inactive;
                _activeHivePlayer.Controller.OnTurnEnd();
            }

            playerWhoseTurnItShouldBe.Controller.OnTurnStart();
            playerWhoseTurnItShouldBe.Data.TurnMode = HiveTurnMode.ChoosingPieceToPlace;

            _activeHivePlayer = playerWhoseTurnItShouldBe;
        }

        #region Update
        /// <summary>
        /// Throws on a null time. Before the base update, it feeds the KonamiCode field the
        /// physical controller index of each local human who has a logical gamer index.
        /// </summary>
        public override void Update(GameTime GameTime)
        {
            if (GameTime == null)
            {
                throw new ArgumentNullException("gameTime");
            }

            for (int i = 0; i < GameData.Players.Count; i++)
            {
                IPlayer<HivePlayerData> hivePlayer = GameData.Players[i];
                if (hivePlayer.IsLocalHuman)
                {
                    if (hivePlayer.Data.LogicalGamerIndex.HasValue)
                    {
                        PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex(hivePlayer.Data.LogicalGamerIndex.Value);
                        KonamiCode.checkPlayerIndex(playerIndex);
                    }
                } 
            }

            base.Update(GameTime);
        }

        #endregion

        /// <summary>
        /// Records the position and may warn about repetition; an automatic pass takes one off the
        /// repeat count before the base turn-end runs. Scores are saved only on the turn where the
        /// game first becomes over. The cursor bounds are then rebuilt from occupied spaces.
        /// </summary>
        public override void OnTurnEnd(IPlayer<HivePlayerData> playerWhoseTurnJustEnded)
        {
            // Read before base.OnTurnEnd, so SaveHighscores runs only when the game changes from
            // not over to over, not on every later turn end.
            bool gameWasAlreadyOver = GameData.IsGameOver;

            GameData.StoreCurrentPositionInHistory();

            // Warns only for counts from 1 up to one below the draw threshold, and never after an
            // automatic pass. Example: count 1 prints "1 time", count 2 prints "2 times".
            if (GameData.NumRepeatedPositions > 0 && GameData.NumRepeatedPositions < NUM_REPEATED_POSITIONS_TO_FORCE_DRAW && 
                    !playerWhoseTurnJustEnded.Data.LastMoveWasAutomaticallyPassed)
            {
                MessageBoxUtil.Notify("This board position has been repeated " +  GameData.NumRepeatedPositions + " time"
                                + (GameData.NumRepeatedPositions == 1 ? "" : "s") + ". \nThe game will be a draw if it repeats " + 
                               NUM_REPEATED_POSITIONS_TO_FORCE_DRAW + " times!", 5000);
            }
            if (playerWhoseTurnJustEnded.Data.LastMoveWasAutomaticallyPassed)
            {
                // Takes effect before base.OnTurnEnd, so the draw check reached from there sees
                // the reduced count.
                GameData.NumRepeatedPositions--;
            }

            base.OnTurnEnd(playerWhoseTurnJustEnded);

            if (GameData.IsGameOver && !gameWasAlreadyOver)
            {
                SaveHighscores();
            }

            // Starting min at 100 and max at -100 lets the first occupied space replace all four.
            // If no space is occupied they stay inverted, which makes CURSOR_X_MIN 97.5 and
            // CURSOR_X_MAX -97.5.
            _cursorMinX = 100;
            _cursorMaxX = -100;
            _cursorMinY = 100;
            _cursorMaxY = -100;
            BoardCoord2DF coord;
            foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in GameData.Board.SpacesDict)
            {
                if (kvp.Value.NumOccupants > 0)
                {
                    coord = GameData.Board.ConvertCoordToF(kvp.Value.Coord);
                    _cursorMinX = Math.Min(_cursorMinX, coord.X);
                    _cursorMinY = Math.Min(_cursorMinY, coord.Y);
                    _cursorMaxX = Math.Max(_cursorMaxX, coord.X);
                    _cursorMaxY = Math.Max(_cursorMaxY, coord.Y);
                }
            }
        }

        /// <summary>
        /// Handles only players who are both local and human. Each player's result is looked up by
        /// army in the outcome, which must be a ZeroSumGameOutcome. A recorded result saves one
        /// score entry and starts storage saving.
        /// </summary>
        private void SaveHighscores()
        {
            for (int i = 0; i < GameData.Players.Count; i++)
            {
                IPlayer<HivePlayerData> hivePlayer = GameData.Players[i];
                if (hivePlayer.IsLocal && hivePlayer.IsHuman)
                {
                    ZeroSumScore.ZeroSumOutcome compiledOutcome;
                    switch (((ZeroSumGameOutcome)GameData.GameOutcome).ResultsByArmy[hivePlayer.Data.PlayerArmyType])
                    {
                        case ZeroSumGameOutcome.Result.Win:
                            compiledOutcome = ZeroSumScore.ZeroSumOutcome.Won;
                            // The rating prompt is called with the physical index for logical
                            // gamer One, whichever local player won.
                            AskForRatingUtil.PlayerWon(LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
                            break;
                        case ZeroSumGameOutcome.Result.Loss:
                            compiledOutcome = ZeroSumScore.ZeroSumOutcome.Lost;
                            break;
                        default:
                            compiledOutcome = ZeroSumScore.ZeroSumOutcome.Tied;
                            break;
                    }
                    
                    //never record pass-n-play losses in the scores!
                    if (GameData.GameType != GAMETYPE_PASSNPLAY || compiledOutcome != ZeroSumScore.ZeroSumOutcome.Lost)
                    {
                        ZeroSumScore.RecordScore(DateTime.Now, hivePlayer.Data.GamerTag, GameData.GameType, compiledOutcome, "", false);
                        Highscores2.Storage.Instance.StartSaving();
                    }
                }
            }
        }

        #region CheckIsGameOver

        /// <summary>
        /// Copies the players' data into a pooled list, runs the static rule check on the live
        /// board and repeat count, then disposes the list before returning the outcome.
        /// </summary>
        public override GameOutcome CheckIsGameOver(PlayerArmyType playerWhoseTurnJustEnded)
        {
            BList<HivePlayerData> playerDatas = Factory<BList<HivePlayerData>>.Create(GameData.Players.Count);
            for (int i = 0; i < GameData.Players.Count; i++)
            {
                IPlayer<HivePlayerData> hivePlayer = GameData.Players[i];
                playerDatas.Add(hivePlayer.Data);
            }
            GameOutcome outcome = CheckIsGameOver(GameData.Board, playerDatas, GameData.NumRepeatedPositions);
            playerDatas.Dispose();
            return outcome;
        }

        /// <summary>
        /// Returns null while the game goes on. Rules apply in order. With at least seven pieces on
        /// the board, one surrounded queen loses and the other army wins, and both surrounded is a
        /// tie. Otherwise, if every player's last move was an automatic pass, the game is a tie.
        /// Otherwise, if the repeat count has reached the threshold, it is also a tie.
        /// </summary>
        public static GameOutcome CheckIsGameOver(HiveBoard board, IReadOnlyList<HivePlayerData> playerDatas, int numRepeatedPositions)
        {
            ZeroSumGameOutcome outcome = null;
            // With fewer pieces on the board the queen search is skipped entirely.
            const int MINIMUM_PIECE_COUNT_TO_CHECK_FOR_WIN = 7;

            if (board.NumPieces >= MINIMUM_PIECE_COUNT_TO_CHECK_FOR_WIN)
            {
                bool whiteQueenSurrounded = false;
                bool blackQueenSurrounded = false;
                if (board.QueenHasBeenPlaced(HivePlayerArmyType.White) || board.QueenHasBeenPlaced(HivePlayerArmyType.Black))
                {
                    BoardCoord2D blackQueenCoords = null;
                    BoardCoord2D whiteQueenCoords = null;
                    // Scans every occupant of every space, including pieces buried in stacks; if a
                    // color had several queens, the last one found in dictionary order would be
                    // used.
                    foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in board.SpacesDict)
                    {
                        HiveSpace space = kvp.Value;
                        for (int j = 0; j < space.Occupants.Count; j++)
                        {
                            IHiveGamePiece piece = (IHiveGamePiece)space.Occupants[j];

                            if (piece.PieceType == HiveGamePieceType.Queen)
                            {
                                // Any owner other than White is treated as Black.
                                if (piece.Owner == HivePlayerArmyType.White)
                                    whiteQueenCoords = space.Coord;
                                else
                                    blackQueenCoords = space.Coord;
                            }
                        }
                    }

                    // A queen not yet on the board has null coordinates and counts as not
                    // surrounded.
                    whiteQueenSurrounded = whiteQueenCoords != null && board.CoordsAreSurrounded(whiteQueenCoords);
                    blackQueenSurrounded = blackQueenCoords != null && board.CoordsAreSurrounded(blackQueenCoords);
                }

                if (whiteQueenSurrounded || blackQueenSurrounded)
                {
                    if (whiteQueenSurrounded && blackQueenSurrounded)
                    {
                        outcome = new ZeroSumGameOutcome();
                        outcome.RecordResult(HivePlayerArmyType.White, ZeroSumGameOutcome.Result.Tie);
                        outcome.RecordResult(HivePlayerArmyType.Black, ZeroSumGameOutcome.Result.Tie);
                    }
                    else
                    {
                        outcome = new ZeroSumGameOutcome();
                        outcome.RecordResult(HivePlayerArmyType.White, (whiteQueenSurrounded ? ZeroSumGameOutcome.Result.Loss : ZeroSumGameOutcome.Result.Win));
                        outcome.RecordResult(HivePlayerArmyType.Black, (blackQueenSurrounded ? ZeroSumGameOutcome.Result.Loss : ZeroSumGameOutcome.Result.Win));
                    }
                }
            }

            if (outcome == null)
            {
                bool allPlayersHavePassed = true;
                // An empty player list leaves the flag true and produces a tie.
                for (int i = 0; i < playerDatas.Count; i++)
                {
                    HivePlayerData data = playerDatas[i];
                    if (!data.LastMoveWasAutomaticallyPassed)
                    {
                        allPlayersHavePassed = false;
                        break;
                    }
                }
                if (allPlayersHavePassed)
                {
                    outcome = new ZeroSumGameOutcome();
                    outcome.RecordResult(HivePlayerArmyType.White, ZeroSumGameOutcome.Result.Tie);
                    outcome.RecordResult(HivePlayerArmyType.Black, ZeroSumGameOutcome.Result.Tie);
                }
            }

            if (outcome == null && numRepeatedPositions >= NUM_REPEATED_POSITIONS_TO_FORCE_DRAW)
            {
                outcome = new ZeroSumGameOutcome();
                outcome.RecordResult(HivePlayerArmyType.White, ZeroSumGameOutcome.Result.Tie);
                outcome.RecordResult(HivePlayerArmyType.Black, ZeroSumGameOutcome.Result.Tie);
            }
            return outcome;
        }
        #endregion


        #region StartPlacing, PlayerIsDoneWithTurn, PlacePiece, UnplacePieceInGamespace, PlacePieceInGameSpace

        /// <summary>
        /// Selects the piece to place. On an empty board it is placed at once at
        /// DEFAULT_STARTING_COORDS, with no highlighting. Otherwise legal placements are
        /// highlighted and the player must pick one.
        /// </summary>
        public void StartPlacing(HivePlayerController playerController, IHiveGamePiece piece)
        {
            GameData.SelectedPiece = piece;
            if (GameData.Board.NumPieces == 0)
            {
                AlreVan.GameCommon.Logger.log(LogLevel.Information,
                    "    There are no pieces on the board. Autoplacing " + piece);
                PlacePiece(playerController, DEFAULT_STARTING_COORDS);
            }
            else if (GameData.Board.NumPieces > 0)
            {
                HighlightValidPlacements();
                AlreVan.GameCommon.Logger.log(LogLevel.Information,
                    "    All set up to place " + piece);
            }
        }

        /// <summary>
        /// After the base finishes the turn, clears the selection and cursor and remembers the
        /// player whose turn ended. It then clears input through _game with a fresh GameTime.
        /// </summary>
        public override IPlayer<HivePlayerData> PlayerIsDoneWithTurn()
        {
            IPlayer<HivePlayerData> playerWithTurnOver = base.PlayerIsDoneWithTurn();
            GameData.SelectedPiece = null;
            GameData.Board.CursorEnabled = false;
            _activeHivePlayer = playerWithTurnOver;

            _game.ClearInput(new GameTime());

            return playerWithTurnOver;
        }

        public void konami_CodeEnteredRight(object sender, KonamiCodeEventArgs args)
        {
        }

        public void konami_CodeEnteredWrong(object sender, KonamiCodeEventArgs args)
        {
        }

        /// <summary>
        /// Hides revealed stacks whenever the game unpauses silently.
        /// </summary>
        public override void UnPauseSilently()
        {
            base.UnPauseSilently();

            StopShowingCoveredPieces();
        }

        public void Data_GameOverStateChanged(object sender, EventArgs e)
        {
            StopShowingCoveredPieces();
        }

        public void StartShowingCoveredPieces()
        {
            SetHoverStateForAllHighTiles(true);
        }

        public void StopShowingCoveredPieces()
        {
            SetHoverStateForAllHighTiles(false);
        }

        /// <summary>
        /// Same as StopShowingCoveredPieces but passes instant = true to the board.
        /// </summary>
        public void StopShowingCoveredPiecesInstantly()
        {
            SetHoverStateForAllHighTiles(false, true);
        }

        private void SetHoverStateForAllHighTiles(bool setThemToBeHovered)
        {
            SetHoverStateForAllHighTiles(setThemToBeHovered, false);
        }
        /// <summary>
        /// Sets the flag, then starts or stops revealing each space holding more than one occupant;
        /// single pieces and empty spaces are left alone.
        /// </summary>
        private void SetHoverStateForAllHighTiles(bool setThemToBeHovered, bool instant)
        {
            StacksAreBeingShown = setThemToBeHovered;
            HiveSpace space;
            foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in GameData.Board.SpacesDict)
            {
                space = kvp.Value;
                if (space.NumOccupants > 1)
                {
                    if (setThemToBeHovered)
                    {
                        GameData.Board.StartRevealingStack(space.Occupants, space.Coord, instant);
                    }
                    else
                    {
                        GameData.Board.StopRevealingStack(space.Occupants, space.Coord, instant);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a selected piece. A pooled list with capacity 50 is filled with legal placements,
        /// handed to the board as its possible moves, and disposed right after.
        /// </summary>
        public void HighlightValidPlacements()
        {
            BList<BoardCoord2D> possibleMoves = Factory<BList<BoardCoord2D>>.Create(50);
            GameData.SelectedPiece.GetValidPlacements(GameData.Board, GameData.GameSettings, possibleMoves);
            GameData.Board.SetPossibleMoves(possibleMoves);
            possibleMoves.Dispose();
        }
        #endregion

        #region HighlightValidMovements

        /// <summary>
        /// Needs SelectedPiece and SpaceBeingMovedFrom to be set. It asks the piece for legal
        /// destinations for the active army and hands them to the board. When there are none, it
        /// shows the piece's restriction message if one is known.
        /// </summary>
        public void HighlightValidMovements()
        {
            HivePlayerArmyType myArmyType = GetActivePlayer().Data.PlayerArmyType;
            MovementRestriction restrictionIfNone;
            IReadOnlyList<BoardCoord2D> possibleMoves =
                GameData.SelectedPiece.GetValidMoves(GameData.Board, SpaceBeingMovedFrom, myArmyType, out restrictionIfNone);

            GameData.Board.SetPossibleMoves(possibleMoves);

            // The message shows only if no moves exist and the restriction is a
            // HiveMovementRestriction other than None that has an entry in RESTRICTION_STRINGS;
            // any other restriction stays silent.
            if (possibleMoves.Count == 0 && restrictionIfNone != null && restrictionIfNone != MovementRestriction.None 
                && restrictionIfNone is HiveMovementRestriction && HiveMovementRestriction.RESTRICTION_STRINGS.ContainsKey((HiveMovementRestriction)restrictionIfNone))
            {
                String restrictionMessage = HiveMovementRestriction.RESTRICTION_STRINGS[(HiveMovementRestriction)restrictionIfNone];
                MessageBoxUtil.Notify(restrictionMessage, 4000);
            }
        }
        #endregion

        public void ClearAllHighlights()
        {
            // Passing null clears the board's highlighted moves.
            GameData.Board.SetPossibleMoves(null);
        }

        #region TryToPlacePiece, PlacePiece
        /// <summary>
        /// Places the selected piece only if the cursor is on a highlighted space; otherwise it
        /// just plays the Split sound.
        /// </summary>
        public void TryToPlacePiece(HivePlayerController playerController)
        {
            AlreVan.GameCommon.Logger.log(LogLevel.Information,
                _activeHivePlayer.Data.PlayerArmyType + " trying to place piece " + GameData.SelectedPiece + " at " + GameData.Board.CursorCoords);

            if (GameData.Board.IsPossibleMove(GameData.Board.CursorCoords))
            {
                AlreVan.GameCommon.Logger.log(LogLevel.Information,
                _activeHivePlayer.Data.PlayerArmyType + "    PLACING IS OK. Will place.");

                PlacePiece(playerController, GameData.Board.CursorCoords);
            }
            else
            {
                AlreVan.GameCommon.Logger.log(LogLevel.Information,
                _activeHivePlayer.Data.PlayerArmyType + "    COULD NOT PLACE PIECE THERE.");

                Sound.PlayDirect(HiveSound.Split);
            }

        }

        /// <summary>
        /// Builds a pooled placement ply for the given coordinate and the selected piece's type. It
        /// disables the cursor and clears highlights before the controller enacts the ply, then
        /// disposes the ply. The coordinate is cast, so it must be a BoardCoord2D.
        /// </summary>
        public void PlacePiece(HivePlayerController playerController, IBoardCoord locationToPlacePiece)
        {
            HivePly_Placement placementPly = Factory<HivePly_Placement>.Create((BoardCoord2D)locationToPlacePiece);
            placementPly.PieceTypeToPlace = GameData.SelectedPiece.PieceType;
            GameData.Board.CursorEnabled = false;
            ClearAllHighlights();
            playerController.EnactPly(placementPly);
            placementPly.Dispose();
        }

        /// <summary>
        /// Applies a placement straight to a board and player data: adds the piece, then removes it
        /// from the player's available tiles. It does not check legality.
        /// </summary>
        public static void PlacePieceForData(IBoardCoord locationToPlacePiece, IHiveGamePiece pieceBeingPlaced, 
            IBoard board, HivePlayerData activePlayerData)
        {
            board.AddPiece(locationToPlacePiece, pieceBeingPlaced);
            activePlayerData.RemoveTileFromAvailableTiles(pieceBeingPlaced);
        }
        #endregion

        protected override void EnsureCursorEnabled()
        {//("Space" Here being the game verb, except for the actual cases where it's clearly the noun space on the board.)
            //Sometimes the player is done with their first Space, but they still need to move again. In such cases,
            //the cursor should already be someplace from the previous Space they just did. But sometimes,
            //they are doing a second Space first (e.g. Movement before Placement), in which case the cursor has never been put anywhere.
            //This function prevents a crash by putting the cursor somewhere if it hasn't been put anywhere yet.
            if (GameData.Board.CursorCoords == null)
            {
                // If no space has the active player's piece on top, the cursor stays null after
                // this call.
                SetCursorToOneOfMySpaces();
            }
            if (GameData.Board.CursorEnabled == false)
            {
                GameData.Board.CursorEnabled = true;
            }
        }

        /// <summary>
        /// Puts the cursor on the first space, in dictionary enumeration order, whose top piece
        /// belongs to the active player; pieces buried under an opponent's piece are ignored.
        /// </summary>
        public void SetCursorToOneOfMySpaces()
        {
            HiveSpace space;
            IHiveGamePiece pieceAtTopOfStack;
            foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in GameData.Board.SpacesDict)
            {
                space = kvp.Value;
                pieceAtTopOfStack = space.GetTopOccupant();

                if (pieceAtTopOfStack != null &&
                    pieceAtTopOfStack.Owner == _activeHivePlayer.Data.PlayerArmyType)
                {
                    GameData.Board.SetCursorLocation(space.Coord);
                    break;
                }
            }
        }

        /// <summary>
        /// Does nothing while the cursor is null; this method does not limit the new coordinate.
        /// </summary>
        public void MoveCursorInDirection(HexDirection direction)
        {
            if (GameData.Board.CursorCoords != null)
            {
                BoardCoord2D newCursorCoord = HexSpace.CoordsInDirection(GameData.Board.CursorCoords, direction);
                GameData.Board.SetCursorLocation(newCursorCoord);
            }
        }

        #region SelectPieceAtCursorForMovement
        /// <summary>
        /// Selects the top piece at the cursor and reports whether it has any legal move. The owner
        /// is not compared here; HighlightValidMovements passes the active army to GetValidMoves.
        /// On failure the selection is cleared and the Split sound plays, but SpaceBeingMovedFrom
        /// keeps the space just tried.
        /// </summary>
        public bool SelectPieceAtCursorForMovement()
        {
            bool successful = false;
            HiveSpace space = GameData.Board.GetSpace(GameData.Board.CursorCoords);
            if (space != null && space.NumOccupants > 0)
            {
                IHiveGamePiece piece = space.GetTopOccupant();

                GameData.SelectedPiece = piece;
                SpaceBeingMovedFrom = space;
                HighlightValidMovements();

                if (GameData.Board.HasPossibleMoves())
                {
                    successful = true;
                    GameData.Board.CursorEnabled = true;
                }
                else
                {
                    GameData.SelectedPiece = null;
                }
            }

            if (!successful)
            {
               Sound.PlayDirect(HiveSound.Split);
            }

            return successful;
        }
        #endregion

        #region MovePiece, TryToMovePiece
        /// <summary>
        /// Builds a pooled movement ply from SpaceBeingMovedFrom to the destination. It disables
        /// the cursor and clears highlights before enacting, then disposes the ply.
        /// </summary>
        public void MovePiece(HivePlayerController playerController, BoardCoord2D destinationToMovePieceTo)
        {
            HivePly_Movement movementPly = Factory<HivePly_Movement>.Create(SpaceBeingMovedFrom.Coord, destinationToMovePieceTo);

            GameData.Board.CursorEnabled = false;
            ClearAllHighlights();
            playerController.EnactPly(movementPly);
            movementPly.Dispose();
        }

        /// <summary>
        /// Moves only to a highlighted destination; any other cursor position plays the Split sound
        /// and leaves the selection in place.
        /// </summary>
        public void TryToMovePiece(HivePlayerController playerController)
        {
            AlreVan.GameCommon.Logger.log(LogLevel.Information,
                _activeHivePlayer.Data.PlayerArmyType + " trying to move piece " + GameData.SelectedPiece + " to " + GameData.Board.CursorCoords);

            if (GameData.Board.IsPossibleMove(GameData.Board.CursorCoords))
            {
                MovePiece(playerController, GameData.Board.CursorCoords);
            }
            else
            {
                Sound.PlayDirect(HiveSound.Split);
            }
        }        
        #endregion
        #endregion

        #region SaveAndLoad Stuff
        /// <summary>
        /// Writes the nesting HiveBoardState &gt; Board &gt; Spaces &gt; HexSpace. Each HexSpace
        /// holds its coordinate and a Pieces element with the occupants in list order, and empty
        /// spaces are written too. LoadState, LoadBoard and LoadSpace expect these element names.
        /// </summary>
        public override void WriteState(XmlWriter writer)
        {
            writer.WriteStartElement("HiveBoardState");

                writer.WriteStartElement("Board");

                    writer.WriteStartElement("Spaces");
                    foreach (KeyValuePair<BoardCoord2D, HiveSpace> kvp in GameData.Board.SpacesDict)
                    {
                        HiveSpace space = kvp.Value;

                        writer.WriteStartElement("HexSpace");
                        space.Coord.writeXml(writer);

                        writer.WriteStartElement("Pieces");
                        for (int i = 0; i < space.Occupants.Count; i++)
                        {
                            IHiveGamePiece hiveGamePiece = (IHiveGamePiece)space.Occupants[i];
                            hiveGamePiece.writeXml(writer);
                        }

                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                    writer.WriteEndElement();

                writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Skips the XML declaration and root element, hands a Board element to LoadBoard, and logs
        /// anything else. LoadBoard keeps reading until the reader is exhausted, so nothing after
        /// the board reaches this loop.
        /// </summary>
        protected override void LoadState(XmlReader reader)
        {
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "xml":
                            continue;
                        case "HiveBoardState":
                            continue;
                        case "Board":
                            LoadBoard(reader);
                            continue;
                        default:
                            AlreVan.GameCommon.Logger.log(LogLevel.Error,
                                "While trying to load Hive game state, could not understand node name: " + reader.Name);
                            continue;
                    }
                }
            }
        }

        private void LoadBoard(XmlReader reader)
        {
            // Resets the board first, so loaded pieces replace the current position instead of
            // adding to it.
            GameData.Board.Reset();
            while (reader.Read())
            {
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "Spaces":
                            // Calls LoadSpace for each start node until the closing Spaces
                            // element; end elements between spaces are stepped over one read at a
                            // time.
                            while (!reader.EOF && (reader.NodeType != XmlNodeType.EndElement || reader.Name != "Spaces"))
                            {
                                if (reader.NodeType != XmlNodeType.EndElement)
                                {
                                    LoadSpace(reader);
                                }
                                else
                                {
                                    reader.Read();
                                }
                            }
                            break;
                        default:
                            AlreVan.GameCommon.Logger.log(LogLevel.Error,
                                "While trying to load Hive board, could not understand node name: " + reader.Name);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Used by StartPlacing as the spot for the first piece on an empty board.
        /// </summary>
        public static BoardCoord2D DEFAULT_STARTING_COORDS = BoardCoord2D.Get(0, 0);

        private void LoadSpace(XmlReader reader)
        {
            // A space with no BoardCoord2D element before its Pieces puts its pieces at (0, 0).
            BoardCoord2D coordInfo = BoardCoord2D.Get(0, 0);

            while (reader.Read() && (reader.NodeType != XmlNodeType.EndElement || reader.Name != "HexSpace"))
            {
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        case "HexSpace":
                            continue;
                        case "BoardCoord2D":
                            coordInfo = BoardCoord2D.loadXml(reader);
                            continue;
                        case "Pieces":
                            // Steps into the first child of Pieces. The loop then stops only at an
                            // end element, so each HiveGamePiece.loadXml call must advance the
                            // reader past one whole piece.
                            reader.Read();

                            while (reader.NodeType != XmlNodeType.EndElement)
                            {
                                IHiveGamePiece hiveGamePiece = HiveGamePiece.loadXml(reader);
                                GameData.Board.AddPiece(coordInfo, hiveGamePiece);
                            }
                            break;
                        default:
                            AlreVan.GameCommon.Logger.log(LogLevel.Error,
                                "While trying to load a HexSpace on a Hive board, could not understand node name: " + reader.Name);
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
