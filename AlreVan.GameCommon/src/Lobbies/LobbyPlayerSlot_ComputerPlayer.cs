using System;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Graphics;

namespace AlreVan.GameCommon.Lobbies
{
    /// <summary>
    /// LobbyPlayerSlot for a computer player (this should only be used for single player games!).
    /// </summary>
    public class LobbyPlayerSlot_ComputerPlayer : LobbyPlayerSlot
    {
        private static String DEFAULT_AI_GAMERPIC = "Textures/64px-default_ai_gamer_picture";

        private String _displayName;
        private String _gamerPictureString;
        private Texture2D _gamerPicture;

        public LobbyPlayerSlot_ComputerPlayer(String playerName) : this(playerName, DEFAULT_AI_GAMERPIC) { }
        public LobbyPlayerSlot_ComputerPlayer(String playerName, String gamerPictureTextureString)
        {
            // A computer player has no controller, so no gamer index is assigned.
            this.LogicalGamerIndex = null;
            // The slot is always occupied and ready, so a lobby waiting on readiness never waits
            // on it.
            IsOccupied = true;
            IsReady = true;
            this._displayName = playerName;
            this._gamerPictureString = gamerPictureTextureString;
        }

        /// <summary>
        /// Does nothing except return. This player doesn't need to be kept up to date
        /// 
        /// (it may be useful to put a low-pass filter on this or something to make it
        /// seem like it's "thinking"?)
        /// </summary>
        public override void RefreshSlot(NetworkSession currentNetworkSession)
        {
        }

        public override String GetPlayerName()
        {
            return this._displayName;
        }

        /// <summary>
        /// The picture is loaded on first request; with a null or empty picture name it stays null
        /// and every call retries LoadContent.
        /// </summary>
        public override Texture2D GetGamerPicture()
        {
            if (_gamerPicture == null)
            {
                LoadContent();
            }
            return _gamerPicture;
        }

        public override void LoadContent()
        {
            base.LoadContent();
            // An empty picture name means no picture, not a content load of an empty path.
            if (!String.IsNullOrEmpty(_gamerPictureString))
            {
                _gamerPicture = MotiveUtil.LoadContent<Texture2D>(_gamerPictureString);
            }
        }
    }
}
