/*
 * Declares the contracts shared by a game, its controller and its objects, plus the fixed sound
 * identifiers. IGame ties together a service container, the game data and the controller. The
 * generic controller interface also inherits the untyped IGameController, so code without the type
 * parameters can still drive pause, update and network handling. The generic base GameController
 * implements these controller members.
 */
using AlreVan.GameCommon.Animations;
using System;
using System.Collections.Generic;

namespace AlreVan.GameCommon
{
	/// <summary>
	/// The self-referencing constraint lets CopyTo take the concrete type and lets a factory make
	/// instances with new().
	/// </summary>
	public interface IFactoryCreatable<T> : IDisposable where T : IFactoryCreatable<T>, new()
	{
		// Methods
		void Initialize();
		void Initialize(bool Setting);
		void Initialize(int Capacity);
		void Initialize(object A);
		void Initialize(object A, object B);
		void CopyTo(T Dest);
	}
}

namespace AlreVan.GameCommon
{
	public interface IEntity : IAnimatableObject
	{
		// Properties
		Microsoft.Xna.Framework.Vector3 Position { get; set; }
		Microsoft.Xna.Framework.Vector3 Scale { get; set; }
		Microsoft.Xna.Framework.Quaternion Rotation { get; set; }
		Microsoft.Xna.Framework.Matrix Transform { get; }
	}
}

namespace AlreVan.GameCommon
{
	/// <summary>
	/// Numeric values are given explicitly so they stay fixed if members are reordered.
	/// </summary>
	public enum HiveSound : int
	{
		Forbidden = 0,
		Navigate = 1,
		Place_Tile = 2,
		Music_Game = 3,
		/// <summary>
		/// GameController plays this while paused and only pauses the cue on unpause, so the next
		/// pause resumes it.
		/// </summary>
		Music_Ambiance = 4,
		Quick_Match = 5,
		/// <summary>
		/// GameController plays this on both pausing and unpausing.
		/// </summary>
		Pause = 6,
		Game_Start = 7,
		Notification = 8,
		Win = 9,
		Tie = 10,
		Loss = 11,
		Menu_Click = 12,
		Insect_Move = 13,
		Concept_Music = 14,
		BG_Inventor = 15,
		HiveSong4 = 16,
		MAIN_MENU_MUSIC = 17,
		MusicTitle = 18,
		PutTheUnreachablesToSea = 19,
		hive_musicMenuLoop = 20,
		MenuMusic = 21,
		MusicTransitionScreen = 22,
		Split = 23,
		Denied = 24,
		CannotCycle = 25,
		HivePiecePlacement = 26,
		EffectSlidePiece = 27,
		ChoosePiece = 28,
	}
}

namespace AlreVan.GameCommon
{
	public interface IGame
	{
		// Properties
		Microsoft.Xna.Framework.GameServiceContainer Services { get; }
		IGameData Data { get; }
		IGameController Controller { get; }
	}
}

namespace AlreVan.GameCommon
{
	public interface IGameController
	{
		// Properties
		Camera PrimaryCamera { get; }
		Microsoft.Xna.Framework.Net.NetworkSession NetworkSession { get; set; }
		/// <summary>
		/// In GameController this is false both for no session and for a disposed one.
		/// </summary>
		bool IsNetworkGame { get; }
		Microsoft.Xna.Framework.GameTime CurrentGameTime { get; set; }
		// Methods
		void LoadSettings();
		/// <summary>
		/// GameController pumps the network session here and ignores ObjectDisposedException, since
		/// an event raised during the pump can dispose the session.
		/// </summary>
		void IdleUpdate( Microsoft.Xna.Framework.GameTime GameTime );
		/// <summary>
		/// GameController's version stores the time, checks for unplugged pads and runs IdleUpdate
		/// before it reads any pad input.
		/// </summary>
		void Update( Microsoft.Xna.Framework.GameTime GameTime );
		void Draw( Microsoft.Xna.Framework.GameTime GameTime );
		void TogglePause();
		void Pause();
		/// <summary>
		/// Sets only the flag, with no sound or PauseToggled event, so it can run every frame while
		/// a pad is unplugged.
		/// </summary>
		void PauseSilently();
		void UnPause();
		void UnPauseSilently();
		void Initialize();
		void NewGame();
		IReadOnlyList<string> VALID_GAME_TYPES { get; }
		/// <summary>
		/// The name must match an entry of VALID_GAME_TYPES exactly, or an assertion fails.
		/// </summary>
		void SetGameType( string gameType );
		ScreenIdentifier GetInitialScreenIdentifier();
		/// <summary>
		/// Returns null while the game is not over.
		/// </summary>
		GameOutcome CheckIsGameOver( PlayerArmyType playerWhoseTurnJustEnded );
		// Events
		event EventHandler<GameAbortedArgs> GameAborted;
		event EventHandler<GameEndedArgs> GameEnded;
		event EventHandler<PauseToggledEventArgs> PauseToggled;
		/// <summary>
		/// Raises GameAborted first, then ends the game as unfinished.
		/// </summary>
		void GameHasAborted();
		void GameHasEnded( bool gameFinished );
		/// <summary>
		/// NetworkSession must be set first, since its events are subscribed directly.
		/// </summary>
		void HookNetworkSessionEvents();
	}
}

namespace AlreVan.GameCommon
{
	/// <summary>
	/// Inherits the untyped IGameController, so code that does not know the generic types can still
	/// drive the controller.
	/// </summary>
	public interface IGameController<TGameData, TGameSettings, TPlayerData> : IGameController<TPlayerData>, IGameController where TGameData : IGameData<TGameSettings, TPlayerData>, new() where TGameSettings : IGameSettings, new() where TPlayerData : IPlayerData, new()
	{
		// Properties
		TGameData GameData { get; }
		// Methods
		void ConfigureByGameSettings( TGameSettings gameSettings );
		System.Collections.Generic.Dictionary<ScreenIdentifier, IScreen> BuildScreenMap( Game<TGameData, TGameSettings, TPlayerData> Game );
	}
}
