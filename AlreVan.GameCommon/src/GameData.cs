using System;
using System.Collections.Generic;
using System.Linq;

namespace AlreVan.GameCommon {
	/// <summary>
	/// Abstract gamedata implementation.
	/// </summary>
	/// <typeparam name="TGameSettings"></typeparam>
	/// <typeparam name="TPlayerData"></typeparam>
	public abstract class GameData<TGameSettings, TPlayerData> : IGameData<TGameSettings, TPlayerData>
		where TPlayerData : IPlayerData, new()
		where TGameSettings : IGameSettings, new() {

		/// <summary>
		/// Fires when the players list is changed.
		/// </summary>
		public event EventHandler<PlayersChangedEventArgs<TPlayerData>> PlayersChanged;

		private BList<IPlayer<TPlayerData>> players = new BList<IPlayer<TPlayerData>>();

		/// <summary>
		/// All the players in the game.
		/// </summary>
		System.Collections.IEnumerable IGameData.Players {
			// The untyped view hands out the same live list object.
			get { return players; }
		}

		/// <summary>
		/// All players in the game.
		/// </summary>
		public IReadOnlyList<IPlayer<TPlayerData>> Players { get { return players; } }

		/// <summary>
		/// Fires when the pause state of this game changes.
		/// </summary>
		public event EventHandler<System.EventArgs> PauseStateChanged;

		/// <summary>
		/// The game settings
		/// </summary>
		public TGameSettings GameSettings { get; set; }

		/// <summary>
		/// The current game type in play.
		/// </summary>
		public string GameType { get; set; }
		
		/// <summary>
		/// Whether the game is paused.
		/// </summary>
		private bool isPaused;
		public bool IsPaused {
			get { return isPaused; }
			set {
				// The event fires only on a real change, so setting the same value again is
				// silent.
				if (isPaused != value) {
					isPaused = value;
					if (PauseStateChanged != null) {
						PauseStateChanged(this, System.EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Event that fires when the game over state has been changed--this is game over when every
		/// ply has been removed from the board.
		/// </summary>
		public event EventHandler<System.EventArgs> GameOverStateChangedCallback;
		
		/// <summary>
		/// Fires when a plys animations have finished and the next step of game play can commence
		/// </summary>
		public event EventHandler<System.EventArgs> PlyAnimationFinished;
		/// <summary>
		/// Fires the PlyAnimationFinished event.
		/// </summary>
		public void FirePlyAnimationFinished() {
			if (PlyAnimationFinished != null) {
				PlyAnimationFinished(this, System.EventArgs.Empty);
			}
		}

		private GameOutcome _gameOutcome;

		/// <summary>
		/// The outcome of the game; null while the game is not over.
		/// </summary>
		public GameOutcome GameOutcome {
			get { return _gameOutcome; }
			set {
				// Only a change between null and non-null is stored; swapping one outcome for
				// another is ignored and the old outcome stays.
				if ((this.GameOutcome == null && value != null) || (this.GameOutcome != null && value == null)) {
					_gameOutcome = value;
					if (GameOverStateChangedCallback != null) {
						GameOverStateChangedCallback(this, System.EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// Gets whether the game is over.
		/// </summary>
		public bool IsGameOver {
			get {
				return GameOutcome != null;
			}
		}

		/// <summary>
		/// The next identifier to scroll to after the active loading screen has finished.
		/// </summary>
		public ScreenIdentifier NextScreenIdentifier { get; set; }

		/// <summary>
		/// Initializes the game data.
		/// </summary>
		public GameData() {
			// Set before NewGame so overrides of NewGame called from here see the value.
			NumHighScoresToTrack = 11;
			// Virtual call from the constructor: a derived NewGame runs before the derived
			// constructor body.
			NewGame();
		}

		/// <summary>
		/// Restarts the game.
		/// </summary>
		public virtual void NewGame() {
			NextScreenIdentifier = ScreenIdentifier.None;

			// For a value-type settings default (non-null) is used; for a reference type a new
			// instance is made.
			if (default(TGameSettings) != null) {
				GameSettings = default(TGameSettings);
			}
			else {
				GameSettings = new TGameSettings();
			}
		}

		private IScreen activeScreen;

		/// <summary>
		/// The currently active screen.
		/// </summary>
		public IScreen ActiveScreen {
			get { return activeScreen; }
		}

		/// <summary>
		/// Sets the currently active screen.
		/// </summary>
		/// <param name="Screen">The new currently active screen.</param>
		public void SetActiveScreen(IScreen Screen) {
			activeScreen = Screen;
		}

		#region GameData Players and related methods

		/// <summary>
		/// Clears the players list.
		/// </summary>
		public void ClearPlayers() {
			// Captured before clearing so handlers get the removed players.
			IPlayer<TPlayerData>[] playersAsArray = players.ToArray();
			players.Clear();
			if (PlayersChanged != null) {
				// The players list is already empty when handlers run.
				PlayersChanged(this, new PlayersChangedEventArgs<TPlayerData>(null, playersAsArray));
			}
		}
	
		void IGameData.AddPlayer(IPlayer Player) {
			// A player of another data type is dropped without any error.
			if (Player is IPlayer<TPlayerData>) {
				AddPlayer((IPlayer<TPlayerData>)Player);
			}
		}

		/// <summary>
		/// Adds a new player to the game.  Used in local games.
		/// </summary>
		/// <param name="Player">The player to add</param>
		public void AddPlayer(IPlayer<TPlayerData> Player) {
			// Duplicates are not checked, so the same player can be added twice and reported
			// twice.
			players.Add(Player);
			if (PlayersChanged != null) {
				PlayersChanged(this, new PlayersChangedEventArgs<TPlayerData>(new List<IPlayer<TPlayerData>>() { Player }, null));
			}
		}

		/// <summary>
		/// Called when changes are made directly to the players dictionary to reorganize the way players are
		/// displayed in the scoreboard.
		/// </summary>
		public void PlayersHaveBeenChanged() {
			if (PlayersChanged != null) {
				// Every player is reported as both removed and added, so listeners rebuild their
				// whole view.
				PlayersChanged(this, new PlayersChangedEventArgs<TPlayerData>(this.players.ToArray(), this.players.ToArray()));
			}
		}

		/// <summary>
		/// Gets a player given its player army type.
		/// </summary>
		/// <param name="playerArmyType">The player army type.</param>
		/// <returns>The player that uses that player army; null if not found.</returns>
		public IPlayer GetPlayerByPlayerArmyType(PlayerArmyType playerArmyType) {
			IPlayer player = null;
			foreach (IPlayer p in players) {
				// The first match in list order wins.
				if (p.Data.PlayerArmyType.Equals(playerArmyType)) {
					player = p;
					break;
				}
			}
			return player;
		}

		#endregion GameData Players

		/// <summary>
		/// The number of high scores to track.
		/// </summary>
		public int NumHighScoresToTrack { get; protected set; }

	}
}
