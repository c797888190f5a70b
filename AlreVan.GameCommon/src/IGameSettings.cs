using Microsoft.Xna.Framework.Net;

namespace AlreVan.GameCommon {
    public interface IGameSettings{
        /// <summary>
        /// This will be loosely abstract, but almost always: Reset options to default
        /// </summary>
        void RestoreDefaults();
        /// <summary>
        /// This is kind of junky, but allows me to generically generate draw menus for
        /// all the games.
        /// </summary>
        NetworkSessionProperties ToNetworkSessionProperties();
        void LoadFromNetworkSessionProperties(NetworkSessionProperties networkSessionProperties);
    }

}
