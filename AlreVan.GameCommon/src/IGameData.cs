using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Net;

namespace AlreVan.GameCommon {
    /// <summary>
    /// An alternate version of IGame that doesn't rely on interface-inheritance.
    /// This solves a problem I'm having converting derived classes to inherit
    /// from base classes.
    /// </summary>
    public interface IGameData {
        event EventHandler<EventArgs> PauseStateChanged;
        event EventHandler<EventArgs> GameOverStateChangedCallback;
        event EventHandler<EventArgs> PlyAnimationFinished;
        IEnumerable Players {
            get;
        }
        bool IsPaused { get; set; }
        bool IsGameOver { get; }
        GameOutcome GameOutcome { get; set; }
        ScreenIdentifier NextScreenIdentifier { get; set; }
        IScreen ActiveScreen { get; }
        string GameType {get;set;}
        int NumHighScoresToTrack {get;}

        void NewGame();
        void ClearPlayers();
        void AddPlayer(IPlayer Player);
        IPlayer GetPlayerByPlayerArmyType(PlayerArmyType playerArmyType);
        void SetActiveScreen(IScreen Screen);
    }

    /// <summary>
    /// This is how game Data ought to look
    /// </summary>
    /// <typeparam name="TGameSettings">Game-Specific</typeparam>
    /// <typeparam name="TPlayerData">Game-Specific</typeparam>
    public interface IGameData<TGameSettings,TPlayerData> : IGameData
            where TGameSettings : IGameSettings, new()
            where TPlayerData : IPlayerData, new() {
        /// <summary>
        /// This is raised with the typed player data, unlike the non-generic events above, which
        /// carry bare EventArgs.
        /// </summary>
        event EventHandler<PlayersChangedEventArgs<TPlayerData>> PlayersChanged;
        TGameSettings GameSettings {get;}
        /// <summary>
        /// This hides the non-generic IEnumerable Players, so a caller holding the typed interface
        /// gets the typed list, while one holding IGameData gets only the plain enumeration.
        /// </summary>
        IReadOnlyList<IPlayer<TPlayerData>> Players { get; }
        /// <summary>
        /// This overload sits beside the non-generic AddPlayer(IPlayer); which one binds depends on
        /// the static type of the argument.
        /// </summary>
        void AddPlayer(IPlayer<TPlayerData> Player);
    }
}
