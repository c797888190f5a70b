/*
 * A scoresChanged flag links the screen's inputs to its score layer, whose type comes from the
 * overridable CreateScoreLayer. Showing or hiding the screen sets the flag, and so do the
 * shoulder-button filter steps and the storage handlers. Update clears the flag and calls
 * BuildHighscoreTexts once, so a handler only marks the change and the rebuild waits for the next
 * Update. The nw_ handlers only write to the log.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Highscores2;
using AlreVan.GameCommon.Screens.ScreenLayers;

namespace AlreVan.GameCommon.Screens
{
    /// <summary>
    /// Lists the stored high scores, all game types first; the shoulder buttons step through the
    /// game types and B returns to the main menu, both on the pad of the gamer who opened it. The
    /// list is rebuilt on the game thread whenever it is shown or the stored scores change.
    /// </summary>
    public class HighScoreScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : Screen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
        where TBackgroundLayer : IBackgroundLayer
    {
        // The main menu's music, so it carries on into this screen.
        private static string BG_MUSIC = HiveSound.BG_Inventor.ToString();

        /// <summary>
        /// The concrete layer type is chosen by CreateScoreLayer; subclasses reach the layer
        /// through this field.
        /// </summary>
        protected HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> scoreLayer;
        /// <summary>
        /// Starts true so the first Update builds the texts.
        /// </summary>
        private bool scoresChanged = true;

        public IReadOnlyList<string> Gametypes { get; private set; }
        public LogicalGamerIndex LogicalGamerIndexThatOpenedScreen { get; set; }

        public HighScoreScreen(Game<TGameData, TGameSettings, TPlayerData> game, IReadOnlyList<string> validGameTypes)
            : base(game, null, BG_MUSIC)
        {
            Gametypes = validGameTypes;
            // The base constructor gets no background image; a solid black layer takes its place.
            SetBackgroundLayer(new SolidColorBackgroundLayer(this, Color.Black));

            // A virtual call from the constructor: an override runs before the subclass
            // constructor body, so it cannot rely on that subclass's fields.
            scoreLayer = CreateScoreLayer();
            AddLayer(scoreLayer);

            LegendScreenLayer legendScreenLayer = new LegendScreenLayer(this, true);
            legendScreenLayer.AddLegendEntry(Buttons.LeftShoulder, "Previous Game Type");
            legendScreenLayer.AddLegendEntry(Buttons.RightShoulder, "Next Game Type");
            legendScreenLayer.AddLegendEntry(Buttons.B, "Back to Main Menu");
            AddLayer(legendScreenLayer);
        }

        protected virtual HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer> CreateScoreLayer()
        {
            return new HighScoreScreenLayer<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>(this);
        }

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);
            // Showing and hiding both flag a rebuild.
            scoresChanged = true;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // While the guide is up, pad input is ignored, but a pending rebuild still happens
            // below.
            if (!GuideUtil.IsVisible)
            {
                GamePadHelper pad = InputHelper.GamePads[LogicalGamer.GetPlayerIndex(LogicalGamerIndexThatOpenedScreen)];
                if (pad.WasPressed(Buttons.B))
                {
                    // Only records the request in Game.Data; this screen keeps running.
                    Game.Data.NextScreenIdentifier = ScreenIdentifier.MainMenu;
                }
                else if (pad.WasPressed(Buttons.RightShoulder))
                {
                    // -1 (all game types) and then each game type in turn.
                    scoreLayer.GametypeFilter = scoreLayer.GametypeFilter + 1 < Gametypes.Count ? scoreLayer.GametypeFilter + 1 : -1;
                    // With three game types, RightShoulder steps -1, 0, 1, 2 and then back to -1,
                    // because 3 < 3 fails.
                    scoresChanged = true;
                }
                else if (pad.WasPressed(Buttons.LeftShoulder))
                {
                    // The reverse step: -1 wraps to Count - 1 (2 with three types), and 0 goes to
                    // -1; with no game types both buttons leave the filter at -1.
                    scoreLayer.GametypeFilter = scoreLayer.GametypeFilter > -1 ? scoreLayer.GametypeFilter - 1 : Gametypes.Count - 1;
                    scoresChanged = true;
                }
            }

            if (scoresChanged)
            {
                // Cleared before the build, so a change flagged during the build brings another
                // build on the next Update.
                scoresChanged = false;
                scoreLayer.BuildHighscoreTexts();
            }
        }

        /// <summary>
        /// Storage event handler: it only sets the flag.
        /// </summary>
        public void HighscoresChanged(object sender, EventArgs e)
        {
            scoresChanged = true;
        }

        public void st_LoadComplete(object sender, EventArgs e)
        {
            scoresChanged = true;
        }

        /// <summary>
        /// A finished save changes nothing shown, so no rebuild is flagged.
        /// </summary>
        public void st_SaveComplete(object sender, EventArgs e)
        {
        }

        public void st_NewHighscoreFound(object sender, HighscoreEventArgs e)
        {
            scoresChanged = true;
        }

        /// <summary>
        /// The network handlers only log; they do not touch the list.
        /// </summary>
        public void nw_SessionDisconnected(object sender, EventArgs e)
        {
            Logger.log(LogLevel.INFO, "Highscore sharing: session disconnected.");
        }

        public void nw_TryingConnection(object sender, EventArgs e)
        {
            Logger.log(LogLevel.INFO, "Highscore sharing: trying to connect.");
        }

        public void nw_SessionEstablished(object sender, EventArgs e)
        {
            Logger.log(LogLevel.INFO, "Highscore sharing: session established.");
        }

        public void nw_GamerJoined(object sender, GamerEventArgs e)
        {
            Logger.log(LogLevel.INFO, "Highscore sharing: gamer joined.");
        }

        public void nw_GamerLeft(object sender, GamerEventArgs e)
        {
            Logger.log(LogLevel.INFO, "Highscore sharing: gamer left.");
        }

        public void nw_ErrorMessage(object sender, MessageEventArgs e)
        {
            // The only handler at error level, and the only one that logs the event's message
            // text.
            Logger.log(LogLevel.ERROR, "Highscore sharing: " + e.Message);
        }
    }
}
