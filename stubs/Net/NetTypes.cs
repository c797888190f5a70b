// Stand-in for XNA's Microsoft.Xna.Framework.Net: enums, session properties, find results, event args and
// the exception of the loopback session in NetworkSession.cs.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Only PlayerMatch exists here; XNA also has Local, SystemLink and Ranked sessions.
    /// </summary>
    public enum NetworkSessionType { PlayerMatch }

    public enum NetworkSessionState { Lobby, Playing, Ended }

    /// <summary>
    /// Two of XNA's end reasons; ClientSignedOut and RemovedByHost are not defined here.
    /// </summary>
    public enum NetworkSessionEndReason { HostEndedSession, Disconnected }

    /// <summary>
    /// Lacks XNA's ReliableInOrder and Chat members.
    /// </summary>
    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2 }

    /// <summary>Eight optional integer slots the host sets and joiners receive; a search matches the slots it sets.</summary>
    public sealed class NetworkSessionProperties
    {
        private readonly int?[] _values = new int?[8];

        public NetworkSessionProperties() { }

        public int? this[int index]
        {
            get { return _values[index]; }
            set { _values[index] = value; }
        }

        internal bool Matches(NetworkSessionProperties search)
        {
            for (int i = 0; search != null && i < _values.Length; i++)
            {
                if (search[i].HasValue && search[i] != _values[i])
                    return false;
            }
            return true;
        }

        internal void Write(BinaryWriter writer)
        {
            foreach (int? value in _values)
            {
                writer.Write(value.HasValue);
                writer.Write(value ?? 0);
            }
        }

        internal static NetworkSessionProperties Read(BinaryReader reader)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; i < properties._values.Length; i++)
            {
                bool hasValue = reader.ReadBoolean();
                int value = reader.ReadInt32();
                properties[i] = hasValue ? value : (int?)null;
            }
            return properties;
        }
    }

    /// <summary>A session found on this machine: its loopback port and the local gamers that searched.</summary>
    public sealed class AvailableNetworkSession
    {
        internal AvailableNetworkSession(int port, string hostGamertag, int openPublicGamerSlots, List<SignedInGamer> localGamers)
        {
            Port = port;
            HostGamertag = hostGamertag;
            OpenPublicGamerSlots = openPublicGamerSlots;
            LocalGamers = localGamers;
        }

        internal int Port { get; }
        internal List<SignedInGamer> LocalGamers { get; }
        public int OpenPublicGamerSlots { get; }
        public string HostGamertag { get; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>
    /// No Gamer property here, unlike XNA's GamerJoinedEventArgs, which names the gamer who joined.
    /// </summary>
    public class GamerJoinedEventArgs : EventArgs { }

    public class GamerLeftEventArgs : EventArgs
    {
        internal GamerLeftEventArgs(NetworkGamer gamer) { Gamer = gamer; }
        public NetworkGamer Gamer { get; }
    }

    public class GameStartedEventArgs : EventArgs { }

    public class GameEndedEventArgs : EventArgs { }

    /// <summary>Never raised: this stand-in has no invites.</summary>
    public class InviteAcceptedEventArgs : EventArgs { }

    public class NetworkSessionEndedEventArgs : EventArgs
    {
        internal NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) { EndReason = endReason; }
        public NetworkSessionEndReason EndReason { get; }
    }

    public class NetworkException : Exception
    {
        public NetworkException(string message, Exception innerException = null) : base(message, innerException) { }
    }

    /// <summary>
    /// Only BinaryWriter's own overloads exist here; XNA's Vector, Matrix and Quaternion writes are
    /// absent, as are the matching reads on PacketReader.
    /// </summary>
    public class PacketWriter : BinaryWriter
    {
        public PacketWriter() : base(new MemoryStream()) { }

        /// <summary>Returns what was written and empties the writer.</summary>
        internal byte[] TakeData()
        {
            Flush();
            MemoryStream stream = (MemoryStream)BaseStream;
            byte[] data = stream.ToArray();
            stream.SetLength(0);
            return data;
        }
    }

    public class PacketReader : BinaryReader
    {
        public PacketReader() : base(new MemoryStream()) { }

        /// <summary>Replaces the contents with one received packet and rewinds.</summary>
        internal void SetData(byte[] data)
        {
            MemoryStream stream = (MemoryStream)BaseStream;
            stream.SetLength(0);
            stream.Write(data, 0, data.Length);
            stream.Position = 0;
        }
    }
}
