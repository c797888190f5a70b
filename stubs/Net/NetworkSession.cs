// Stand-in for XNA's Microsoft.Xna.Framework.Net.NetworkSession: two copies of the game on this machine meet
// over loopback TCP. A host listens on the first free port of 127.0.0.1:HIVE_NET_PORT (default 29170) .. +7;
// finding asks each of those ports; joiners talk only to the host, which relays. State changes as messages
// arrive; events are queued and raised from Update() on the caller's thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public sealed class NetworkSession : IDisposable
    {
        private const int PortCount = 8;
        private static readonly int BasePort =
            int.TryParse(Environment.GetEnvironmentVariable("HIVE_NET_PORT"), out int port) ? port : 29170;

        // Message types: query/info, join/welcome/no, gamer added/removed, ready, state, data.
        private const byte Query = (byte)'Q', Info = (byte)'I', JoinRequest = (byte)'J', Welcome = (byte)'W',
            Refused = (byte)'N', Added = (byte)'+', Removed = (byte)'-', ReadyFlag = (byte)'R', State = (byte)'S', Data = (byte)'D';

        internal readonly object Lock = new object();
        private readonly List<NetworkGamer> _gamers = new List<NetworkGamer>();
        private readonly List<Connection> _peers = new List<Connection>();   // host: one per joiner; joiner: the host
        private readonly Queue<Action> _events = new Queue<Action>();
        private TcpListener _listener;
        private int _maxGamers, _privateGamerSlots;
        private byte _nextId;
        private bool _allowJoinInProgress, _updating;
        private NetworkSessionState _state;

        private NetworkSession(NetworkSessionProperties properties)
        {
            SessionProperties = properties;
        }

        #region Create, find, join

        /// <summary>
        /// sessionType is ignored here, so every type is hosted the same way on loopback TCP; in
        /// XNA the type decides whether the session is local-only, system link or on Live. There is
        /// also no check on maxGamers, which XNA limits to a range.
        /// </summary>
        public static NetworkSession Create(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers, int maxGamers,
            int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            NetworkSessionProperties properties = new NetworkSessionProperties();
            for (int i = 0; sessionProperties != null && i < 8; i++)
                properties[i] = sessionProperties[i];
            NetworkSession session = new NetworkSession(properties);
            session._maxGamers = maxGamers;
            session._privateGamerSlots = privateGamerSlots;
            for (int p = BasePort; p < BasePort + PortCount && session._listener == null; p++)
            {
                try
                {
                    TcpListener listener = new TcpListener(IPAddress.Loopback, p);
                    listener.Start();
                    session._listener = listener;
                }
                catch (SocketException)
                {
                }
            }
            if (session._listener == null)
                throw new NetworkException("No free port for a session on 127.0.0.1:" + BasePort + "-" + (BasePort + PortCount - 1) + ".");
            foreach (SignedInGamer gamer in localGamers)
                session.AddGamer(new LocalNetworkGamer(session, session._nextId++, session.UniqueGamertag(gamer.Gamertag), session._gamers.Count == 0));
            StartThread(session.AcceptLoop);
            return session;
        }

        /// <summary>Searches the session ports on this machine; the callback runs on the game thread once complete.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            FindResult result = new FindResult(asyncState);
            List<SignedInGamer> gamers = new List<SignedInGamer>(localGamers);
            ManualResetEventSlim returned = new ManualResetEventSlim();
            StartThread(() =>
            {
                result.Sessions = Find(gamers, searchProperties);
                // The caller keeps the IAsyncResult that BeginFind returns and checks it in the callback.
                returned.Wait();
                Thread.Sleep(100);
                result.IsCompleted = true;
                result.Done.Set();
                // The callback fills the menu's list, so it runs on the game thread.
                if (callback != null)
                    Guide.RunOnGameThread(() => callback(result));
            });
            returned.Set();
            return result;
        }

        /// <summary>Blocks until the search is done; may be called more than once.</summary>
        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result)
        {
            FindResult find = (FindResult)result;
            find.Done.WaitOne();
            return new AvailableNetworkSessionCollection(find.Sessions);
        }

        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            Connection host;
            BinaryReader reply;
            try
            {
                host = Connection.Open(availableSession.Port);
                host.Send(Message(JoinRequest, w =>
                {
                    w.Write(availableSession.LocalGamers.Count);
                    foreach (SignedInGamer gamer in availableSession.LocalGamers)
                        w.Write(gamer.Gamertag);
                }));
                reply = host.Receive();
            }
            catch (Exception e) when (e is IOException || e is SocketException)
            {
                throw new NetworkException("The session is no longer available.", e);
            }
            if (reply.ReadByte() != Welcome)
            {
                host.Close();
                // A refusal comes out as a plain NetworkException carrying the host's text. XNA
                // throws NetworkSessionJoinException instead, whose JoinError gives the reason,
                // such as a full session.
                throw new NetworkException(reply.ReadString());
            }
            NetworkSession session = new NetworkSession(null);
            session._state = (NetworkSessionState)reply.ReadByte();
            session.SessionProperties = NetworkSessionProperties.Read(reply);
            for (int n = reply.ReadInt32(); n > 0; n--)
            {
                byte id = reply.ReadByte();
                string gamertag = reply.ReadString();
                bool ready = reply.ReadBoolean(), isHost = reply.ReadBoolean(), mine = reply.ReadBoolean();
                NetworkGamer gamer = mine ? new LocalNetworkGamer(session, id, gamertag, isHost) : new NetworkGamer(session, id, gamertag, isHost);
                gamer.Ready = ready;
                session.AddGamer(gamer);
            }
            session._peers.Add(host);
            host.StopTimeout();
            StartThread(() => session.Serve(host));
            return session;
        }

        /// <summary>This stand-in has no invites.</summary>
        public static NetworkSession JoinInvited(int maxLocalGamers)
        {
            throw new NetworkException("There are no invites on this machine.");
        }

        /// <summary>Never raised: this stand-in has no invites.</summary>
        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted
        {
            add { }
            remove { }
        }

        private static List<AvailableNetworkSession> Find(List<SignedInGamer> localGamers, NetworkSessionProperties searchProperties)
        {
            List<AvailableNetworkSession> found = new List<AvailableNetworkSession>();
            for (int p = BasePort; p < BasePort + PortCount; p++)
            {
                try
                {
                    using (Connection host = Connection.Open(p))
                    {
                        host.Send(new[] { Query });
                        BinaryReader info = host.Receive();
                        if (info.ReadByte() != Info)
                            continue;
                        string hostGamertag = info.ReadString();
                        int openSlots = info.ReadInt32();
                        bool joinable = info.ReadBoolean();
                        if (joinable && NetworkSessionProperties.Read(info).Matches(searchProperties))
                            found.Add(new AvailableNetworkSession(p, hostGamertag, openSlots, localGamers));
                    }
                }
                catch (Exception e) when (e is IOException || e is SocketException)
                {
                    // Nothing (or something else) listens there.
                }
            }
            return found;
        }

        #endregion

        #region Session members

        public bool IsDisposed { get; private set; }

        public bool IsHost
        {
            get { return _listener != null; }
        }

        public NetworkSessionState SessionState
        {
            get { lock (Lock) return _state; }
        }

        public NetworkSessionProperties SessionProperties { get; private set; }

        /// <summary>Host first, then joiners in the order they came; the same on every peer.</summary>
        public GamerCollection<NetworkGamer> AllGamers
        {
            get { lock (Lock) return new GamerCollection<NetworkGamer>(_gamers.ToArray()); }
        }

        public GamerCollection<LocalNetworkGamer> LocalGamers
        {
            get
            {
                lock (Lock)
                    return new GamerCollection<LocalNetworkGamer>(_gamers.FindAll(g => g.IsLocal).ConvertAll(g => (LocalNetworkGamer)g));
            }
        }

        public NetworkGamer Host
        {
            get { lock (Lock) return _gamers.Find(g => g.IsHost); }
        }

        /// <summary>No host migration here: the session ends when the host leaves.</summary>
        public bool AllowHostMigration
        {
            set { }
        }

        public bool AllowJoinInProgress
        {
            set { lock (Lock) _allowJoinInProgress = value; }
        }

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<GameStartedEventArgs> GameStarted;
        public event EventHandler<GameEndedEventArgs> GameEnded;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;

        /// <summary>Raises the queued events; a handler may dispose the session. A handler's own call
        /// (after EndGame) returns at once and leaves the rest of the queue to the running one.</summary>
        public void Update()
        {
            if (_updating)
                return;
            _updating = true;
            try
            {
                while (true)
                {
                    Action raise;
                    lock (Lock)
                    {
                        if (IsDisposed || _events.Count == 0)
                            return;
                        raise = _events.Dequeue();
                    }
                    raise();
                }
            }
            finally
            {
                _updating = false;
            }
        }

        /// <summary>Host: Lobby → Playing on every peer, this one at its next Update.</summary>
        public void StartGame()
        {
            ChangeState(NetworkSessionState.Playing);
        }

        /// <summary>Host: Playing → Lobby on every peer, this one at its next Update; ready flags are cleared.</summary>
        public void EndGame()
        {
            ChangeState(NetworkSessionState.Lobby);
        }

        /// <summary>Leaves the session: peers see GamerLeft, or SessionEnded when the host leaves.</summary>
        public void Dispose()
        {
            lock (Lock)
            {
                if (IsDisposed)
                    return;
                IsDisposed = true;
                if (_listener != null)
                    _listener.Stop();
                foreach (Connection peer in _peers)
                    peer.Close();
                _peers.Clear();
            }
        }

        #endregion

        #region Gamer operations

        internal void SetReady(NetworkGamer gamer, bool ready)
        {
            lock (Lock)
            {
                gamer.Ready = ready;
                if (gamer.IsLocal)
                    Send(null, Message(ReadyFlag, w => { w.Write(gamer.Id); w.Write(ready); }));
            }
        }

        internal void Broadcast(LocalNetworkGamer sender, byte[] data)
        {
            lock (Lock)
            {
                Deliver(sender, data);
                Send(null, DataMessage(sender, data));
            }
        }

        #endregion

        #region Internals (callers hold Lock unless noted)

        private void ChangeState(NetworkSessionState state)
        {
            lock (Lock)
            {
                Send(null, Message(State, w => w.Write((byte)state)));
                // The host takes its own change in Update too, as the others do when it arrives.
                _events.Enqueue(() => { lock (Lock) ApplyState(state); });
            }
        }

        private void ApplyState(NetworkSessionState state)
        {
            if (_state == state)
                return;
            _state = state;
            if (state == NetworkSessionState.Playing)
            {
                _events.Enqueue(() => GameStarted?.Invoke(this, new GameStartedEventArgs()));
            }
            else
            {
                foreach (NetworkGamer gamer in _gamers)
                    gamer.Ready = false;
                _events.Enqueue(() => GameEnded?.Invoke(this, new GameEndedEventArgs()));
            }
        }

        private void AddGamer(NetworkGamer gamer)
        {
            _gamers.Add(gamer);
            // The args are built without a gamer. In XNA, GamerJoinedEventArgs.Gamer names the
            // gamer who joined.
            _events.Enqueue(() => GamerJoined?.Invoke(this, new GamerJoinedEventArgs()));
        }

        private void RemoveGamer(NetworkGamer gamer)
        {
            _gamers.Remove(gamer);
            _events.Enqueue(() => GamerLeft?.Invoke(this, new GamerLeftEventArgs(gamer)));
        }

        private string UniqueGamertag(string gamertag)
        {
            string unique = gamertag;
            for (int n = 2; _gamers.Exists(g => g.Gamertag == unique); n++)
                unique = gamertag + " (" + n + ")";
            return unique;
        }

        private void Deliver(NetworkGamer sender, byte[] data)
        {
            foreach (NetworkGamer gamer in _gamers)
            {
                if (gamer is LocalNetworkGamer local)
                    local.Inbox.Enqueue(new KeyValuePair<NetworkGamer, byte[]>(sender, data));
            }
        }

        /// <summary>Sends to every peer but <paramref name="except"/>; a broken peer is left to its reader.</summary>
        private void Send(Connection except, byte[] message)
        {
            foreach (Connection peer in _peers)
            {
                if (peer != except)
                    peer.TrySend(message);
            }
        }

        private static byte[] DataMessage(NetworkGamer sender, byte[] data)
        {
            return Message(Data, w => { w.Write(sender.Id); w.Write(data.Length); w.Write(data); });
        }

        private static byte[] Message(byte type, Action<BinaryWriter> write)
        {
            MemoryStream stream = new MemoryStream();
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(type);
                write(writer);
            }
            return stream.ToArray();
        }

        private static void StartThread(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }

        /// <summary>Host thread: hands each incoming connection to its own thread.</summary>
        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;   // listener stopped
                }
                StartThread(() => ServeNew(new Connection(client)));
            }
        }

        /// <summary>Host thread: answers a query, or admits a joiner and then serves it.</summary>
        private void ServeNew(Connection peer)
        {
            try
            {
                BinaryReader request = peer.Receive();
                byte type = request.ReadByte();
                if (type == Query)
                {
                    lock (Lock)
                    {
                        peer.Send(Message(Info, w =>
                        {
                            w.Write(_gamers[0].Gamertag);
                            w.Write(Math.Max(0, _maxGamers - _privateGamerSlots - _gamers.Count));
                            w.Write(!IsDisposed && (_state == NetworkSessionState.Lobby || _allowJoinInProgress));
                            SessionProperties.Write(w);
                        }));
                    }
                }
                else if (type == JoinRequest && Admit(peer, request))
                {
                    peer.StopTimeout();
                    Serve(peer);
                    return;
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException)
            {
            }
            peer.Close();
        }

        private bool Admit(Connection peer, BinaryReader request)
        {
            List<string> gamertags = new List<string>();
            for (int n = request.ReadInt32(); n > 0; n--)
                gamertags.Add(request.ReadString());
            lock (Lock)
            {
                string refusal = IsDisposed ? "The session has ended."
                    : _state != NetworkSessionState.Lobby && !_allowJoinInProgress ? "The game is already in progress."
                    : _gamers.Count + gamertags.Count > _maxGamers - _privateGamerSlots ? "The session is full."
                    : null;
                if (refusal != null)
                {
                    peer.Send(Message(Refused, w => w.Write(refusal)));
                    return false;
                }
                foreach (string gamertag in gamertags)
                {
                    NetworkGamer gamer = new NetworkGamer(this, _nextId++, UniqueGamertag(gamertag), false);
                    peer.Gamers.Add(gamer);
                    Send(null, Message(Added, w => { w.Write(gamer.Id); w.Write(gamer.Gamertag); w.Write(gamer.Ready); }));
                    AddGamer(gamer);
                }
                peer.Send(Message(Welcome, w =>
                {
                    w.Write((byte)_state);
                    SessionProperties.Write(w);
                    w.Write(_gamers.Count);
                    foreach (NetworkGamer gamer in _gamers)
                    {
                        w.Write(gamer.Id);
                        w.Write(gamer.Gamertag);
                        w.Write(gamer.Ready);
                        w.Write(gamer.IsHost);
                        w.Write(peer.Gamers.Contains(gamer));
                    }
                }));
                _peers.Add(peer);
            }
            return true;
        }

        /// <summary>Reader thread for one connection (host: a joiner; joiner: the host) until it closes.</summary>
        private void Serve(Connection peer)
        {
            try
            {
                while (true)
                {
                    BinaryReader message = peer.Receive();
                    lock (Lock)
                    {
                        if (IsDisposed)
                            return;
                        Handle(peer, message);
                    }
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
            {
            }
            lock (Lock)
            {
                if (IsDisposed)
                    return;
                peer.Close();
                _peers.Remove(peer);
                if (IsHost)
                {
                    foreach (NetworkGamer gamer in peer.Gamers)
                    {
                        Send(null, Message(Removed, w => w.Write(gamer.Id)));
                        RemoveGamer(gamer);
                    }
                }
                else
                {
                    _state = NetworkSessionState.Ended;
                    // Any loss of the host connection is reported as HostEndedSession, including a
                    // read error. XNA's NetworkSessionEndReason also has a Disconnected value for
                    // a lost connection.
                    _events.Enqueue(() => SessionEnded?.Invoke(this, new NetworkSessionEndedEventArgs(NetworkSessionEndReason.HostEndedSession)));
                }
            }
        }

        private void Handle(Connection peer, BinaryReader message)
        {
            byte type = message.ReadByte();
            if (type == ReadyFlag)
            {
                byte id = message.ReadByte();
                bool ready = message.ReadBoolean();
                NetworkGamer gamer = _gamers.Find(g => g.Id == id);
                if (gamer != null)
                    gamer.Ready = ready;
                Send(peer, Message(ReadyFlag, w => { w.Write(id); w.Write(ready); }));
            }
            else if (type == Data)
            {
                byte id = message.ReadByte();
                byte[] data = message.ReadBytes(message.ReadInt32());
                NetworkGamer sender = _gamers.Find(g => g.Id == id);
                if (sender != null)
                {
                    Deliver(sender, data);
                    Send(peer, DataMessage(sender, data));
                }
            }
            else if (type == State)
            {
                ApplyState((NetworkSessionState)message.ReadByte());
            }
            else if (type == Added)
            {
                NetworkGamer gamer = new NetworkGamer(this, message.ReadByte(), message.ReadString(), false);
                gamer.Ready = message.ReadBoolean();
                AddGamer(gamer);
            }
            else if (type == Removed)
            {
                byte id = message.ReadByte();
                NetworkGamer gamer = _gamers.Find(g => g.Id == id);
                if (gamer != null)
                    RemoveGamer(gamer);
            }
        }

        #endregion

        /// <summary>One TCP connection carrying length-prefixed messages.</summary>
        private sealed class Connection : IDisposable
        {
            private readonly TcpClient _client;
            private readonly NetworkStream _stream;
            public readonly List<NetworkGamer> Gamers = new List<NetworkGamer>();   // host side: the joiner's gamers

            public Connection(TcpClient client)
            {
                _client = client;
                _client.NoDelay = true;
                _client.ReceiveTimeout = 5000;   // until the handshake is done
                _stream = client.GetStream();
            }

            public static Connection Open(int port)
            {
                TcpClient client = new TcpClient(AddressFamily.InterNetwork);
                try
                {
                    client.Connect(IPAddress.Loopback, port);
                }
                catch
                {
                    client.Dispose();
                    throw;
                }
                return new Connection(client);
            }

            public void StopTimeout()
            {
                _client.ReceiveTimeout = 0;
            }

            public void Send(byte[] message)
            {
                lock (this)
                {
                    _stream.Write(BitConverter.GetBytes(message.Length), 0, 4);
                    _stream.Write(message, 0, message.Length);
                }
            }

            public void TrySend(byte[] message)
            {
                try
                {
                    Send(message);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                }
            }

            public BinaryReader Receive()
            {
                byte[] length = new byte[4];
                _stream.ReadExactly(length, 0, 4);
                byte[] message = new byte[BitConverter.ToInt32(length, 0)];
                _stream.ReadExactly(message, 0, message.Length);
                return new BinaryReader(new MemoryStream(message));
            }

            public void Close()
            {
                _client.Close();
            }

            public void Dispose()
            {
                Close();
            }
        }

        private sealed class FindResult : IAsyncResult
        {
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public List<AvailableNetworkSession> Sessions;
            private volatile bool _isCompleted;

            public FindResult(object asyncState)
            {
                AsyncState = asyncState;
            }

            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle { get { return Done; } }
            public bool CompletedSynchronously { get { return false; } }

            public bool IsCompleted
            {
                get { return _isCompleted; }
                set { _isCompleted = value; }
            }
        }
    }
}
