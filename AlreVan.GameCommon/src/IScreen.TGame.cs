using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AlreVan.GameCommon {
    /// <summary>
    /// Common core functionality across all Screens
    /// </summary>
    public interface IScreen<TGameData, TGameSettings, TPlayerData, TBackgroundLayer>
        : IScreen
            where TGameData : IGameData<TGameSettings, TPlayerData>, new()
            where TGameSettings : IGameSettings, new()
            where TPlayerData : IPlayerData, new()
            where TBackgroundLayer : IBackgroundLayer {
        /// <summary>
        /// Rather than forcing the using Screen to couple itself
        /// with a specific data type, it should suffice for a Screen
        /// to couple itself to its Game.
        /// </summary>
        new Game<TGameData, TGameSettings, TPlayerData> Game { get; }
    }
}
