#region File description
//-----------------------------------------------------------------------------
// Game.cs
//-----------------------------------------------------------------------------
#endregion
using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework.Input;
using Highscores2;
using AlreVan.GameCommon.SplashScreens;
using AlreVan.GameCommon.Screens;
using AlreVan.GameCommon.FakeNunit;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// This class is the core of a typical XNA game.  It manages the core game loop, brings together resources, and manages multiple Screens.
    /// You should not need to add much to your project of type <see cref="StartupUtilities.Game"/> as it is already designed.  The functionality
    /// of the game is largely delegated to the classes it creates.  To learn more see the sample guides.
    /// <para />
    /// This class is sealed for protection against derived class bugs and the need to have it managed by a <see cref="StartupUtilities.Controller"/> class
    /// you instantiate.
    /// </summary>
    public sealed class Game<TGameData, TGameSettings, TPlayerData> : Microsoft.Xna.Framework.Game, IGame<TGameData, TGameSettings, TPlayerData>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        /// <summary>
        /// Hook that allows us to pop up a test "frame-rate-counter" if we're in the debug
        /// mode.
        /// </summary>
        public FrameRateCounter FrameRateCounter { get; private set; }

        /// <summary>
        /// Simple class that wraps Guide.BeginShowNessageBox so that it can be called synchronously. This puts the
        /// responsibility of only calling this at the correct times, but it provides safety rails to make sure we call
        /// Guide.EndShowMessageBox() when we're done, no matter what else occurs.
        /// </summary>
        public MessageBoxUtil MessageBoxUtil { get; private set; }

        private GraphicsDeviceManager graphics;
        /// <summary>
        /// Window size is saved when entering full screen and restored when leaving it. It starts
        /// at 1280x720, so leaving full screen before anything was saved still has a size.
        /// </summary>
        private int previousWindowWidth;
        private int previousWindowHeight;
        InputHelper InputHelper;

        /// <summary>
        /// Controller for game settings
        /// </summary>
        public static Settings Settings = new Settings();

        /// <summary>
        /// Controller for gamepad vibration "rumble" force feedback
        /// </summary>
        public static Rumble RumbleManager = new Rumble();

        /// <summary>
        /// The id string of the current screen
        /// </summary>
        public ScreenIdentifier CurrentScreenIdentifier;

        /// <summary>
        /// Map between all screens and their corresponding screen names
        /// </summary>
        Dictionary<ScreenIdentifier, IScreen> AllScreens;

        /// <summary>
        /// Data model instance of the game.  This contains the domain model and all persistent systems.
        /// </summary>
        private TGameData data;
        /// <summary>
        /// Three views of the same data field. The typed property and both explicit interface
        /// members return it.
        /// </summary>
        IGameData<TGameSettings, TPlayerData> IGame<TGameSettings, TPlayerData>.Data { get { return this.Data; } }
        public TGameData Data { get { return this.data; } }
        IGameData IGame.Data { get { return data; } }

        /// <summary>
        /// Controller instance of the game.  This contains the game loop state machine and any controlling behavior.
        /// </summary>
        private IGameController<TGameData, TGameSettings, TPlayerData> _controller;
        public IGameController<TGameData, TGameSettings, TPlayerData> Controller
        {
            get { return _controller; }
            private set { _controller = value; }
        }
        IGameController IGame.Controller { get { return _controller; } }

        /// <summary>
        //Logical display dimensions.  This will change with the window size.
        /// </summary>
        public int DisplayWidth { get; private set; }
        public int DisplayHeight { get; private set; }
        public Microsoft.Xna.Framework.GamerServices.AvatarDescription randomAvatarDescription;
        public Microsoft.Xna.Framework.GamerServices.AvatarRenderer avatarRenderer;
        public Microsoft.Xna.Framework.GamerServices.AvatarAnimation avatarAnimation_Celebrate;

        public Game(GameController<TGameData,TGameSettings,TPlayerData> Controller)
        {
            previousWindowWidth = 1280;
            previousWindowHeight = 720;

            this.data = new TGameData();

            // Order matters here. The controller gets GameData before LoadSettings runs, and the
            // controller is only registered as the IGameController service after that.
            Controller.GameData = this.Data;
            this.Controller = Controller;
            Controller.LoadSettings();        //hook up the settings.

            //Add the Services to the game
            this.Services.AddService(typeof(IGameController), this.Controller);

            //Open a debug log 
            Logger.open();

            //Set the root content path.  Since we have most content files in here we'll leave this alone.
            Content.RootDirectory = "Content";
            MotiveUtil.SetContentManager(Content);

            //Setup the graphics device and set it up for HDTV
            graphics = new GraphicsDeviceManager(this);
            // Reset also fires on window resizes and full-screen toggles. The handler refreshes
            // the display size and resizes every screen.
            this.graphics.DeviceReset += new EventHandler<EventArgs>(OnGraphicsComponentDeviceReset);
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            // This requests multisampling; the sample count itself is set to 16 in
            // graphics_PreparingDeviceSettings.
            graphics.PreferMultiSampling = true;
            // The logical display size starts at the preferred 1280x720 and is replaced from the
            // viewport after each device reset.
            this.DisplayWidth = 1280;
            this.DisplayHeight = 720;

            //Setup a handler to set up level of anti-aliasing.
            graphics.PreparingDeviceSettings += new EventHandler<PreparingDeviceSettingsEventArgs>(graphics_PreparingDeviceSettings);


            //Make the window resizable
            Window.AllowUserResizing = true;
            // DesktopGL resizes the back buffer without a DeviceReset, so resizes take the same path.
            Window.ClientSizeChanged += OnGraphicsComponentDeviceReset;

            //Add in the input helper so we can update it first
            InputHelper = new InputHelper(this);
            // The lowest UpdateOrder updates first, so input is current before any screen or other
            // component reads it in the same frame.
            InputHelper.UpdateOrder = Int32.MinValue;
            Components.Add(InputHelper);
            // These singletons keep the default UpdateOrder, so they update after InputHelper.
            Components.Add(PersistentKeyValueStore.CreateSingleton(this));
            Components.Add(MessageBoxUtil.CreateSingleton(this));
            Components.Add(OnScreenDebugger.CreateSingleton(this));
            Components.Add(new KiloWatt.Runtime.Support.ThreadPoolComponent(this));
        }

        #region Device setup: turns on multisampling.
        /// <summary>
        /// A hack that allows us to set up the graphics device itself.  We can switch on/off antialiasing and other rendering
        /// quality settings here.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void graphics_PreparingDeviceSettings(object sender, PreparingDeviceSettingsEventArgs e)
        {
            //Set the display to use 16x quality antialiasing
            PresentationParameters pp = e.GraphicsDeviceInformation.PresentationParameters;
            // Runs whenever the device settings are prepared, so the 16-sample request is applied
            // again after a reset, not just at startup.
            // Clamped to 4, the most Mesa under Xvfb offers, as XNA clamped to what the device supports.
            pp.MultiSampleCount = Math.Min(16, 4);
        }

        #endregion
        /// <summary>
        /// This is a very unconventional approach to loading content (generally most loading is done during LoadContent()). However,
        /// in order to get a true loading screen, we must load anything before Game.Initialize()
        /// </summary>
        protected override void LoadContent()
        {
            base.LoadContent();
        }

        /// <summary>
        /// Since we're using the InputHelper class to feed input to the Game.Controller class, we have to
        /// execute InputHelper.Update() regularly so its information doesn't get stale. There is no immediately
        /// obvious way in which to change the update order of services, so we just provide this API to call
        /// Components.Update() as soon as we need to clear our input state.
        /// </summary>
        /// <param name="gameTime"></param>
        public void ClearInput(GameTime gameTime)
        {
            // Updates only the InputHelper, outside the normal component order, so input read
            // after this call reflects the current state.
            this.InputHelper.Update(gameTime);
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            GraphicsDevice.DepthStencilState = new DepthStencilState()
            {
                DepthBufferEnable = true
            };

            // GameBase.GraphicsDevice is set only here, so it is null for anything that runs
            // before Initialize.
            GameBase.GraphicsDevice = this.GraphicsDevice;
            GameBase.AnimationManager = new AnimationManager(this);
            Components.Add(GameBase.AnimationManager);

            GameBase.GamerServices = new GamerServicesComponent(this);
            Components.Add(GameBase.GamerServices);
            GameBase.GamerServices.Initialize();
            
            // Controller.Initialize runs after GameBase's device, AnimationManager and
            // GamerServices are set, so it can use them.
            Controller.Initialize();
            Sound.Initialize();
         
            // hook up network session events, even when the game is not active.
            NetworkSession.InviteAccepted += NetworkSession_InviteAccepted;
        }

        protected override void BeginRun()
        {
            base.BeginRun();

            //Now we want to build the map to screens, now the member variables have been
            //defined.  All game logic is poured into a Screen, where this object exists,
            //so it's the most convenient place to do this sort of thing
            AllScreens = Controller.BuildScreenMap(this);

            //Assert we have a good list of screens.  If we don't, someone screwed up the Controller.BuildScreenMap()
            //method and failed to create a map.
            Assert.NotNull(AllScreens, "Implementing Controller MUST create a non-empty screen mapping in its BuildScreenMap() method!");

            // This is a direct cast. A missing entry gives null and skips high scores entirely,
            // but an entry of any other screen type throws.
            var highscore = (HighScoreScreen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>)this.GetScreenByIdentifier(ScreenIdentifier.HighScoreScreen);
            if(highscore != null)
            {
                bool ignoreUserData = true;
                GameBase.HighscoresStorage = Highscores2.Storage.Attach(this, ignoreUserData);
                // All handlers are attached before StartLoading, so events raised while loading
                // reach the high score screen.
                GameBase.HighscoresStorage.HighscoresChanged += new EventHandler(highscore.HighscoresChanged);
                GameBase.HighscoresStorage.LoadComplete += new EventHandler(highscore.st_LoadComplete);

                GameBase.HighscoresStorage.NewHighscoreFound += new Highscores2.HighscoreEventHandler(highscore.st_NewHighscoreFound);

                GameBase.HighscoresStorage.SaveComplete += new EventHandler(highscore.st_SaveComplete);

                GameBase.HighscoresStorage.StartLoading();

                this.InitializeHighscores2Networking();
            }
            //Activate the initial screen and turn off all others
            CurrentScreenIdentifier = Controller.GetInitialScreenIdentifier();
            // Exactly one screen, the initial one, starts enabled and visible. If the initial
            // identifier is not a key, every screen starts off. Screens join Components only now,
            // after the high-score hookup.
            foreach (KeyValuePair<ScreenIdentifier, IScreen> kvp in AllScreens)
            {
                if (kvp.Key == CurrentScreenIdentifier)
                {
                    kvp.Value.Enabled = true;
                    kvp.Value.Visible = true;
                }
                else
                {
                    kvp.Value.Enabled = false;
                    kvp.Value.Visible = false;
                }

                //Finally add all screens to the components list
                Components.Add(kvp.Value);
            }
        }

        /// <summary>
        /// This method exists because Highscore2.XnaNetworking may be initialized in-game
        /// or during startup.  It needs to be able to be re-established at any time.  
        /// </summary>
        public void InitializeHighscores2Networking()
        {
            // Can be called repeatedly. Any earlier XnaNetwork is removed from the game before a
            // new one is attached and its events are wired to the high score screen.
            var highscore = (HighScoreScreen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>)GetScreenByIdentifier(ScreenIdentifier.HighScoreScreen);

            if (highscore != null)
            {
                if (GameBase.HighscoresNetworking != null)
                {
                    GameBase.HighscoresNetworking.RemoveFromGame(this);
                }

                //This assert statement should really be at top of method, but it's currently failing sometimes based
                //on asynchronous callbacks.
                Assert.True(Controller.NetworkSession == null || Controller.NetworkSession.IsDisposed, "Game's NetworkSession is not disposed, when trying to create highscore network session. Bad idea.");

                GameBase.HighscoresNetworking = Highscores2.XnaNetwork.Attach(this);

                GameBase.HighscoresNetworking.SessionDisconnected += new EventHandler(highscore.nw_SessionDisconnected);

                GameBase.HighscoresNetworking.SessionEstablished += new Highscores2.SessionEstablishedHandler(highscore.nw_SessionEstablished);

                GameBase.HighscoresNetworking.TryingConnection += new EventHandler(highscore.nw_TryingConnection);

                GameBase.HighscoresNetworking.GamerJoined += new Highscores2.GamerEventHandler(highscore.nw_GamerJoined);

                GameBase.HighscoresNetworking.GamerLeft += new Highscores2.GamerEventHandler(highscore.nw_GamerLeft);

                GameBase.HighscoresNetworking.ErrorMessage += new Highscores2.MessageEventHandler(highscore.nw_ErrorMessage);

                // In trial mode the session is still attached, but no high scores are shared.
                if (!GuideUtil.IsTrialMode)
                {
                    GameBase.HighscoresNetworking.ShareSomeHighscores();
                }
            }
        }

        public GameCommon.IScreen GetScreenByIdentifier(ScreenIdentifier screenIdentifier)
        {
            IScreen ret = null;
            // Lookup is by reference, since ScreenIdentifier overrides neither Equals nor
            // GetHashCode. Unknown identifiers return null here instead of throwing.
            if (AllScreens.ContainsKey(screenIdentifier))
            {
                ret = AllScreens[screenIdentifier];
            }

            return ret;
        }

        private void OnGraphicsComponentDeviceReset(object sender, System.EventArgs e)
        {
            // Gets called when the display resizes by some user action, including explicit window resizing
            this.DisplayWidth = this.GraphicsDevice.Viewport.Width;
            // Display size follows the viewport after every device reset.
            this.DisplayHeight = this.GraphicsDevice.Viewport.Height;

            foreach (GameCommon.IScreen screen in AllScreens.Values) 
            { 
                //we need all these objects ready during Screen.OnActivate(), so we can't just call the visible ones.
                screen.Resize();
            }
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            // Cleared to CornflowerBlue before components draw, so screens draw over it.
            GraphicsDevice.Clear(Color.CornflowerBlue);

            base.Draw(gameTime);

            #region Useful debugging stuff
            // NOTE: This is useful for understanding what's on and off the title-safe / action-safe lines
            DebugRenderer.RenderTitleSafe();
            #endregion
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {
            //Update the rumble class
            RumbleManager.Update(gameTime);

            // This automatically updates all components
            base.Update(gameTime);

            //If we don't have a specific screen target, then let's go to the one that's in queue
            if (Data.NextScreenIdentifier != ScreenIdentifier.None)
            {
                // The switch happens after all components have updated. A NextScreenIdentifier set
                // by a screen this frame therefore takes effect at the end of the same frame. Both
                // checks compare by reference.
                if (Data.NextScreenIdentifier != CurrentScreenIdentifier)
                {
                    ChangeActiveScreen();
                }
            }
        }

        /// <summary>
        /// This event will occur if the user receives an invintation to a multiplayer game. It is invoked on all
        /// instances of our game, including ones that have nothing to do with the multiplawyer session, so we need
        /// to be a little careful about what this method does.
        /// 
        /// XNA makes one promise with this method: That we will close any network session already in progress, however
        /// we are responsible from then onward. A few things we need to watch out for:
        /// - Make sure we're dealing with 1 Game.NetworkSession object at a time. Ideally, ths would involve properly allocating
        ///   and disposing of resources.
        /// - Make sure we are free to try to join another game if this methods fails.
        /// </summary>
        public void NetworkSession_InviteAccepted(object sender, InviteAcceptedEventArgs inviteAcceptedArgs)
        {
            // if we are currently hosting a game, we need to dispose it first
            if (Controller.NetworkSession != null)
            {
                // Disposed and cleared before joining, so at most one session is held. If
                // JoinInvited then throws, NetworkSession stays null.
                Controller.NetworkSession.Dispose();
                Controller.NetworkSession = null;
            }

            try
            {
                // One local gamer only. The lobby switch is queued last, so it happens only if
                // both the join and the event hookup succeed.
                Controller.NetworkSession = Microsoft.Xna.Framework.Net.NetworkSession.JoinInvited(maxLocalGamers: 1);
                Controller.HookNetworkSessionEvents();
                Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerLobby;
            }
            catch
            {
                // Any exception from joining or hooking events ends up here, and the player is
                // sent to the online main menu instead of the lobby.
                MessageBoxUtil.Notify("Unable to join game in progress.\n\nPlease tease the host mercilessly for starting without you.");
                Data.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
            }
        }

        /// <summary>
        /// Changes the active screen to whichever screen is defined by the current
        /// game state. If the identifier is set to exit, then we exit gracefully.
        /// </summary>
        public void ChangeActiveScreen()
        {
            if (CurrentScreenIdentifier != Data.NextScreenIdentifier)
            {
                if (Data.NextScreenIdentifier == ScreenIdentifier.Exit)
                {
                    Exit();
                }
                else
                {
                    ActivateScreen(Data.NextScreenIdentifier);
                }
            }
        }

        /// <summary>
        /// Performs the actual activation of a screen. It turns off the visibility for all other screens.
        /// 
        /// <para>Takes an IScreenState object which represents the screen that we want to make active.</para>
        /// <para><b>Pre:</b> screenToActivate != null</para>
        /// <para><b>Post:</b> The screen for screenToActivate is now the active screen and is visible to the user.</para>
        /// </summary>
        public void ActivateScreen(ScreenIdentifier screenIdentifierToActivate)
        {
            // The identifier must be a key of AllScreens; the indexer throws for any other,
            // including a new ScreenIdentifier with the same name. The same holds for
            // CurrentScreenIdentifier below.
            IScreen screenToActivate = AllScreens[screenIdentifierToActivate];

            //Assert we got a valid screen.  This is not a fail-gracefully situation, it means that the implementation of
            //Controller.GetScreenForGameState(gameState) failed to return a non-null screen.
            Assert.NotNull(screenToActivate, "Trying to activate the screen for state " + screenIdentifierToActivate + " but there is no screen for that state!");

            //See if we're stepping into a new screen that plays music with the same cue. In that case, preserve
            //the cue across the screens.
            IScreen oldActiveScreen = AllScreens[CurrentScreenIdentifier];
            // Equal cue names hand the playing cue to the new screen instead of restarting it.
            // This happens before the loop below disables the old screen.
            if (oldActiveScreen != null && oldActiveScreen.GetBackgroundMusicCueName() == screenToActivate.GetBackgroundMusicCueName())
            {
                var oldCue = oldActiveScreen.GetBackgroundMusicCue();
                //Transfer the cue to the newer screen. It will handle cleanup.
                screenToActivate.TakeOverPlayingCue(oldCue);
                oldActiveScreen.ClearBackgroundMusicCue();
            }

            //Search through all screens and shut off any that aren't the active screen
            foreach (KeyValuePair<ScreenIdentifier, IScreen> kv in AllScreens)
            {
                if (kv.Key != screenIdentifierToActivate
                    && kv.Value != null) //previously the game state enum had a None value corresponding to no screen being shown....
                                         //but we threw that away. So ignore if these values are null to get the same effect.
                {
                    kv.Value.Enabled = false;
                    kv.Value.Visible = false;
                }
            }

            //Set the new screen to active
            Data.SetActiveScreen(screenToActivate);

            //Set the new screen to enabled and visible
            screenToActivate.Enabled = true;
            screenToActivate.Visible = true;

            //Log it and update our member variable
            CurrentScreenIdentifier = screenIdentifierToActivate;
        }

        /// <summary>
        /// A simple event handler that will be attached to the "Exit" event of Game because we have
        /// a number of resources for playing sound, a logging object, etc.
        /// 
        /// We can call Exit() from the Game.Game class as much as we want, but the cleanup only happens
        /// one time.
        /// </summary>
        protected override void OnExiting(Object sender, ExitingEventArgs args)
        {
            //Always stop the rumbling as that could persist to other Xbox applications
            RumbleManager.StopAll();

            //First let the screens perform any clean-up they need to
            if (AllScreens != null)
            {
                // AllScreens is null if the game exits before BeginRun builds it. Screens shut
                // down before Sound, and the logger closes last, so anything logged during
                // shutdown still has an open log.
                foreach (IScreen screen in AllScreens.Values)
                {
                    screen.Shutdown();
                }
            }

            //Shutdown the sound system
            Sound.Shutdown();

            //Write a last log that we're done, and close the logger
            Logger.log(LogLevel.INFO, "Exiting.");
            Logger.close();

            //Make sure we let the XNA framework do its own cleanup!
            base.OnExiting(sender, args);
        }

        /// <summary>
        /// Toggles the currently-displayed window between windowed and fullscreen, doing
        /// whatever's appropriate on that respective platform in the process.
        /// </summary>
        public void ToggleFullScreen()
        {
            // DUBIOUS on PC
            PresentationParameters pp = this.graphics.GraphicsDevice.PresentationParameters;
            // Entering full screen saves the current viewport size and switches to the adapter's
            // current display mode. Leaving restores the saved size.
            if (pp.IsFullScreen)
            {
                // To go windowed, back up whatever width/height we had before we went fullscreen,
                // then go back to those dimensions.
                this.graphics.PreferredBackBufferWidth = this.previousWindowWidth;
                this.graphics.PreferredBackBufferHeight = this.previousWindowHeight;
            }
            else
            {
                // When we go fullscreen, we back up the state so that back to the way it was before

                // The width and height of the window come from the back buffer contents
                this.previousWindowWidth = this.graphics.GraphicsDevice.Viewport.Width;
                this.previousWindowHeight = this.graphics.GraphicsDevice.Viewport.Height;

                // Fetch the GraphicsAdapter's DisplayMode.
                GraphicsAdapter graphicsAdapter = this.graphics.GraphicsDevice.Adapter;
                this.graphics.PreferredBackBufferWidth = graphicsAdapter.CurrentDisplayMode.Width;
                this.graphics.PreferredBackBufferHeight = graphicsAdapter.CurrentDisplayMode.Height;
            }

            // Regardless we call toggle fullscreen
            this.graphics.ToggleFullScreen();
        }

        /// <summary>
        /// Expose the Game's services through the IGame interface.
        /// </summary>
        GameServiceContainer IGame.Services
        {
            get
            {
                // Explicit IGame member returning the same container as Game.Services.
                return base.Services;
            }
        }
    }
}
