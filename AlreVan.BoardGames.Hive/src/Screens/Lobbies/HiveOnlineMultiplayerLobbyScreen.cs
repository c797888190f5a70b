/*
 * Runs the two-player online lobby over an XNA network session. When the screen becomes visible,
 * it builds one local and one remote slot from the session's gamers and subscribes to sign-out and
 * gamer-left events. When hidden, it unsubscribes and disposes the session unless a game is
 * starting. Departures that leave nobody to play with send the screen back to the previous menu.
 * OnFinished registers a White local and a Black remote player in slot order, applies the
 * session's settings and switches to the main game screen.
 */
using AlreVan.GameCommon;
using AlreVan.GameCommon.Lobbies;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.BoardGames.Hive.Screens.Lobbies
{
	public class HiveOnlineMultiplayerLobbyScreen : LobbyScreen<HiveGameData, HiveGameSettings, HivePlayerData>
	{
		private static string BG_IMAGE = "Textures/hive_lobby_bg";
		private static string BG_MUSIC = HiveSound.hive_musicMenuLoop.ToString();

		private static int MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY = 2;

		private static string DEFAULT_REMOTE_NAME = "Guest";
		private static string DEFAULT_REMOTE_PICTURE_STRING = "Textures/xboxControllerStart_64";
		private LobbyPlayerSlot_LocalPlayer localSlot;
		private LobbyPlayerSlot_RemotePlayer remoteSlot;
		/// <summary>
		/// Set by OnFinished. It keeps hiding the screen from disposing the session the game needs,
		/// and stops Update from calling OnFinished a second time.
		/// </summary>
		private bool _isStartingGame = false;

		public HiveOnlineMultiplayerLobbyScreen(Game<HiveGameData, HiveGameSettings, HivePlayerData> game)
			: base(game, BG_IMAGE, BG_MUSIC, MIN_OCCUPIED_SLOTS_NEEDED_TO_PLAY)
		{
			PreviousScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
		}

		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);

			if (Game.Controller.NetworkSession != null && !Game.Controller.NetworkSession.IsDisposed)
			{
				// Pumps the session. Events such as GamerLeft are raised from inside this call.
				Game.Controller.NetworkSession.Update();

				// Only clients follow the host here. The host reaches OnFinished by its own path
				// and calls StartGame there, which moves the session into Playing.
				if (Game.Controller.NetworkSession.SessionState == NetworkSessionState.Playing
					&& !_isStartingGame
					&& !Game.Controller.NetworkSession.IsHost)
				{
					OnFinished();

					return;
				}
			}
		}

		protected override void OnVisibleChanged(object sender, System.EventArgs args)
		{
			base.OnVisibleChanged(sender, args);

			if (Visible)
			{
				// The screen is reused, so state from an earlier visit is reset each time it is
				// shown.
				_isStartingGame = false;

				ClearSlots();

				localSlot = new LobbyPlayerSlot_LocalPlayer(LogicalGamerIndex.One);
				localSlot.IsOccupied = true;
				localSlot.OnPlayerLeftSlot += new System.EventHandler<PlayerLeftSlotArgs>(HiveOnlineMultiplayerLobbyScreen_PlayerLeftSlot);

				remoteSlot = new LobbyPlayerSlot_RemotePlayer(DEFAULT_REMOTE_NAME, DEFAULT_REMOTE_PICTURE_STRING);

				// Assumes a session exists whenever the screen is shown; this line has no null
				// check.
				GamerCollection<NetworkGamer> gamers = Game.Controller.NetworkSession.AllGamers;

				bool filledLocalSlot = false;
				bool filledRemoteSlot = false;

				// Slots are added in the order the session lists its gamers. OnFinished later adds
				// players in that same slot order.
				foreach (NetworkGamer gamer in gamers)
				{
					if (gamer.IsLocal)
					{
						localSlot.SetNetworkGamer(gamer);
						localSlot.IsMultiplayerHost = gamer.IsHost;
						AddSlot(localSlot);
						filledLocalSlot = true;
					}
					else
					{
						remoteSlot.SetNetworkGamer(gamer);
						AddSlot(remoteSlot);
						filledRemoteSlot = true;
					}
				}

				// Unfilled slots are still added, so the lobby always shows both seats. The remote
				// seat keeps its default name and picture until a gamer joins.
				if (!filledRemoteSlot)
				{
					AddSlot(remoteSlot);
				}
				if (!filledLocalSlot)
				{
					AddSlot(localSlot);
				}

				SignedInGamer.SignedOut += new System.EventHandler<SignedOutEventArgs>(HiveOnlineMultiplayerLobbyScreen_SignedOut);
				Game.Controller.NetworkSession.GamerLeft += new System.EventHandler<GamerLeftEventArgs>(NetworkSession_GamerLeft);
			}
			else
			{
				// SignedOut is a static event, so the handler must be removed here or the screen
				// stays subscribed after it is hidden.
				SignedInGamer.SignedOut -= HiveOnlineMultiplayerLobbyScreen_SignedOut;
				if (Game.Controller.NetworkSession != null)
				{
					Game.Controller.NetworkSession.GamerLeft -= NetworkSession_GamerLeft;
				}
				if (localSlot != null)
				{
					localSlot.OnPlayerLeftSlot -= HiveOnlineMultiplayerLobbyScreen_PlayerLeftSlot;
				}

				// When a game is starting, the session is left open for the match; otherwise
				// leaving the lobby ends it.
				if (!_isStartingGame)
				{
					if (Game.Controller.NetworkSession != null && !Game.Controller.NetworkSession.IsDisposed)
					{
						Game.Controller.NetworkSession.Dispose();
					}
				}
			}
		}

		private void HiveOnlineMultiplayerLobbyScreen_PlayerLeftSlot(object sender, PlayerLeftSlotArgs args)
		{
			// If the host left, the lobby closes. Otherwise it closes only when no remaining slot
			// prevents backing out.
			if (Game.Controller.NetworkSession.Host.Gamertag == args.GamerTagOfPlayerThatLeft)
			{
				Game.Data.NextScreenIdentifier = PreviousScreenIdentifier;
			}
			else
			{
				bool noOtherSlotPreventsBackingOut = true;
				for (int i = 0; i < NumSlots(); i++)
				{
					LobbyPlayerSlot slot = GetSlot(i);
					if ((slot.GetGamerTag() != args.GamerTagOfPlayerThatLeft) &&
						 slot.IsPreventingBackingOutOfLobby())
					{
						noOtherSlotPreventsBackingOut = false;
					}
				}

				if (noOtherSlotPreventsBackingOut)
				{
					Game.Data.NextScreenIdentifier = PreviousScreenIdentifier;
				}
			}
		}

		private void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs args)
		{
			// Only a client reacts here: losing the remote gamer, who is the host, closes the
			// lobby.
			if (!localSlot.IsMultiplayerHost && !args.Gamer.IsLocal)
			{
				Game.Data.NextScreenIdentifier = PreviousScreenIdentifier;
			}
		}

		private void HiveOnlineMultiplayerLobbyScreen_SignedOut(object sender, SignedOutEventArgs args)
		{
			if (Game.Controller.NetworkSession.Host.Gamertag == args.Gamer.Gamertag)
			{
				Game.Data.NextScreenIdentifier = PreviousScreenIdentifier;
			}
		}

		public override void OnFinished()
		{
			Game.Controller.NewGame();
			// The local player is always White and the remote player always Black.
			var localPlayer = new LocalPlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.White);
			localPlayer.Data.LogicalGamerIndex = LogicalGamerIndex.One;
			localPlayer.Controller = new HiveLocalPlayerController(localPlayer, (HiveController)Game.Controller);

			var remotePlayer = new AlreVan.GameCommon.Player.RemotePlayer<HivePlayerData, HivePlayerArmyType>(HivePlayerArmyType.Black, remoteSlot.GetNetworkGamer());
			remotePlayer.Controller = new HiveRemotePlayerController(remotePlayer, (HiveController)Game.Controller);

			for (int i = 0; i < NumSlots(); i++)
			{
				LobbyPlayerSlot slot = GetSlot(i);

				if (slot is LobbyPlayerSlot_LocalPlayer)
				{
					Game.Data.AddPlayer(localPlayer);
				}
				else if (slot is LobbyPlayerSlot_RemotePlayer)
				{
					Game.Data.AddPlayer(remotePlayer);
				}
			}

			// Runs after the players are added to Game.Data.
			base.OnFinished();

			Game.Controller.SetGameType(HiveController.GAMETYPE_ONLINE_MULTIPLAYER);

			// For a guest, the PlayerIndex values mapped to logical gamers One and Two are
			// swapped. For example, One→A and Two→B becomes One→B and Two→A.
			if (localPlayer.Data.NetworkGamer.IsGuest)
			{
				PlayerIndex oldIndex = LogicalGamer.GetPlayerIndex(LogicalGamerIndex.Two);
				LogicalGamer.SetPlayerIndex(LogicalGamerIndex.Two, LogicalGamer.GetPlayerIndex(LogicalGamerIndex.One));
				LogicalGamer.SetPlayerIndex(LogicalGamerIndex.One, oldIndex);
			}

			// Settings are built from the session's properties rather than local choices, so both
			// machines configure the game from the same values.
			HiveGameSettings gameSettings = new HiveGameSettings(Game.Controller.NetworkSession.SessionProperties);
			Game.Controller.ConfigureByGameSettings(gameSettings);

			// Only the host starts the game. That change to Playing is what makes each client's
			// Update call OnFinished.
			if (localPlayer.Data.NetworkGamer.IsHost)
			{
				Game.Controller.NetworkSession.StartGame();
			}

			_isStartingGame = true;
			Game.Data.NextScreenIdentifier = ScreenIdentifier.PlayingMainGame;
		}
	}
}
