#region Using Directives


using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

using AlreVan.BoardGames.Hive.Plies;
using AlreVan.BoardGames.Hive.GamePieces;
using AlreVan.GameCommon;

#endregion

namespace AlreVan.BoardGames.Hive
{
    public class HiveRemotePlayerController : HivePlayerController
    {
        private PacketReader _packetReader;

        public HiveRemotePlayerController(IPlayer<HivePlayerData> player, HiveController gameController)
            : base(player, gameController)
        {
            // One reader is reused for every received packet.
            this._packetReader = new PacketReader();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Packets are only read while the game is active, this player is taking part in turns,
            // and the session is alive.
            if (!this.GameController.GameData.IsPaused &&
                !this.GameController.GameData.IsGameOver &&
                this.Player.Data.TurnMode != TurnMode.Inactive &&
                this.GameController.NetworkSession != null &&
                !this.GameController.NetworkSession.IsDisposed)
            {
                // this is not a local human player interface - so read network data
                // check each local gamer on this machine (machines can have multiple local profiles)
                IHivePly ply = null;

                foreach (LocalNetworkGamer localGamer in this.GameController.NetworkSession.LocalGamers)
                {
                    // Every queued packet is drained each update. Only the most recent ply from a
                    // non-local sender is kept.
                    while (localGamer.IsDataAvailable)
                    {
                        NetworkGamer remoteGamer;
                        localGamer.ReceiveData(_packetReader, out remoteGamer);
                        // Data sent by local gamers is skipped, so a machine does not replay its
                        // own moves, and so is data whose sender has left the session (null).
                        if (remoteGamer != null && !remoteGamer.IsLocal)
                        {
                            ply = HivePly<HivePly_Pass>.Read(this._packetReader);
                        }
                    }
                }

                if (ply != null)
                {
                    // At most one ply is applied per update.
                    this.EnactPly(ply);
                }
            }
        }
    }
}
