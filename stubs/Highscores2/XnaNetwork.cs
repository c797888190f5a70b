// Stand-in for the outside library Highscores2's score sharing over the network: there are no peers, so no
// session is ever established and nothing is shared.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Net;

namespace Highscores2
{
    public sealed class XnaNetwork : IDisposable
    {
        private XnaNetwork()
        {
        }

        public static XnaNetwork Attach(Game game)
        {
            return new XnaNetwork();
        }

        public event EventHandler SessionDisconnected;
        public event EventHandler TryingConnection;
        public event SessionEstablishedHandler SessionEstablished;
        public event GamerEventHandler GamerJoined;
        public event GamerEventHandler GamerLeft;
        public event MessageEventHandler ErrorMessage;

        public void RemoveFromGame(Game game)
        {
        }

        public void ShareSomeHighscores()
        {
        }

        /// <summary>Always null: no sharing session exists.</summary>
        public NetworkSession CurrentSession()
        {
            return null;
        }

        public void Dispose()
        {
        }
    }
}
