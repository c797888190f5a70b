using Microsoft.Xna.Framework.Net;

namespace AlreVan.GameCommon {
    /// <summary>
    /// Implemented by a PlayerData to allow them to access the GamerServices
    /// NetworkGamer class, which is necessary to get Gamer info like Gamertag which
    /// is not currently exposed in the GamerServices API.
    /// </summary>
    public interface IRemotePlayerData : IPlayerData {
        /// <summary>
        /// The gamer is settable, so it can be attached after the player data is built.
        /// </summary>
        NetworkGamer NetworkGamer { get; set; }
    }
}
