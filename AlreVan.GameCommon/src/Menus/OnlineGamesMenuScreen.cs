using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;

using AlreVan.GameCommon.Screens;

namespace AlreVan.GameCommon.Menus
{
    /// <summary>
    /// Base class for screens that are used when you're doing online multiplayer
    /// matchmaking.  Will help you search for LIVE games, create LIVE games, and
    /// complete the matchmaking process and create a NetworkSession.
    /// </summary>
    /// <typeparam name="TGameData">Your game's data type.</typeparam>
    /// <typeparam name="TGameSettings">Your game's settings type.</typeparam>
    /// <typeparam name="TPlayerData">Your game's player data type.</typeparam>
    public abstract class OnlineGamesMenuScreen<TGameData, TGameSettings, TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        #region Constants
        /// <summary>
        /// At most this many games are listed; the loop that fills the games list stops once the
        /// list reaches this count.
        /// </summary>
        protected const int MAX_GAMES_TO_LIST = 10;
        protected const int HEADER_HEIGHT = 250;
        protected const int VERTICAL_PADDING_ABOVE_LEGEND = 25;
        /// <summary>
        /// Each of the two menus takes this percent of the safe-area width, leaving the remaining 2
        /// percent split into three equal gaps.
        /// </summary>
        protected const int MENU_WIDTH_PERCENT = 49;
        #endregion

        #region Constructors
        /// <summary>
        /// Convenience overload that returns to the main menu when backing out.
        /// </summary>
        public OnlineGamesMenuScreen(Game<TGameData, TGameSettings, TPlayerData> game, String backgroundImage, String backgroundMusic, ScreenIdentifier nextScreenIdentifier)
            : this(game, backgroundImage, backgroundMusic, ScreenIdentifier.MainMenu, nextScreenIdentifier)
        { }
        public OnlineGamesMenuScreen(Game<TGameData, TGameSettings, TPlayerData> game, String backgroundImage, String backgroundMusic,
            ScreenIdentifier previousScreen, ScreenIdentifier nextScreen)
            : base(game, backgroundImage, backgroundMusic)
        {
            // Defaults to player one until SetLogicalGamerInControl says otherwise; all input in
            // Update is read from this gamer's pad.
            _logicalGamerInControl = LogicalGamerIndex.One;

            _previousScreenIdentifier = previousScreen;
            _nextScreenIdentifier = nextScreen;

            // Menu Screen Layer
            menuLayer = new TextMenuScreenLayer(this);
            AddLayer(menuLayer);

            // Games List Screen Layer
            gamesListLayer = new TextMenuScreenLayer(this);
            gamesListLayer.BorderColor = Color.Lime;

            AddLayer(gamesListLayer);

            // Layers are added before GamesListHasFocus is set, because that setter calls
            // SetLegend and ResyncHighlights, which use these layers.
            legendScreenLayer = new LegendScreenLayer(this, true);
            AddLayer(legendScreenLayer);


            // Assigned through the property, not the field, so the legend and highlights are set
            // up to match the main menu having focus.
            GamesListHasFocus = false;

            SetUpMenuOptions();

            // Selects the first option only when there is one, so the menu never starts with an
            // index past the end.
            if (menuLayer.OptionsCount > 0)
                menuLayer.SelectedOptionIndex = 0;

            // Initialize default runtime data values.
            _gameSearch = null;
            _defaultNetworkSessionType = NetworkSessionType.PlayerMatch;
            _defaultMaxLocalPlayers = 1;
            _defaultNetworkSessionProperties = new NetworkSessionProperties();
            // Search filter used by every RefreshGamesList call made without arguments; property
            // slot 0 must hold 2 for a session to match.
            _defaultNetworkSessionProperties[0] = 2; // this sets the first property to the value 2
        }
        #endregion

        #region Properties
        public bool GamesListHasFocus
        {
            get { return _gamesListHasFocus; }
            set
            {
                _gamesListHasFocus = value;
                // Guards the setter during construction, before the legend layer exists.
                if (legendScreenLayer != null)
                    SetLegend(GamesListHasFocus);
                ResyncHighlights();
            }
        }
        #endregion

        #region Runtime Data
        // Keep track of who pressed Start to get into the menu system
        LogicalGamerIndex _logicalGamerInControl;

