using System;
using AlreVan.GameCommon.Lobbies;
using AlreVan.GameCommon;
using Microsoft.Xna.Framework;

namespace AlreVan.BoardGames.Hive.Screens {
	/// <summary>
	/// Hot-seat lobby: both players are local and share one device, so there is nothing to choose
	/// and the screen finishes on its first update.
	/// </summary>
	public class HiveHotseatLobbyScreen : LobbyScreen<HiveGameData, HiveGameSettings, HivePlayerData> {

		private static string BG_IMAGE = "Textures/title_frame";
		private static string BG_MUSIC = HiveSound.MusicTitle.ToString();
		/// <summary>
		/// Both slots are filled automatically on show, so this minimum is always met.
		/// </summary>
		private static int MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY = 2;
		
		public HiveHotseatLobbyScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
			: base(game, BG_IMAGE, BG_MUSIC, MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY) { 
			
			// The infrastructure we have for showing the HOT-SEAT message and rotating the device
			// is made for other scenarios. The "legend legend" doesn't make sense for
			// this lobby. Also the device slot is silly since we're busy saving room for MAX_PLAYERS.
			RemoveLayer(legendScreenLayer);
			RemoveLayer(lobbyScreenLayer);
		}

		public override void Update(GameTime gameTime) {

			// Finishing on every update starts the game without waiting for input. OnFinished also
			// changes the next screen, which is what moves play past this lobby.
			OnFinished();

			base.Update(gameTime);
		}

		protected override void OnVisibleChanged(object sender, EventArgs args) {
			base.OnVisibleChanged(sender, args);

			// Slots are rebuilt on each show so a returning visit does not stack extra slots.
			if (Visible) {
				// clear the array of whatever slots might have been set up last time
				ClearSlots();

				// white player
				LobbyPlayerSlot_LocalPlayer slot1 = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
				slot1.IsOccupied = true;
				slot1.IsReady = true;
				AddSlot(slot1);

				// black player
				LobbyPlayerSlot_LocalPlayer slot2 = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
				slot2.IsOccupied = true;
				slot2.IsReady = true;
				AddSlot(slot2);
			}
		}

		public override void OnFinished() {
			// NewGame comes first so that the players added below belong to the new game.
			Game.Controller.NewGame();

			// white player
			LocalPlayer<HivePlayerData, HivePlayerArmyType> player1 = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.White);
			HivePlayerArmyType.White.ClaimArmyType(HivePlayerArmyType.White);
			player1.Data.LogicalGamerIndex = LogicalGamerIndex.One;
			player1.Controller = new HiveLocalPlayerController(player1, (HiveController)Game.Controller);
			Game.Data.AddPlayer(player1);

			// black player
			LocalPlayer<HivePlayerData, HivePlayerArmyType> player2 = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black);
			HivePlayerArmyType.Black.ClaimArmyType(HivePlayerArmyType.Black);
			player2.Data.LogicalGamerIndex = LogicalGamerIndex.One;
			player2.Controller = new HiveLocalPlayerController(player2, (HiveController)Game.Controller);
			Game.Data.AddPlayer(player2);

			// The game type and next screen are set only after the base handling and after both
			// players exist.
			base.OnFinished();

			Game.Controller.SetGameType(HiveController.GAMETYPE_PASSNPLAY);

			Game.Data.NextScreenIdentifier = HiveScreenIdentifier.GameSettingsScreen;
		}
	}
}
