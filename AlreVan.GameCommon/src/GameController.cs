using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.GamerServices;
using AlreVan.GameCommon.FakeNunit;

namespace AlreVan.GameCommon {
	
	/// <summary>
	/// A base class for all Game Controllers.
	/// </summary>
	public abstract class GameController<TGameData, TGameSettings, TPlayerData> : IGameController<TGameData, TGameSettings, TPlayerData>
		where TGameData : IGameData<TGameSettings, TPlayerData>, new()
		where TGameSettings : IGameSettings, new()
		where TPlayerData : IPlayerData, new() {

		public event EventHandler<GameAbortedArgs> GameAborted;
		public event EventHandler<GameEndedArgs> GameEnded;
		public event EventHandler<PauseToggledEventArgs> PauseToggled;

		/// <summary>
		/// Game data for the game being controlled.
		/// </summary>
		public TGameData GameData { get; internal set; }

		private List<PlayerIndex> playerIndexesLookedAt = new List<PlayerIndex>();
		private Cue _ambianceCue;

		// Quit verification game constants

		private const string quitVerificationTitle = "Are you sure?";
		private const string quitVerificationMessage =
			"This will quit your current game.  You will lose any unsaved progress.\n\nAre you sure you want to quit this game and return to the Main Menu?\n";
		private static readonly string[] quitVerificationButtons = { "Resume game", "Quit to Main Menu" };

		/// <summary>
		/// Loads any user game settings.
		/// </summary>
		public abstract void LoadSettings();

		/// <summary>
		/// The game time for the current frame.
		/// </summary>
		public GameTime CurrentGameTime { get; set; }

		/// <summary>
		/// Contains the valid game types that can be set in SetGameType.  This should be overridden in
		/// implementing classes to return valid game types.
		/// </summary>
		public abstract IReadOnlyList<string> VALID_GAME_TYPES { get; }

		/// <summary>
		/// Builds the screen map.  Only gets called when a new game is created.
		/// </summary>
		/// <param name="Game"></param>
		/// <returns></returns>
		public abstract Dictionary<ScreenIdentifier, IScreen> BuildScreenMap(Game<TGameData, TGameSettings, TPlayerData> Game);

		/// <summary>
		/// Configures this game controller from the given game settings.
		/// </summary>
		/// <param name="gameSettings">The game settings to apply.</param>
		public abstract void ConfigureByGameSettings(TGameSettings gameSettings);

		/// <summary>
		/// Checks whether the game is over after a player's turn has ended.
		/// </summary>
		/// <param name="playerWhoseTurnJustEnded">The player whose turn just ended.</param>
		/// <returns>The outcome of the game; null if the game is not over.</returns>
		public abstract GameOutcome CheckIsGameOver(PlayerArmyType playerWhoseTurnJustEnded);

		/// <summary>
		/// The primary camera of the active screen; null if there is no active screen.
		/// </summary>
		public Camera PrimaryCamera {
			// Null when no screen has been made active yet, so callers must check before using the
			// camera.
			get {
				Camera camera = null;
				if (GameData.ActiveScreen != null) {
					camera = GameData.ActiveScreen.PrimaryCamera;
				}
				return camera;
			}
		}

		/// <summary>
		/// Initializes this game controller.
		/// </summary>
		public GameController() {
			// Default on game ended behavior is to return to the lobby.
			this.GameEnded += OnGameEnded_ReturnToLobby;
		}

		/// <summary>
		/// Gracefully handles the event that the game has been aborted.  This event happens when someone
		/// leaves in the middle of a game without finishing it.  Since the game was not able to finish,
		/// no player wins or loses record gets updated.  This function fires the GameAborted event.
		/// </summary>
		public virtual void GameHasAborted() {
			// Listeners hear the abort before the end, so GameEnded handlers can already see that
			// the game was aborted.
			if (this.GameAborted != null) {
				this.GameAborted(this, new GameAbortedArgs());
			}
			// An abort always counts as an unfinished game, so no win or loss record is written.
			GameHasEnded(false);
		}

		/// <summary>
		/// Gracefully handles the event that the game has ended.  This event happens when the game is
		/// completely finished (either through a normal win or high scores to be recorded or through
		/// an abort).  This function fires the GameEnded event.
		/// </summary>
		/// <param name="gameFinished">Whether the game ended by running its course or not.</param>
		public virtual void GameHasEnded(bool gameFinished) {
			if (this.GameEnded != null) {
				this.GameEnded(this, new GameEndedArgs(gameFinished));
			}
		}

		/// <summary>
		/// Default behavior on game ended is to return to the lobby.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="args">Event arguments.</param>
		private void OnGameEnded_ReturnToLobby(object sender, GameEndedArgs args) {
			// A client disposes the session below, so later GameEnded calls must skip a disposed
			// session rather than touch it again.
			if (NetworkSession != null && !NetworkSession.IsDisposed) {
				if (NetworkSession.IsHost) {
					if (NetworkSession.SessionState == NetworkSessionState.Playing) {
						// Tell clients that the game has ended.
						NetworkSession.EndGame();
						// Update pushes the EndGame to clients now rather than waiting for the
						// next frame's idle update.
						NetworkSession.Update();
					}

					// Send the host back to the lobby
					GameData.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerLobby;
				}
				else {
					// Dispose of current session and return to menu
					NetworkSession.Dispose();
					// A client has no lobby of its own once the session is gone, so it goes to the
					// online main menu instead.
					GameData.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
				}
			}
		}

		/// <summary>
		/// Initializes the game controller.  Assumes game data has been set.
		/// </summary>
		public virtual void Initialize() { }

		/// <summary>
		/// Starts a new game.  Resets game data back to initial values.
		/// </summary>
		public virtual void NewGame() {
			GameData.NewGame();
		}

		/// <summary>
		/// Loads the content for this game controller.
		/// </summary>
		public void LoadContent() {

		}

		/// <summary>
		/// Handles idle updates for this game.  Idle updates are called whenever the game is loading or on the
		/// main menu.  The game can be considered to be in a state that is not currently in game until a new game
		/// is created.
		/// </summary>
		/// <param name="gameTime">The game time for the current frame.</param>
		public virtual void IdleUpdate(GameTime gameTime) {
			// Network state is pumped even off the game screens, so lobby and menu screens keep
			// getting session events.
			if (NetworkSession != null && !NetworkSession.IsDisposed) {
				// An event raised during Update can dispose the session, for example a client
				// ending the game.
				try {
					NetworkSession.Update();
				}
				// We caught this update because we already disposed of the session
				catch (System.ObjectDisposedException) {

				}
			}
		}

		/// <summary>
		/// Updates this game controller.
		/// </summary>
		/// <param name="gameTime">The game time for the current frame.</param>
		public virtual void Update(GameTime gameTime) {

			// Stored before anything else so code called later this frame sees the current time.
			CurrentGameTime = gameTime;

			// Runs first so a pulled controller pauses the game before this frame's input is read.
			HandleControllerDisconnection();

			// Network events are handled before player input, so a game ended remotely is seen
			// first.
			IdleUpdate(gameTime);

			// Collect player indexes that we've looked at, we don't want
			// to look at ones in LogicalGamers multiple times for flags like
			// starting a pause.
			playerIndexesLookedAt.Clear();
			
			// Now update players
			for (int i = 0; i < GameData.Players.Count; i++) {
				IPlayer<TPlayerData> player = GameData.Players[i];
				if (player.Data.LogicalGamerIndex != null) {
					// Several players can share one pad, so the lookup maps each logical gamer to
					// a physical pad index.
					PlayerIndex playerIndex = LogicalGamer.GetPlayerIndex((LogicalGamerIndex)player.Data.LogicalGamerIndex);
					// With a shared pad, one Start press would otherwise toggle pause once per
					// player and undo itself.
					if (!playerIndexesLookedAt.Contains(playerIndex)) {
						playerIndexesLookedAt.Add(playerIndex);

						// Handle Pause button pressed
						if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.Start)) {
							// Don't toggle pause when the game is not in progress
							if (!GameData.IsGameOver) {
								// Once an outcome is set, Start no longer pauses or resumes.
								TogglePause();
							}
						}

						// Handle input if the game is paused
						if (GameData.IsPaused) {
							// Only the first player on each pad reaches here, so one Back press
							// opens one quit prompt.
							ProcessPausedInput(playerIndex);
						}
					}
				}

				// Handle general per player logic.  This handles automated information sent by the player
				// controller class; we should not be handling any human input by the controller class, which
				// is handled in the player controller.
				if (player.Controller != null) {
					// This runs for every player, including players with no logical gamer index,
					// and it runs while paused too.
					player.Controller.Update(gameTime);
				}
			}
		}

		/// <summary>
		/// Handles controller input for when the game is paused.
		/// </summary>
		/// <param name="playerIndex">The Controller index the input came from.</param>
		protected virtual void ProcessPausedInput(PlayerIndex playerIndex) {
			// Did either player press the back button on his gamepad?
			if (InputHelper.GamePads[playerIndex].WasPressed(Buttons.Back)) {
				// Default button 0 is "Resume game", so dismissing or confirming by accident keeps
				// playing.
				GuideUtil.BeginShowMessageBox(
					playerIndex,
					quitVerificationTitle,
					quitVerificationMessage,
					quitVerificationButtons,
					0,
					MessageBoxIcon.Alert,
					result => {
						// Runs when the guide box closes; null means it was cancelled without a
						// choice.
						int? choice = GuideUtil.EndShowMessageBox(result);

						// Index 1 is "Quit to Main Menu" in quitVerificationButtons; the two must
						// stay in step.
						if (choice != null && choice == 1) {
							// They chose to leave the game and go back to the main menu
							GameData.IsPaused = false;
							// Set before the abort, but the default GameEnded handler overwrites
							// it in a network game (lobby or online menu).
							GameData.NextScreenIdentifier = ScreenIdentifier.MainMenu;
							GameHasAborted();
						}
					},
					null);
			}
		}

		/// <summary>
		/// Draws the game.
		/// </summary>
		/// <param name="gameTime">The game time for the current frame.</param>
		public virtual void Draw(GameTime gameTime) {

		}

		/// <summary>
		/// Sets the game type that will be played.
		/// </summary>
		/// <param name="gameType">The new game type.</param>
		public void SetGameType(string gameType) {
			// Checked against VALID_GAME_TYPES with Contains, so the string must match exactly,
			// including case.
			Assert.True(VALID_GAME_TYPES.Contains(gameType),
				"Game type: '" + gameType + "' is not valid for this game.");
			GameData.GameType = gameType;
		}
		/// <summary>
		/// Handles controllers disconnecting.
		/// </summary>
		public void HandleControllerDisconnection() {
			for (int i = 0; i < GameData.Players.Count; i++) {
				IPlayer<TPlayerData> player = GameData.Players[i];
				if (player.Data.LogicalGamerIndex != null) {
					// A player without a logical gamer index is never checked, so a non-pad player
					// cannot trigger this.
					if (GamePad.GetState(LogicalGamer.GetPlayerIndex((LogicalGamerIndex)player.Data.LogicalGamerIndex)).IsConnected == false) {
						// Silent so no sound or PauseToggled event fires each frame while the pad
						// stays unplugged.
						PauseSilently();
					}
				}
			}
		}

		/// <summary>
		/// Toggles the pause state of the game controller.
		/// </summary>
		public void TogglePause() {
			if (GameData.IsPaused) {
				UnPause();
			}
			else {
				Pause();
			}
		}

		/// <summary>
		/// Pauses the game.  Gives the player an option to return to the main menu without finishing.
		/// </summary>
		public void Pause() {
			// The pause sound plays and PauseToggled fires on every call, even when the game was
			// already paused.
			PauseSilently();
			Sound.PlayDirect(HiveSound.Pause);
			if (PauseToggled != null) {
				PauseToggled.Invoke(this, new PauseToggledEventArgs(GameData.IsPaused));
			}

			// Start or resume music ambiance channel
			if (_ambianceCue == null || _ambianceCue.IsDisposed) {
				// Ambiance plays during the pause; a disposed cue is replaced rather than resumed.
				_ambianceCue = Sound.Play(HiveSound.Music_Ambiance, false);
			}
			else if (_ambianceCue.IsPaused) {
				// A cue paused by UnPause carries on where it stopped instead of starting again.
				_ambianceCue.Resume();
			}
		}

		public void PauseSilently() {
			GameData.IsPaused = true;
		}

		/// <summary>
		/// Unpauses this game. 
		/// </summary>
		public void UnPause() {
			// The cue is kept, only paused, so the next Pause can resume it.
			UnPauseSilently();
			Sound.PlayDirect(HiveSound.Pause);
			if (PauseToggled != null) {
				PauseToggled.Invoke(this, new PauseToggledEventArgs(GameData.IsPaused));
			}

			// Pause music ambiance channel
			if (_ambianceCue != null && !_ambianceCue.IsDisposed) {
				_ambianceCue.Pause();
			}
		}

		public virtual void UnPauseSilently() {
			GameData.IsPaused = false;
		}

		/// <summary>
		/// The current network session.  Can be null for non-network games.
		/// </summary>
		public NetworkSession NetworkSession { get; set; }

		/// <summary>
		/// Gets whether this game is a network game.  This is defined by whether a network session
		/// has been set and the network session has not / is not scheduled to be disposed.
		/// </summary>
		public bool IsNetworkGame {
			get {
				// A disposed session no longer counts, so the flag turns false once the client
				// leaves.
				if (NetworkSession == null)
					return false;

				if (NetworkSession.IsDisposed)
					return false;

				return true;
			}
		}

		/// <summary>
		/// Gets the screen that loads after associated Loading Screen.  This is used to determine if we
		/// should enter the Main Menu with controllers connected on a resume or log into Xbox Live automatically.
		/// </summary>
		/// <returns>The screen id of the initial screen of the game.</returns>
		public virtual ScreenIdentifier GetInitialScreenIdentifier() {
			return ScreenIdentifier.MainMenu;
		}

		/// <summary>
		/// Here so the constructor can immediately register itself for events.  By the end of the
		/// constructor, player network functions will be valid.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="gamerJoinedEventArgs">Event arguments.</param>
		/// <remarks>
		/// This is found in GameController because the lobby and active game both use this function and
		/// we need the lobby to receive GamerJoined events when the game is not active.
		/// </remarks>
		public virtual void NetworkSession_GamerJoined(object sender, GamerJoinedEventArgs gamerJoinedEventArgs) {

		}

		/// <summary>
		/// Sent to all clients when a gamer has left the current network session.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="gamerLeftEventArgs">Event arguments.</param>
		public virtual void NetworkSession_GamerLeft(object sender, GamerLeftEventArgs gamerLeftEventArgs) {
			// Read before the host's EndGame below, which can take the session out of Playing.
			bool wasPlaying = NetworkSession.SessionState == NetworkSessionState.Playing;

			// End the game for everyone if this machine is the host
			if (NetworkSession.IsHost && wasPlaying) {
				// Tell clients that the game has ended.
				NetworkSession.EndGame();
				// The host also ends the game when a local gamer leaves; only the end below is
				// skipped.
				NetworkSession.Update();
			}

			// A local gamer leaving does not end this machine's game.
			if (gamerLeftEventArgs.Gamer.IsLocal) {
				return;
			}

			// End the game for remaining local players if someone else left
			if (wasPlaying) {
				// The host as well as a client: the session's GameEnded handler skips the host.
				GameHasEnded(false);
			}
		}

		/// <summary>
		/// Signals to all clients that a game has been started.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="gameStartedEventArgs">Event arguments.</param>
		public virtual void NetworkSession_GameStarted(object sender, GameStartedEventArgs gameStartedEventArgs) {

		}

		/// <summary>
		/// Signals to all clients that the current game is over.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="gameEndedEventArgs">Event arguments.</param>
		public virtual void NetworkSession_GameEnded(object sender, GameEndedEventArgs gameEndedEventArgs) {
			// Send players to proper screen
			if (!NetworkSession.IsHost) {
				// The host already ran GameHasEnded when it called EndGame, so only clients react
				// here.
				GameHasEnded(true);
			}
		}

		/// <summary>
		/// Signals to all clients that the active session has ended.
		/// </summary>
		/// <param name="sender">Who sent the event.</param>
		/// <param name="networkSessionEndedEventArgs">Event arguments.</param>
		public virtual void NetworkSession_SessionEnded(object sender, NetworkSessionEndedEventArgs networkSessionEndedEventArgs) {

			// Send players back to main menu
			Logger.log(LogLevel.INFO, "Network session ended. Reason: " + networkSessionEndedEventArgs.EndReason);

			// The session may already be cleared by the time it is reported ended.
			if (NetworkSession != null) {
				if (NetworkSession.SessionState == NetworkSessionState.Playing) {
					NetworkSession.EndGame();
					NetworkSession.Update();
				}
			}

			// Always sent to the online main menu, whatever the end reason was.
			GameData.NextScreenIdentifier = ScreenIdentifier.OnlineMultiplayerMainMenu;
		}

		public virtual void HookNetworkSessionEvents() {
			// Not guarded against repeat calls: calling this twice subscribes every handler twice.
			NetworkSession.GamerJoined += NetworkSession_GamerJoined;
			NetworkSession.GamerLeft += NetworkSession_GamerLeft;
			NetworkSession.GameStarted += NetworkSession_GameStarted;
			NetworkSession.GameEnded += NetworkSession_GameEnded;
			NetworkSession.SessionEnded += NetworkSession_SessionEnded;
		}
	}
}
