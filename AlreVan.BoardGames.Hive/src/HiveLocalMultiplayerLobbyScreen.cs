/*
 * Runs the lobby for two players sharing one device. Each time the screen becomes visible it
 * rebuilds two local slots, with the first marked occupied, and play needs two occupied slots.
 * When the lobby finishes, it starts a new Hive game, registers White and Black local players with
 * their controllers, sets the local multiplayer game type and routes to the game settings screen.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AlreVan.GameCommon;
using AlreVan.GameCommon.Lobbies;

namespace AlreVan.BoardGames.Hive
{
    public class HiveLocalMultiplayerLobbyScreen : LobbyScreen<HiveGameData, HiveGameSettings, HivePlayerData>
    {
        private static string BG_IMAGE = "Textures/hive_lobby_bg";
        private static string BG_MUSIC = HiveSound.MAIN_MENU_MUSIC.ToString();
        /// <summary>
        /// Passed to the base lobby as the number of occupied slots required before play can start.
        /// </summary>
        private static int MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY = 2;

        public HiveLocalMultiplayerLobbyScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
            : base(game, BG_IMAGE, BG_MUSIC, MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY)
        { }

        /// <summary>
        /// Updates the LobbyScreen.
        /// </summary>
        /// <param name="gameTime">Holds game time.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);      
        }

		protected override void OnVisibleChanged (object sender, EventArgs args)
		{
			base.OnVisibleChanged (sender, args);
			// Slots are cleared and rebuilt every time the screen is shown, so an earlier visit
			// leaves no stale slots. Only the first slot is explicitly marked occupied.
			if (this.Visible) {
                this.ClearSlots();
                LobbyPlayerSlot_LocalPlayer slot = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
                slot.IsOccupied = true;
                this.AddSlot(slot);
                LobbyPlayerSlot_LocalPlayer slot2 = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.Two);
                this.AddSlot(slot2);
			}
		}

        /// <summary>
        /// NewGame is called before any players are added, and the game type and next screen are
        /// set only after the base finish handling runs.
        /// </summary>
        public override void OnFinished()
        {
            ((HiveController)this.Game.Controller).NewGame();

            LocalPlayer<HivePlayerData, HivePlayerArmyType> player1 = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.White);
            // White goes to the first logical gamer and Black to the second, matching the slot order set
            // up when the screen is shown.
            HivePlayerArmyType.White.ClaimArmyType(HivePlayerArmyType.White);
            player1.Data.LogicalGamerIndex = LogicalGamerIndex.One;
            player1.Controller = new HiveLocalPlayerController(player1, (HiveController)this.Game.Controller);
            this.Game.Data.AddPlayer(player1);

            LocalPlayer<HivePlayerData, HivePlayerArmyType> player2 = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black);
            HivePlayerArmyType.Black.ClaimArmyType(HivePlayerArmyType.Black);
            player2.Data.LogicalGamerIndex = LogicalGamerIndex.Two;
            player2.Controller = new HiveLocalPlayerController(player2, (HiveController)this.Game.Controller);
            this.Game.Data.AddPlayer(player2);

            // The base finish handling runs after both players have been added to the game data.
            base.OnFinished();
            ((HiveController)this.Game.Controller).SetGameType(HiveController.GAMETYPE_LOCAL_MULTIPLAYER);

            // After this lobby, the game goes to the settings screen rather than straight into
            // play.
            this.Game.Data.NextScreenIdentifier = HiveScreenIdentifier.GameSettingsScreen;
        }
    }
}
