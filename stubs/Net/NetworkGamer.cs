// Stand-in for XNA's Microsoft.Xna.Framework.Net gamers: a member of a loopback NetworkSession. Ids and
// gamertags are given out by the host; IsReady travels to the other peers.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal readonly byte Id;
        internal bool Ready;

        internal NetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost) : base(gamertag)
        {
            Session = session;
            Id = id;
            IsHost = isHost;
        }

        public NetworkSession Session { get; }
        public bool IsHost { get; }
        public bool IsLocal { get { return this is LocalNetworkGamer; } }
        public bool IsGuest { get { return false; } }

        /// <summary>Set by the gamer's own machine; the value reaches the other peers.</summary>
        public bool IsReady
        {
            get { return Ready; }
            set { Session.SetReady(this, value); }
        }
    }

    public sealed class LocalNetworkGamer : NetworkGamer
    {
        // Packets for this gamer, filled by the session under its lock.
        internal readonly Queue<KeyValuePair<NetworkGamer, byte[]>> Inbox = new Queue<KeyValuePair<NetworkGamer, byte[]>>();

        internal LocalNetworkGamer(NetworkSession session, byte id, string gamertag, bool isHost)
            : base(session, id, gamertag, isHost) { }

        public bool IsDataAvailable
        {
            get { lock (Session.Lock) return Inbox.Count > 0; }
        }

        /// <summary>Takes the oldest packet into <paramref name="data"/> (rewound); throws if none is waiting.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            KeyValuePair<NetworkGamer, byte[]> packet;
            lock (Session.Lock) packet = Inbox.Dequeue();
            // As in XNA, the sender is null once it has left the session.
            sender = Session.AllGamers.Contains(packet.Key) ? packet.Key : null;
            data.SetData(packet.Value);
            return packet.Value.Length;
        }

        /// <summary>Sends to every gamer in the session, this one included, reliably and in order; empties the writer.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            Session.Broadcast(this, data.TakeData());
        }
    }
}