        // Keep track of which screen is previous to this online games menu.
        private ScreenIdentifier _previousScreenIdentifier;
        private ScreenIdentifier _nextScreenIdentifier;

        TextMenuScreenLayer menuLayer;
        TextMenuScreenLayer gamesListLayer;
        LegendScreenLayer legendScreenLayer;
        #endregion

        #region Abstract Methods
        /// <summary>
        /// Create the game
        /// </summary>
        /// <param name="quickCreateWithNoGui">
        /// set to true when creating a game when exceptions occur and there is also no GUI available.
        /// You may want to replace your code that creates an actual game with a no-GUI version.
        /// </param>
        protected abstract void CreateGame(bool quickCreateWithNoGui);
        #endregion

        #region Public Methods
        /// <summary>
        /// Sets which logical gamer controls this menu.
        /// </summary>
        public void SetLogicalGamerInControl(LogicalGamerIndex logicalGamerIndex)
        {
            _logicalGamerInControl = logicalGamerIndex;
        }

        /// <summary>
        /// Sets the screen to return to when backing out of this menu.
        /// </summary>
        public void SetPreviousScreen(ScreenIdentifier previousScreenIdentifier)
        {
            _previousScreenIdentifier = previousScreenIdentifier;
        }

        /// <summary>
        /// Sets the screen to go to once a game has been joined.
        /// </summary>
        public void SetNextScreen(ScreenIdentifier nextScreenIdentifier)
        {
            _nextScreenIdentifier = nextScreenIdentifier;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Setup menu options.
        /// </summary>
        protected void SetUpMenuOptions()
        {
            // The order of options here sets their indices, which Up and Down move through.
            menuLayer.CreateOption("Quick Match", QuickMatch, Enabled);

            menuLayer.CreateOption("Join Existing Game", SelectGameToJoin, Enabled);

            menuLayer.CreateOption("Create New Game", StartCreateGame, Enabled);

            menuLayer.RecalculateOptionHeights();
        }

        /// <summary>
        /// Initiate a quick match.
        /// </summary>
        protected void QuickMatch()
        {
            // Replaces the games list with disabled status lines so nothing in it can be chosen
            // while joining.
            gamesListLayer.Clear(); // Clear while we join the match
            gamesListLayer.CreateOption("JOINING MATCH", null, false);
            gamesListLayer.CreateOption("Please wait...", null, false);
            gamesListLayer.RecalculateOptionHeights();

            // Force a draw of the screen to display what's happening.
            Draw(new GameTime());
            // Present is called right after Draw because the join below blocks and no normal frame
            // is drawn until it returns.
            GraphicsDevice.Present(); // We will be blocking code execution awaiting server responses,
                                      // so make sure we update the screen to display "JOINING MATCH".

            Sound.PlayDirect(HiveSound.Quick_Match);

            // In case a previous game search has already completed, ensure we've cleaned up safely.
            WaitForSearchToComplete();

            // Once a join succeeds the loop stops, so only one session is ever joined.
            bool foundGame = false;

            // Iterate through the network sessions in the session collection
            // and join the first session that has not reached its public
            // gamer slot limit.
            if (_availableSessions != null
                && !_availableSessions.IsDisposed)
            {
                // Sessions are tried in collection order, and a failed join moves on to the next
                // session with a free public slot.
                for (int i = 0; i < _availableSessions.Count && !foundGame; i++)
                {
                    if (_availableSessions[i].OpenPublicGamerSlots > 0)
                    {
                        try
                        {
                            // The session is joined synchronously, so this call blocks the game
                            // loop until the server answers.
                            Game.Controller.NetworkSession = NetworkSession.Join(_availableSessions[i]);
                            Game.Controller.HookNetworkSessionEvents();
                            Game.Data.NextScreenIdentifier = _nextScreenIdentifier;
                            foundGame = true;
                        }
                        catch (Exception x)
                        {
                            // The session in the list may have already ended by the time we try
                            // to join it.  We can only find out by executing the code though.
                            // Catch this exception and try to create the game.
                            if (x is NetworkException || x is InvalidOperationException)
                            {
                                // Only network and invalid-operation failures are handled here, as
                                // a session that has already ended; any other exception is
                                // rethrown.
                                Logger.log(LogLevel.WARNING, "Caught exception in " +
                                    MethodBase.GetCurrentMethod().Name + ": " + x);

                                Game.Controller.NetworkSession = null; // disconnect from the old network session.
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                }
            }
            // If we didn't find a game to join, create one instead.
            if (!foundGame)
            {
                // With no joinable session found, or none listed, a game is created in no-GUI
                // mode, as the parameter documents.
                CreateGame(true);
            }
        }

        /// <summary>
        /// Initiate a game search by selecting the Games List Menu Screen Layer.
        /// </summary>
        protected void SelectGameToJoin()
        {
            ToggleActiveMenu();
        }

        /// <summary>
        /// Switches focus to the other menu.
        /// </summary>
        protected void ToggleActiveMenu()
        {
            GamesListHasFocus = !GamesListHasFocus;
        }

        /// <summary>
        /// Join the game that is selected in the games list.
        /// </summary>
        protected void JoinGame()
        {
            // Please select a game from the list!
            if (gamesListLayer.SelectedOptionIndex >= 0)
            {
                // The list holds only sessions with open slots, in collection order, so the
                // selected index counts among those sessions, not among all of them.
                AvailableNetworkSession selectedSession = _availableSessions.Where(s => s.OpenPublicGamerSlots > 0).ElementAt(gamesListLayer.SelectedOptionIndex);
                if (selectedSession.OpenPublicGamerSlots > 0)
                {
                    try
                    {
                        Game.Controller.NetworkSession = NetworkSession.Join(selectedSession);
                        Game.Controller.HookNetworkSessionEvents();

                        Game.Data.NextScreenIdentifier = _nextScreenIdentifier;
                    }
                    catch (Exception x) when (x is NetworkException || x is InvalidOperationException)
                    {
                        Logger.log(LogLevel.WARNING, "Caught exception in " +
                            MethodBase.GetCurrentMethod().Name + ": " + x);

                        // As in QuickMatch, a session that ended before the join fails with a
                        // network or invalid-operation error; other failures reach the caller.
                        MessageBoxUtil.Notify("Error while trying to join the game.\n\n" +
                            "It appears something is wrong with your internet connection.");

                        Game.Controller.NetworkSession = null; // disconnect from the old network session.
                    }
                }
                else
                {
                    MessageBoxUtil.Notify("That game has filled up while you were looking over the list.\n\nRefreshing games list...");
                    // The stale entry stays selected until the new search finishes and rebuilds
                    // the list.
                    RefreshGamesList();
                }
            }
            else
            {
                MessageBoxUtil.Notify("Please select a game from the list on the right.");
            }
        }

        /// <summary>
        /// Check to make sure we're not in the middle of polling the server for
        /// a list of games.
        /// </summary>

        private void StartCreateGame()
        {
            // A game is not created while a search is still running on the network. The user is
            // asked to wait instead of the search being cancelled.
            if (_gameSearch != null &&
                !_gameSearch.IsCompleted)
            {
                MessageBoxUtil.Notify("Games list is using the network.\n\n" +
                     "Please wait until the games list finishes loading.");
                return;
            }
            else
            {
                CreateGame();
            }
        }

        /// <summary>
        /// Create a new game.
        /// </summary>
        protected virtual void CreateGame()
        {
            // Manual creation goes through the GUI path, so quickCreateWithNoGui is false.
            CreateGame(false);
        }
        #endregion

        #region Online Session Management
        // Search handle variable
        private IAsyncResult _gameSearch;

        // Runtime data members
        NetworkSessionType _defaultNetworkSessionType;
        int _defaultMaxLocalPlayers;
        NetworkSessionProperties _defaultNetworkSessionProperties;
        bool _gamesListHasFocus; // which menu comes up when we pick "join game"

        // Active and available network sessions
        AvailableNetworkSessionCollection _availableSessions;

        /// <summary>
        /// Shows the legend for the main menu.
        /// </summary>
        private void SetLegend()
        {
            SetLegend(false);
        }

        /// <summary>
        /// Shows the button legend, naming the A button "Join" when the games list has focus.
        /// </summary>
        private void SetLegend(bool doesJoin)
        {
            legendScreenLayer.ClearEntries();
            if (doesJoin)
                legendScreenLayer.AddLegendEntry(Buttons.A, "Join");
            else
                legendScreenLayer.AddLegendEntry(Buttons.A, "Select");
            legendScreenLayer.AddLegendEntry(Buttons.B, "Back");
            legendScreenLayer.AddLegendEntry(Buttons.Y, "Refresh Games List");
        }

        /// <summary>
        /// Find LIVE games available to join and list them in the Games List on the right.
        /// </summary>
        private void RefreshGamesList()
        {
            RefreshGamesList(_defaultNetworkSessionType, _defaultMaxLocalPlayers, _defaultNetworkSessionProperties);
        }

        /// <summary>
        /// Selects the default game for the games list.
        /// </summary>
        private void SelectDefaultGameFromList()
        {
            // Clamps a selection left past the end by a shorter list back onto the last enabled
            // entry, or clears it when nothing is enabled.
            if (gamesListLayer.SelectedOptionIndex >= gamesListLayer.EnabledOptionsCount)
            {
                if (gamesListLayer.EnabledOptionsCount == 0)
                    gamesListLayer.ClearSelectedOptionIndex();
                else
                    gamesListLayer.SelectedOptionIndex = gamesListLayer.EnabledOptionsCount - 1;
            }
            // Picks the first entry when entries exist but nothing is selected.
            if (gamesListLayer.EnabledOptionsCount > 0 && gamesListLayer.SelectedOptionIndex < 0)
                gamesListLayer.SelectedOptionIndex = 0;
        }

        /// <summary>
        /// Keeps the hover highlight only on the menu that has focus. The lime border shows when
        /// the games list has focus but no option is selected.
        /// </summary>
        private void ResyncHighlights()
        {
            if (GamesListHasFocus)
            {
                SelectDefaultGameFromList();
                menuLayer.UnhoverCurrentOption();
                gamesListLayer.HoverCurrentOption();
                gamesListLayer.DrawBorder = gamesListLayer.GetSelectedOption() == null;
            }
            else
            {
                menuLayer.HoverCurrentOption();
                gamesListLayer.UnhoverCurrentOption();
                gamesListLayer.DrawBorder = false;
            }
        }

        /// <summary>
        /// Find LIVE games available to join and list them in the Games List on the right.
        /// </summary>
        /// <param name="networkSessionType">The type of network session that should be searched for.</param>
        /// <param name="maxLocalGamers">The maximum number of local players that 
        /// can be in any network session we find.</param>
        /// <param name="searchProperties">
        /// The NetworkSessionProperties to search for.
        /// Each index in the array holds an integer property value.
        /// </param>
        private void RefreshGamesList
            (NetworkSessionType networkSessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            // If there is already a pending search, just return.
            if (_gameSearch != null && !_gameSearch.IsCompleted)
            {
                // Let the user know we're still processing the last games list request.
                MessageBoxUtil.Notify("Game search in progress...");
                return;
            }

            // Clearing the list before the new search leaves only the "Looking for games" line
            // until the callback fills it.
            gamesListLayer.Clear();

            gamesListLayer.CreateOption("Looking for games...", null, false);
            gamesListLayer.RecalculateOptionHeights();
            ResyncHighlights();
            
            // Dispose the old current session if there is one.
            if (GameBase.HighscoresNetworking.CurrentSession() != null
                && !GameBase.HighscoresNetworking.CurrentSession().IsDisposed)
            {
                GameBase.HighscoresNetworking.Dispose();
            }

            // Start the session searching process.
            _gameSearch = NetworkSession.BeginFind(networkSessionType,
                new List<SignedInGamer> { LogicalGamer.GetSignedInGamer(LogicalGamerIndex.One) },
                searchProperties,
                EndRefreshGamesList,
                null);
        }

        /// <summary>
        /// Callback that the session searching process calls when complete.
        /// </summary>
        private void EndRefreshGamesList(IAsyncResult result)
        {
            // The outer handler covers the whole callback, so a privilege failure from EndFind
            // shows a sign-in message in the list.
            try
            {
                // If there is no active game search happening, then just return.  There is nothing for us to clean up.
                if (_gameSearch != null && _gameSearch.IsCompleted)
                {
                    // Search process is complete. Clear out the list box.
                    gamesListLayer.Clear();

                    // Clean up N/W session in case it doesn't get disposed when overwritten.
                    if (GameBase.HighscoresNetworking.CurrentSession() != null
                        && !GameBase.HighscoresNetworking.CurrentSession().IsDisposed)
                    {
                        GameBase.HighscoresNetworking.Dispose();
                    }

                    // Get a collection of the sessions found
                    try
                    {
                        // EndFind may throw InvalidOperationException; the handler below then
                        // starts a fresh search.
                        // The sessions of the previous search are released before being replaced.
                        if (_availableSessions != null && !_availableSessions.IsDisposed)
                            _availableSessions.Dispose();
                        _availableSessions = NetworkSession.EndFind(result);

                        // Check to see if we got any sessions.
                        if (_availableSessions != null)
                        {
                            // Did our search find any sessions?
                            if (_availableSessions.Count == 0)
                            {
                                // No sessions were found.
                                gamesListLayer.CreateOption("[No games found.]", null, false);
                                gamesListLayer.CreateOption("[Press 'Y' to look again]", null, false);
                                gamesListLayer.RecalculateOptionHeights();
                            }
                            else
                            {
                                // Add sessions to the list box.
                                foreach (AvailableNetworkSession availableSession in _availableSessions)
                                {
                                    // Only add if there are open player slots.
                                    if (availableSession.OpenPublicGamerSlots > 0)
                                    {
                                        // Only sessions with open slots become entries, and each
                                        // entry calls JoinGame, which reads the selected index.
                                        gamesListLayer.CreateOption(availableSession.HostGamertag, JoinGame, true);
                                    }
                                    // Only add up to 10 sessions so as not to fill the list
                                    if (gamesListLayer.OptionsCount >= MAX_GAMES_TO_LIST)
                                    {
                                        break;
                                    }
                                }
                                gamesListLayer.RecalculateOptionHeights();
                            }
                            // Run after the list is rebuilt, so a selection index from the old
                            // list is clamped to the new entry count.
                            ResyncHighlights();

                            // End the search process.
                            _gameSearch = null;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Drop the stale session list and start a new search.
                        _availableSessions = null;

                        // The failed search result is already completed, so the guard in
                        // RefreshGamesList lets a new search start at once.
                        RefreshGamesList();
                    }
                }
            }
            catch (GamerPrivilegeException x)
            {
                Logger.log(LogLevel.INFO, "GamerPrivilegeException caught:");
                Logger.log(LogLevel.INFO, x.Message);

                // Search process is complete. Clear out the list box.
                gamesListLayer.Clear();

                gamesListLayer.CreateOption("[Must sign into LIVE to find games.]", null, false);
                gamesListLayer.RecalculateOptionHeights();
            }
        }
        #endregion

        #region Screen Management
        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();
            SetLegend();

            Rectangle safeArea = MotiveUtil.GetTitleSafeArea_WithWindowsScaling();

            // Example: a safe area 1000 wide gives menuWidth 490 and horizontalPadding round(20/3)
            // = 7. Both menus then fit with three equal gaps.
            int menuWidth = (int)Math.Round(safeArea.Width * (MENU_WIDTH_PERCENT / 100.0));
            int horizontalPadding = (int)Math.Round((double)(safeArea.Width - 2 * menuWidth) / 3);

            // The height runs from the header down to just above the legend. This relies on the
            // legend layer's bounds being set by the time this runs.
            Rectangle leftMenuRectangle = new Rectangle(safeArea.X + horizontalPadding, HEADER_HEIGHT,
                menuWidth,
                legendScreenLayer.GetBoundingRectangle().Y - HEADER_HEIGHT - VERTICAL_PADDING_ABOVE_LEGEND
                );

            Rectangle rightMenuRectangle = new Rectangle(safeArea.X + horizontalPadding + menuWidth + horizontalPadding, HEADER_HEIGHT, menuWidth,
                legendScreenLayer.GetBoundingRectangle().Y - HEADER_HEIGHT - VERTICAL_PADDING_ABOVE_LEGEND
                );

            menuLayer.SetOptionViewingArea(leftMenuRectangle);
            gamesListLayer.SetOptionViewingArea(rightMenuRectangle);
        }
        /// <summary>
        /// Called when the screen becomes visible or invisible. If the screen becomes
        /// visible, it lists network sessions that are active on LIVE. The presence mode
        /// of the signed in gamers is also updated.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            // Runs on both show and hide. Any pending search is finished and the old session list
            // disposed either way, so no search or list from an earlier visit survives.
            base.OnVisibleChanged(sender, args);

            // Check to see if there's an active game search(e.g. they hit start while the list was loading)
            WaitForSearchToComplete();

            // Dispose of any N/W session.
            if (_availableSessions != null && !_availableSessions.IsDisposed)
            {
                // The field still points at the disposed collection, which is why the checks
                // elsewhere test IsDisposed.
                _availableSessions.Dispose();
            }

            if (Visible)
            {
                // Update the presence mode for all local gamers to display in the match making lobby.
                foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                {
                    // Set rich presence for setting up a match
                    signedInGamer.Presence.PresenceMode = GamerPresenceMode.SettingUpMatch;
                }

                // A new search starts every time the screen is shown.
                RefreshGamesList();
            }
        }

        /// <summary>
        /// Gets called while transitioning the screen to make sure that there is no active
        /// game search happening before switching screens.  If there is, it will safely complete
        /// the operation.
        /// </summary>
        private void WaitForSearchToComplete()
        {
            // EndFind blocks until the pending search finishes. Any exception is logged and
            // ignored, so leaving the screen is never stopped by a failed search.
            IDisposable session = null;

            // Check to see if there's an active game search (e.g. they hit start while the list was loading)
            if (_gameSearch != null)
            {
                try
                {
                    session = NetworkSession.EndFind(_gameSearch);
                }
                catch (Exception x)
                {
                    Logger.log(LogLevel.INFO, "Swallowing EndFind exception: " + x);
                }
                // Cleared before the dispose, so EndRefreshGamesList sees no tracked search and
                // leaves the list alone.
                _gameSearch = null;

                // End the search process.
                if (session != null)
                {
                    session.Dispose();
                }
            }
        }
        #endregion

        #region Handle Input
        /// <summary>
        /// Handle inputs to let the user pick from the menu options.
        /// </summary>
        /// <param name="gameTime">helps us find out how much time has passed.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Handle polling for our input and handling the transitions between screens.
            if (!GuideUtil.IsVisible)
            {

                #region Handle Xbox 360 ControllerPlayer Input
                // Go backwards
                if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.B) ||
                     InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.Back))
                {
                    Game.Data.NextScreenIdentifier = _previousScreenIdentifier;
                    Sound.PlayDirect(HiveSound.Menu_Click);
                }
                //Refresh Games List Using BUTTON: Y
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.Y))
                {
                    RefreshGamesList();
                }

                // Pressing down or up moves the selection in the menu that has focus.
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.DPadDown) ||
                    InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.LeftThumbstickDown))
                {
                    if (GamesListHasFocus)
                    {
                        // The index may go past either end here. ResyncHighlights clamps it only
                        // when focus changes or the list is rebuilt.
                        gamesListLayer.SelectedOptionIndex++;
                    }
                    else
                    {
                        menuLayer.SelectedOptionIndex++;

                    }
                }
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.DPadUp) ||
                    InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.LeftThumbstickUp))
                {
                    if (GamesListHasFocus)
                    {
                        gamesListLayer.SelectedOptionIndex--;
                    }
                    else
                    {
                        menuLayer.SelectedOptionIndex--;
                    }
                }
                // switch between the menus
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.DPadLeft)
                    || InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.LeftThumbstickLeft)
                    || InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.DPadRight)
                    || InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.LeftThumbstickRight)
                    )
                {
                    ToggleActiveMenu();
                }
                // select an option
                else if (InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.A) ||
                    InputHelper.GamePads[LogicalGamer.GetPlayerIndex(_logicalGamerInControl)].WasPressed(Buttons.Start))
                {
                    if (GamesListHasFocus)
                    {
                        // A negative index means nothing is selected. The message depends on
                        // whether the list has entries at all.
                        if (gamesListLayer.SelectedOptionIndex >= 0)
                        {
                            gamesListLayer.ChooseOption(gamesListLayer.SelectedOptionIndex);
                        }
                        else if (gamesListLayer.OptionsCount > 0)
                        {
                            MessageBoxUtil.Notify("Please use up/down to choose which game you would like to join.");
                        }
                        else
                        {
                            MessageBoxUtil.Notify("There are no games to join!\n\nTry creating a game that other players can join.");
                        }
                    }
                    else
                    {
                        menuLayer.ChooseOption(menuLayer.SelectedOptionIndex);
                    }
                }
                #endregion
            }
        }
        #endregion
    }
}
