/*
 * Draws with a GameTime. The generic form adds a PlayerData property typed to the game's player
 * data.
 */
using Microsoft.Xna.Framework;

namespace AlreVan.GameCommon {
    public interface IHud {
        void Draw(GameTime GameTime);
    }

    public interface IHud<TPlayerData> : IHud
        where TPlayerData : IPlayerData, new() {
        TPlayerData PlayerData { get; }
    }
}
