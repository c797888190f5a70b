/*
 * Extends the general game screen for board games, adding a slot for a rules dialog and a list of
 * player indexes. When the screen is hidden, it clears every on-screen debugger tag. Debug values,
 * such as those set by MinimaxStats.DebugOnScreen, therefore do not stay on display after the
 * screen leaves view.
 */
namespace AlreVan.BoardGames.BoardGameCommon.Screens
{
    // -------------------------------------------------------------------------
    using System;
    using System.Collections.Generic;
    using Microsoft.Xna.Framework;
    using AlreVan.GameCommon;
    using AlreVan.GameCommon.Dialogs;

    // -------------------------------------------------------------------------
    public class BoardGameScreen<TGameData, TGameSettings, TPlayerData> : GameScreen<TGameData, TGameSettings, TPlayerData>
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new()
    {
        // ---------------------------------------------------------------------
        protected ModalDialogScreen<TGameData, TGameSettings, TPlayerData, IBackgroundLayer> rulesDialog = null;
        // -------------------------------------------------------------------------
        private List<PlayerIndex> playerIndexesLookedAt = new List<PlayerIndex>();
        // -------------------------------------------------------------------------
        public BoardGameScreen(Game<TGameData, TGameSettings, TPlayerData> Game, string BackgroundImage)
            : base(Game, BackgroundImage)
        {
        } // end public BoardGameScreen(Game Game, string BackgroundImage)
        // -------------------------------------------------------------------------
        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            // if we are in the process of coming out of view, clean up the debugging by default
            base.OnVisibleChanged(sender, args);
            // Base handling runs first. Clearing happens only when the screen changes to hidden,
            // not when it becomes visible.
            if (!Visible)
                OnScreenDebugger.ClearAll();
        }
        // ---------------------------------------------------------------------
    } // end public class BoardGameScreen

    // -------------------------------------------------------------------------
} // end namespace AlreVan.BoardGames.BoardGameCommon.Screens
