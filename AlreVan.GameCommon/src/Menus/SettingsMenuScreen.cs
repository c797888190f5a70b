/*
 * Runs a settings menu for one controller, made of a menu layer of setting options and a legend
 * layer, both added in the constructor. Each Update reads only the pad of the logical gamer in
 * control. Up and down move the selection, B or Back sets the next screen to the previous-screen
 * identifier, and A sets it to the next-screen identifier and calls OnFinished. Becoming visible
 * refreshes every option's value, selects the first option and marks every player as configuring
 * settings. The previous and next screens and the controlling gamer can be changed through setters
 * after construction.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using AlreVan.GameCommon;

namespace AlreVan.GameCommon.Menus
{
    public class SettingsMenuScreen<TGameData, TGameSettings, TPlayerData> : Screen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer>
        where TGameData :IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings :IGameSettings, new()
        where TPlayerData :IPlayerData, new()
    {
        #region Fields

        protected SettingsMenuScreenLayer menuLayer;

        LogicalGamerIndex _logicalGamerInControl;
        ScreenIdentifier _previousScreenIdentifier;
        ScreenIdentifier _nextScreenIdentifier;

        Screens.LegendScreenLayer legendScreenLayer;

        #endregion

        #region Properties

        /// <summary>
        /// Tells whether in-game legend will be shown or not.
        /// </summary>
        public bool DrawLegend { get; set; }
        
        #endregion

        #region Constructors

        /// <summary>
        /// Defaults: backing out goes to the main menu, and confirming goes to the main game.
        /// </summary>
        public SettingsMenuScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic) :
            this(game, backgroundImage, backgroundMusic, ScreenIdentifier.MainMenu, ScreenIdentifier.PlayingMainGame)
        { }

        /// <summary>
        /// Constructor for SettingsMenuScreen.
        /// </summary>
        /// <param name="game">Game to which this screen belongs.</param>
        public SettingsMenuScreen(Game<TGameData, TGameSettings, TPlayerData> game, string backgroundImage, string backgroundMusic, ScreenIdentifier previousScreen, ScreenIdentifier nextScreen) :
            base(game, backgroundImage, backgroundMusic)
        {
            EnableBuyNow = true;

            // Player one's pad drives the menu until SetLogicalGamerInControl changes it.
            _logicalGamerInControl = LogicalGamerIndex.One;
            _previousScreenIdentifier = previousScreen;
            _nextScreenIdentifier = nextScreen;
            // CreateMenuLayer is virtual and runs here, before a subclass's constructor body. An
            // override must return a SettingsMenuScreenLayer, or this cast throws
            // InvalidCastException.
            menuLayer = (SettingsMenuScreenLayer)CreateMenuLayer();
            AddLayer(menuLayer);


            // Can be turned off after construction; if it is off when content loads, the legend
            // layer stays added but gets no entries.
            DrawLegend = true;
            legendScreenLayer = new AlreVan.GameCommon.Screens.LegendScreenLayer(this, true);
            AddLayer(legendScreenLayer);
        }

        #endregion

        #region Loading Methods

        public override void LoadContent_DuringLoadingScreen()
        {
            base.LoadContent_DuringLoadingScreen();

            if (DrawLegend)
            {
                // Cleared first, so loading again does not duplicate the two entries.
                legendScreenLayer.ClearEntries();
                legendScreenLayer.AddLegendEntry(Buttons.A, "Done");
                legendScreenLayer.AddLegendEntry(Buttons.B, "Back");
            }

        }

        #endregion

        #region Methods
        /// <summary>
        /// Changes which physical pad Update reads, through LogicalGamer.GetPlayerIndex.
        /// </summary>
        public void SetLogicalGamerInControl(LogicalGamerIndex logicalGamerIndex)
        {
            _logicalGamerInControl = logicalGamerIndex;
        }

        /// <summary>
        /// Sets the identifier of the screen that should follow when
        /// the user backs out of this menu.
        /// </summary>
        /// <param name="previousScreenIdentifier"></param>
        public void SetPreviousScreen(ScreenIdentifier previousScreenIdentifier)
        {
            _previousScreenIdentifier = previousScreenIdentifier;
        }

        /// <summary>
        /// Sets the identifier of the screen that should follow when
        /// a user hits the confirm key.
        /// </summary>
        public void SetNextScreen(ScreenIdentifier nextScreenIdentifier)
        {
            _nextScreenIdentifier = nextScreenIdentifier;
        }

        /// <summary>
        /// Factory method for creating a menu layer.
        /// Override in subclasses to create a different type of menu. 
        /// </summary>
        public virtual IMenuScreenLayer CreateMenuLayer()
        {
            return new SettingsMenuScreenLayer(this);
        }

        /// <summary>
        /// This method and the two after it pass straight through to the menu layer.
        /// </summary>
        public void AddSetting(GameSettingMenuOption settingMenuOption)
        {
            menuLayer.AddMenuOption(settingMenuOption);
        }

        public void ClearSettings()
        {
            menuLayer.Clear();
        }

        public void InsertSetting(int index, GameSettingMenuOption settingMenuOption)
        {
            menuLayer.InsertMenuOption(index, settingMenuOption);
        }

        public void SetOptionViewingArea(Rectangle ViewingRect)
        {
            menuLayer.SetOptionViewingArea(ViewingRect);
        }

        protected override void OnVisibleChanged(object sender, System.EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

            if (Visible)
            {
                // refresh the setting values when this screen becomes visible
                menuLayer.RefreshAllOptions();

                // The selection resets to the first option only when there is one; an empty menu
                // keeps its index.
                if (OptionsCount > 0)
                {
                    menuLayer.SelectedOptionIndex = 0;
                }

                GamerPresenceMode presenceMode = GamerPresenceMode.ConfiguringSettings;

                // Every player, not only the one in control, is shown as configuring settings.
                for (int i = 0; i < Game.Data.Players.Count; i++)
                {
                    Game.Data.Players[i].SetGamerPresence(presenceMode);
                }

            }
        }

        #endregion

        #region Properties
        /// <summary>
        /// Read live from the menu layer, so it reflects added and cleared settings at once.
        /// </summary>
        public int OptionsCount { get { return menuLayer.OptionsCount; } }


        #endregion

        public override void Update(GameTime gameTime)
        {
            // run the normal updateing
            base.Update(gameTime);

            PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex(_logicalGamerInControl);

            // This test is separate from the branches below. If B and A are pressed in the same
            // frame, A's assignment runs later, so the next-screen identifier is the one that
            // stays.
            if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.B) ||
                InputHelper.GamePads[playerIndex].WasPressed(Buttons.Back))
            {
                Game.Data.NextScreenIdentifier = _previousScreenIdentifier;
            }

            // Down, up and A are exclusive and tested in that order, so pressing down and A
            // together only moves the selection.
            if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.DPadDown) ||
                InputHelper.GamePads[playerIndex].WasPressed(Buttons.LeftThumbstickDown))
            {
                menuLayer.SelectedOptionIndex += 1;
            }
            else if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.DPadUp) ||
                     InputHelper.GamePads[playerIndex].WasPressed(Buttons.LeftThumbstickUp))
            {
                menuLayer.SelectedOptionIndex -= 1;
            }
            else if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.A))
            {
                Game.Data.NextScreenIdentifier = _nextScreenIdentifier;
                OnFinished();
            }

            // update which option is being hovered over by the cursor
            menuLayer.UpdateHoveredOption(gameTime, playerIndex);
        }        

        /// <summary>
        /// Applies the settings to the controller only when there are exactly two players; with any
        /// other count nothing happens. Subclasses can override it to act on confirm.
        /// </summary>
        public virtual void OnFinished()
        {
            if(Game.Data.Players.Count == 2)
                Game.Controller.ConfigureByGameSettings(Game.Data.GameSettings);
        }

    }
}
