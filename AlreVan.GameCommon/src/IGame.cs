using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon {
    /// <summary>
    /// Functionality any game, base or derived, needs to support
    /// </summary>
    public interface IGame<TGameSettings,TPlayerData> : IGame 
            where TGameSettings : IGameSettings, new()
            where TPlayerData : IPlayerData, new() {
        /// <summary>
        /// The property is typed to the interface, so a game exposes its data without tying callers
        /// to a concrete data class.
        /// </summary>
        IGameData< TGameSettings, TPlayerData> Data { get; }
    }


    /// <summary>
    /// Functionality any game, base or derived, needs to support
    /// </summary>
    public interface IGame<TGameData, TGameSettings, TPlayerData> : IGame<TGameSettings,TPlayerData>, IGame
        where TGameData : IGameData<TGameSettings, TPlayerData>, new()
        where TGameSettings : IGameSettings, new()
        where TPlayerData : IPlayerData, new() {
        /// <summary>
        /// TGameData is a separate type argument here, so the controller can be typed to the
        /// concrete data class, which must have a parameterless constructor.
        /// </summary>
        IGameController<TGameData, TGameSettings, TPlayerData> Controller { get; }
        
    }
}
