/*
 * Runs the single-player Hive lobby. Each time the screen becomes visible it rebuilds two slots:
 * an occupied one for the human and one for the computer. When the lobby finishes it starts a new
 * game and adds a White human player with a local controller and a Black computer player driven by
 * the easy AI agent. It then hands off to the base class and sends the user to the game settings
 * screen for games against the AI.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

#region AlreVan.LiveSuite.GameCommon

using AlreVan.GameCommon;
using AlreVan.GameCommon.Lobbies;

#endregion

#region AlreVan.BoardGames.BoardGameCommon

using AlreVan.BoardGames.BoardGameCommon;
using AlreVan.BoardGames.BoardGameCommon.AI;

#endregion

#region AlreVan.BoardGames.Hive

using AlreVan.BoardGames.Hive.AI;
using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.Hive.Controllers;

#endregion

namespace AlreVan.BoardGames.Hive
{
    public class HiveSinglePlayerLobbyScreen
        : LobbyScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        #region Constants

        private static string BG_IMAGE = @"Textures/hive_lobby_bg";
        private static string BG_MUSIC = HiveSound.HiveSong4.ToString();
        /// <summary>
        /// Matches the two slots built in OnVisibleChanged.
        /// </summary>
        private static int MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY = 2;

        private static string DEFAULT_AI_NAME = "Computer";

        #endregion

        #region Constructor

        public HiveSinglePlayerLobbyScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game, BG_IMAGE, BG_MUSIC, MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY)
        {
        }

        #endregion

        #region Event Handlers

        // The user just updated the screen
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
        }

        #endregion

        #region Override Virtual Methods of BaseScreen

        protected override void OnVisibleChanged(object sender, EventArgs args)
        {
            base.OnVisibleChanged(sender, args);

            // Slots are cleared before being added, so showing the lobby again does not stack
            // duplicate slots.
            if (Visible == true)
            {
                // Create our slots
                ClearSlots();

                // Add a player slot for the single human player
                LobbyPlayerSlot_LocalPlayer localPlayerSlot = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
                // Only the human slot is marked occupied here; the computer slot keeps whatever
                // state its constructor gives it.
                localPlayerSlot.IsOccupied = true;
                AddSlot(localPlayerSlot);

                // Add a player slot for the single computer player
                LobbyPlayerSlot_ComputerPlayer computerPlayerSlot = new LobbyPlayerSlot_ComputerPlayer(DEFAULT_AI_NAME);
                AddSlot(computerPlayerSlot);
            }
        }

        public override void OnFinished()
        {
            // NewGame runs before any player is added, so both players go into the fresh game's
            // data.
            _game.Controller.NewGame();

            // Create and add our local player
            LocalPlayer<HivePlayerData, HivePlayerArmyType> localPlayer =
                new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.White);

            localPlayer.Data.LogicalGamerIndex = LogicalGamerIndex.One;

            localPlayer.Controller = new HiveLocalPlayerController(localPlayer, (HiveController)_game.Controller);

            _game.Data.AddPlayer(localPlayer);

            // Add the computer player
            LocalPlayer<HivePlayerData, HivePlayerArmyType> computerPlayer =
                new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black);

            HiveComputerPlayerController computerController =
                new HiveComputerPlayerController(computerPlayer, (HiveController)_game.Controller);
            // The controller and agent are linked both ways: the agent receives the controller in
            // its constructor, then SetAgent attaches the agent back to the controller.
            HiveAiAgent_Easy easyAi = new HiveAiAgent_Easy(computerController);
            computerController.SetAgent(easyAi);

            computerPlayer.Controller = computerController;

            // Both players must be added before base.OnFinished runs. The next screen is set only
            // after it.
            _game.Data.AddPlayer(computerPlayer);

            // Now that both of the players are set up, call the base and finish the process
            base.OnFinished();

            // Continue to the game settings screen for a game against the computer
            _game.Data.NextScreenIdentifier = HiveScreenIdentifier.GameSettingsScreen_WithAi;
        }

        #endregion
    }
}
