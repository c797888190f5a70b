using Microsoft.Xna.Framework;
using System;
using System.Linq;

namespace AlreVan.GameCommon {
    /// <summary>
    /// A human or computer Player
    /// </summary>
    /// <typeparam name="TPlayerData">Type of Player Data used in the
    /// current game</typeparam>
    public interface IPlayer<TPlayerData>
            where TPlayerData : IPlayerData, new() {
        
        /// <summary>
        /// The Player Controller associated with this Player,
        /// used for updates
        /// </summary>
        IPlayerController<TPlayerData> Controller { get; set; }
        /// <summary>
        /// Data and properties for this Player
        /// </summary>
        TPlayerData Data { get; }
        /// <summary>
        /// Whether this Player's input comes from the machine
        /// the game is running on.  True for local human players,
        /// false for network human players and computer players.
        /// </summary>
        bool IsLocal { get; }
        /// <summary>
        /// Whether this Player is a human or computer Player
        /// </summary>
        bool IsHuman { get; }
        /// <summary>
        /// Human player who supplies input through the current machine
        /// </summary>
        bool IsLocalHuman { get; }

        /// <summary>
        /// These overloads mirror the GamerServices presence settings; only the generic player
        /// exposes them.
        /// </summary>
        void SetGamerPresence(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode presenceMode);

        /// <summary>
        /// The extra value goes with presence modes that show a number.
        /// </summary>
        void SetGamerPresence(Microsoft.Xna.Framework.GamerServices.GamerPresenceMode presenceMode, int presenceValue);
    }

    
    /// <summary>
    /// Non-generic part of a Player Data class, to support Player
    /// access to members in the game-specific PlayerData derived
    /// classes
    /// </summary>
    public interface IPlayer {
        /// <summary>
        /// The non-generic player mirrors the generic one, so code that does not know the game's
        /// data type can still reach controller and data.
        /// </summary>
        IPlayerController Controller {
            get;
            set;
        }
        IPlayerData Data {
            get;
        }
        bool IsLocal {
            get;
        }
        bool IsHuman {
            get;
        }
        bool IsLocalHuman {
            get;
        }
    }

    /// <summary>
    /// Non-generic part of a Player Controller class, to
    /// support View Model communication with the game Data Model
    /// </summary>
    public interface IPlayerController {
        /// <summary>
        /// Executed every Update by the AvatarScreenLayer
        /// </summary>
        /// <param name="gameTime">XNA type indicating time info</param>
        void Update(GameTime gameTime);
        /// <summary>
        /// Executed at the StartOfTurn, to allow Computer players to
        /// calculate their moves
        /// </summary>
        void OnTurnStart();
        /// <summary>
        /// Executed at the EndOfTurn, to allow Computer players to
        /// calculate their moves.
        /// </summary>
        void OnTurnEnd();
        /// <summary>
        /// The controller reports IsHuman by itself, apart from IPlayer.IsHuman, so the two can be
        /// read separately.
        /// </summary>
        bool IsHuman { get; }
    }

    /// <summary>
    /// Logic/Control for a player.
    /// Example: This would be the "ReversiPlayerController" in a game of Reversi
    /// </summary>
    public interface IPlayerController<TPlayerData> : IPlayerController
            where TPlayerData : IPlayerData, new() {
        /// <summary>
        /// A controller points back at its player, so player and controller form a two-way link
        /// that both sides must keep in step.
        /// </summary>
        IPlayer<TPlayerData> Player { get; }
        IGameController<TPlayerData> GameController { get; }
    }
    /// <summary>
    /// Logic/Control for a player
    /// Example: This would be the "ReversiPlayerController" in a game of Reversi
    /// </summary>
    public interface IPlayerController<TPlayerData, TGameController> : IPlayerController<TPlayerData>
            where TPlayerData : IPlayerData, new()
            where TGameController : IGameController<TPlayerData> {
        /// <summary>
        /// This hides the base GameController to give a game-specific type; the base property still
        /// returns the same controller seen as IGameController&lt;TPlayerData&gt;.
        /// </summary>
        new TGameController GameController { get; }
    }
}
