// Stand-in for XNA Net (the console's session service): sessions carried between processes over TCP on loopback.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// The host listens on the first free port of the range (AO2_NET_ADDRESS, AO2_NET_PORT, AO2_NET_PORTS),
    /// Find asks each port, and the host relays all messages (length-prefixed frames). Socket threads only
    /// queue what arrives; Update handles it and raises the events.
    /// </summary>
    public sealed class NetworkSession : IDisposable
    {
        enum Kind : byte { Query, Info, Join, Welcome, Joined, Left, Data }

        /// <summary>One connection and the gamers reached through it.</summary>
        sealed class Link
        {
            public readonly NetworkStream Stream;
            public readonly List<NetworkGamer> Gamers = new List<NetworkGamer>();

            public Link(TcpClient client) => Stream = client.GetStream();

            /// <summary>Writes a frame; a lost connection is reported by its reader.</summary>
            public void Send(byte[] frame)
            {
                try { Stream.Write(frame); }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        // The settings, read at each use.
        static IPAddress Address => IPAddress.Parse(Environment.GetEnvironmentVariable("AO2_NET_ADDRESS") ?? "127.0.0.1");
        static int FirstPort => Setting("AO2_NET_PORT", 47400);
        static int PortCount => Setting("AO2_NET_PORTS", 8);

        TcpListener listener; // null in a joiner's session
        NetworkSessionType type;
        string properties;
        int room, nextId;
        volatile int openSlots;
        bool disposed;
        readonly Dictionary<int, NetworkGamer> gamers = new Dictionary<int, NetworkGamer>();
        readonly List<LocalNetworkGamer> localGamers = new List<LocalNetworkGamer>();
        readonly List<NetworkGamer> remoteGamers = new List<NetworkGamer>();
        readonly List<NetworkGamer> unannounced = new List<NetworkGamer>();
        readonly List<Link> links = new List<Link>();
        readonly ConcurrentQueue<(Link Link, byte[] Frame)> incoming = new ConcurrentQueue<(Link, byte[])>();

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;
        public event EventHandler<GamerLeftEventArgs> GamerLeft;
        public event EventHandler<NetworkSessionEndedEventArgs> SessionEnded;
        /// <summary>Never raised: the host's leaving ends the session, so the host never changes.</summary>
        public event EventHandler<HostChangedEventArgs> HostChanged { add { } remove { } }

        /// <summary>
        /// SessionState only goes from Lobby to Ended in this stub, and with no StartGame or
        /// EndGame it never reaches Playing, unlike XNA, where a session moves between Lobby and
        /// Playing.
        /// </summary>
        public NetworkSessionState SessionState { get; private set; } = NetworkSessionState.Lobby;
        public NetworkGamer Host { get; private set; }
        public ReadOnlyCollection<LocalNetworkGamer> LocalGamers { get; }
        public ReadOnlyCollection<NetworkGamer> RemoteGamers { get; }
        /// <summary>Kept as set; the host's leaving ends the session either way.</summary>
        public bool AllowHostMigration { get; set; }

        NetworkSession()
        {
            LocalGamers = localGamers.AsReadOnly();
            RemoteGamers = remoteGamers.AsReadOnly();
        }

        /// <summary>Hosts a session for the first maxLocalGamers signed-in gamers.</summary>
        public static IAsyncResult BeginCreate(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots,
            NetworkSessionProperties sessionProperties, AsyncCallback callback, object asyncState)
        {
            var signedIn = Gamer.SignedInGamers.Take(maxLocalGamers).ToList();
            string properties = sessionProperties.Key;
            return Begin(signedIn, () =>
            {
                // The private slots are taken straight off the room, so no one can ever fill them
                // here, whereas XNA keeps them for invited gamers; maxGamers also gets no range
                // check in this stub, unlike XNA, which accepts only 2 to 31.
                var session = new NetworkSession { type = sessionType, properties = properties, room = maxGamers - privateGamerSlots };
                foreach (var gamer in signedIn)
                    session.AddLocal(session.nextId++, gamer);
                session.Host = session.localGamers[0];
                session.openSlots = session.room - session.gamers.Count;
                session.listener = Listen();
                Run(session.Accept);
                return session;
            }, callback, asyncState);
        }

        public static NetworkSession EndCreate(IAsyncResult result) => End<NetworkSession>(result);

        /// <summary>Asks each port for a session of this type and properties with room for the gamers.</summary>
        public static IAsyncResult BeginFind(NetworkSessionType sessionType, IEnumerable<SignedInGamer> localGamers,
            NetworkSessionProperties searchProperties, AsyncCallback callback, object asyncState)
        {
            var signedIn = localGamers.ToList();
            string wanted = searchProperties.Key;
            return Begin(signedIn, () =>
            {
                var found = new List<AvailableNetworkSession>();
                for (int port = FirstPort, end = port + PortCount; port < end; port++)
                {
                    using var client = Connect(port);
                    try
                    {
                        var stream = client?.GetStream() ?? throw new IOException();
                        stream.ReadTimeout = 2000;
                        stream.Write(Frame(Kind.Query, null));
                        var r = new BinaryReader(new MemoryStream(ReadFrame(stream) ?? throw new IOException()));
                        // The whole property key must match as text, so a null search property
                        // only matches a null session property here, unlike XNA, where a search
                        // property left null matches any value.
                        if (r.ReadByte() == (byte)Kind.Info && r.ReadByte() == (byte)sessionType && r.ReadInt32() >= signedIn.Count
                            && r.ReadString() == wanted)
                            found.Add(new AvailableNetworkSession { Port = port, HostGamertag = r.ReadString() });
                    }
                    catch (IOException) { } // no session at this port
                }
                return new AvailableNetworkSessionCollection(found);
            }, callback, asyncState);
        }

        public static AvailableNetworkSessionCollection EndFind(IAsyncResult result) => End<AvailableNetworkSessionCollection>(result);

        /// <summary>Joins a found session with the first signed-in gamer.</summary>
        public static IAsyncResult BeginJoin(AvailableNetworkSession availableSession, AsyncCallback callback, object asyncState)
        {
            var signedIn = Gamer.SignedInGamers.Take(1).ToList();
            return Begin(signedIn, () =>
            {
                var client = Connect(availableSession.Port) ?? throw new IOException("The session can't be reached.");
                try
                {
                    var link = new Link(client);
                    link.Stream.ReadTimeout = 10000;
                    link.Send(Frame(Kind.Join, w =>
                    {
                        w.Write(signedIn.Count);
                        foreach (var gamer in signedIn)
                            w.Write(gamer.Gamertag);
                    }));
                    byte[] welcome = ReadFrame(link.Stream);
                    // A full, ended or unreachable session fails here with
                    // InvalidOperationException or IOException, unlike XNA, which reports a failed
                    // join with NetworkSessionJoinException.
                    if (welcome?[0] != (byte)Kind.Welcome)
                        throw new InvalidOperationException("The session is full or has ended.");
                    link.Stream.ReadTimeout = Timeout.Infinite;

                    var r = new BinaryReader(new MemoryStream(welcome, 1, welcome.Length - 1));
                    var session = new NetworkSession();
                    session.links.Add(link);
                    int hostId = r.ReadInt32();
                    for (int n = r.ReadInt32(); n > 0; n--)
                        session.unannounced.Add(session.AddRemote(link, new NetworkGamer(session, r.ReadInt32(), r.ReadString())));
                    foreach (var gamer in signedIn)
                        session.AddLocal(r.ReadInt32(), gamer);
                    session.Host = session.gamers[hostId];
                    Run(() => session.ReadLoop(link));
                    return session;
                }
                catch
                {
                    client.Dispose();
                    throw;
                }
            }, callback, asyncState);
        }

        public static NetworkSession EndJoin(IAsyncResult result) => End<NetworkSession>(result);

        /// <summary>Handles what arrived since the last call, raising the events on this thread.</summary>
        public void Update()
        {
            foreach (var gamer in unannounced.ToList())
            {
                unannounced.Remove(gamer);
                Announce(gamer);
            }

            while (!disposed && incoming.TryDequeue(out var item))
            {
                if (item.Frame == null)
                    Lost(item.Link);
                else
                    Handle(item.Link, new BinaryReader(new MemoryStream(item.Frame)));
            }
        }

        /// <summary>Leaves: a host's leaving closes every connection, which ends the others' sessions.</summary>
        public void Dispose()
        {
            if (disposed)
                return;
            disposed = true;
            SessionState = NetworkSessionState.Ended;
            openSlots = 0;
            listener?.Stop();
            foreach (var link in links)
                link.Stream.Dispose();
            while (incoming.TryDequeue(out var item))
                item.Link.Stream.Dispose();
        }

        internal void Send(LocalNetworkGamer from, NetworkGamer to, byte[] data) => Route(null, from.Id, to?.Id ?? -1, data);

        void Handle(Link link, BinaryReader r)
        {
            switch ((Kind)r.ReadByte())
            {
                case Kind.Join:
                    Admit(link, Enumerable.Range(0, r.ReadInt32()).Select(_ => r.ReadString()).ToList());
                    break;
                case Kind.Joined:
                    Announce(AddRemote(link, new NetworkGamer(this, r.ReadInt32(), r.ReadString())));
                    break;
                case Kind.Left:
                    if (gamers.TryGetValue(r.ReadInt32(), out var left))
                        Remove(link, left);
                    break;
                case Kind.Data:
                    Route(link, r.ReadInt32(), r.ReadInt32(), r.ReadBytes((int)(r.BaseStream.Length - r.BaseStream.Position)));
                    break;
            }
        }

        /// <summary>The host takes a joiner's gamers in if there is room (else hangs up) and tells the others.</summary>
        void Admit(Link link, List<string> gamertags)
        {
            if (gamers.Count + gamertags.Count > room)
            {
                link.Stream.Dispose();
                return;
            }
            var joined = gamertags.Select(tag => new NetworkGamer(this, nextId++, tag)).ToList();
            link.Send(Frame(Kind.Welcome, w =>
            {
                w.Write(Host.Id);
                w.Write(gamers.Count);
                foreach (var gamer in gamers.Values)
                {
                    w.Write(gamer.Id);
                    w.Write(gamer.Gamertag);
                }
                foreach (var gamer in joined)
                    w.Write(gamer.Id);
            }));
            foreach (var gamer in joined)
            {
                Forward(link, null, Frame(Kind.Joined, w => { w.Write(gamer.Id); w.Write(gamer.Gamertag); }));
                Announce(AddRemote(link, gamer));
            }
            links.Add(link);
            openSlots = room - gamers.Count;
        }

        /// <summary>A connection closed: to the host its gamers have left; to the others the session is over.</summary>
        void Lost(Link link)
        {
            link.Stream.Dispose();
            if (listener == null)
            {
                SessionState = NetworkSessionState.Ended;
                SessionEnded?.Invoke(this, new NetworkSessionEndedEventArgs());
            }
            else if (links.Remove(link))
            {
                foreach (var gamer in link.Gamers.ToList())
                {
                    Forward(link, null, Frame(Kind.Left, w => w.Write(gamer.Id)));
                    Remove(link, gamer);
                }
                openSlots = room - gamers.Count;
            }
        }

        /// <summary>Gives data to the local gamers it is for and forwards it towards the others.</summary>
        void Route(Link origin, int from, int to, byte[] data)
        {
            NetworkGamer target = null;
            if (!gamers.TryGetValue(from, out var sender) || to >= 0 && !gamers.TryGetValue(to, out target))
                return;
            foreach (var local in localGamers)
            {
                if (target == null || target == local)
                    local.Inbox.Enqueue((data, sender));
            }
            Forward(origin, target, Frame(Kind.Data, w => { w.Write(from); w.Write(to); w.Write(data); }));
        }

        /// <summary>Sends through every link but one, or only the one that reaches target.</summary>
        void Forward(Link except, NetworkGamer target, byte[] frame)
        {
            foreach (var link in links)
            {
                if (link != except && (target == null || link.Gamers.Contains(target)))
                    link.Send(frame);
            }
        }

        void AddLocal(int id, SignedInGamer signedIn)
        {
            var gamer = new LocalNetworkGamer(this, id, signedIn);
            gamers[id] = gamer;
            localGamers.Add(gamer);
            unannounced.Add(gamer);
        }

        NetworkGamer AddRemote(Link link, NetworkGamer gamer)
        {
            gamers[gamer.Id] = gamer;
            link.Gamers.Add(gamer);
            return gamer;
        }

        void Announce(NetworkGamer gamer)
        {
            if (!gamer.IsLocal)
                remoteGamers.Add(gamer);
            GamerJoined?.Invoke(this, new GamerJoinedEventArgs(gamer));
        }

        void Remove(Link link, NetworkGamer gamer)
        {
            gamers.Remove(gamer.Id);
            link.Gamers.Remove(gamer);
            remoteGamers.Remove(gamer);
            GamerLeft?.Invoke(this, new GamerLeftEventArgs(gamer));
        }

        /// <summary>The host's listening thread: each connection is served on a thread of its own.</summary>
        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (SocketException) { return; }
                catch (ObjectDisposedException) { return; }
                Run(() => Serve(client));
            }
        }

        /// <summary>Answers a Find's query, or queues a joiner's messages until its connection closes.</summary>
        void Serve(TcpClient client)
        {
            client.NoDelay = true;
            var link = new Link(client);
            byte[] first = null;
            try { first = ReadFrame(link.Stream); }
            catch (IOException) { }
            if (first?[0] == (byte)Kind.Join)
            {
                incoming.Enqueue((link, first));
                ReadLoop(link);
                return;
            }
            if (first?[0] == (byte)Kind.Query)
            {
                link.Send(Frame(Kind.Info, w =>
                {
                    w.Write((byte)type);
                    w.Write(openSlots);
                    w.Write(properties);
                    w.Write(Host.Gamertag);
                }));
            }
            client.Dispose();
        }

        void ReadLoop(Link link)
        {
            try
            {
                for (byte[] frame = ReadFrame(link.Stream); frame != null; frame = ReadFrame(link.Stream))
                    incoming.Enqueue((link, frame));
            }
            catch (IOException) { }
            catch (ObjectDisposedException) { }
            incoming.Enqueue((link, null));
        }

        static TcpListener Listen()
        {
            for (int port = FirstPort, end = port + PortCount; port < end; port++)
            {
                var listener = new TcpListener(Address, port);
                try { listener.Start(); return listener; }
                catch (SocketException) { }
            }
            throw new IOException("No free port in the range from " + FirstPort + ".");
        }

        static TcpClient Connect(int port)
        {
            var client = new TcpClient { NoDelay = true };
            try { if (client.ConnectAsync(Address, port).Wait(2000)) return client; }
            catch (AggregateException) { }
            client.Dispose();
            return null;
        }

        static byte[] Frame(Kind kind, Action<BinaryWriter> body)
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            writer.Write(0);
            writer.Write((byte)kind);
            body?.Invoke(writer);
            byte[] frame = stream.ToArray();
            BitConverter.TryWriteBytes(frame, frame.Length - 4);
            return frame;
        }

        /// <summary>The next frame without its length, or null when the connection has closed.</summary>
        static byte[] ReadFrame(Stream stream)
        {
            var length = new byte[4];
            if (stream.ReadAtLeast(length, 4, false) < 4)
                return null;
            var frame = new byte[BitConverter.ToInt32(length)];
            stream.ReadExactly(frame);
            return frame;
        }

        static int Setting(string name, int fallback) => int.TryParse(Environment.GetEnvironmentVariable(name), out int value) ? value : fallback;

        static void Run(ThreadStart body) => new Thread(body) { IsBackground = true }.Start();

        /// <summary>Runs work on a task (an IAsyncResult), failing if no gamer was signed in at the call.</summary>
        static IAsyncResult Begin<T>(List<SignedInGamer> signedIn, Func<T> work, AsyncCallback callback, object asyncState)
        {
            var task = Task.Factory.StartNew(_ => signedIn.Count > 0 ? work() : throw new InvalidOperationException("No gamer is signed in."),
                asyncState, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        /// <summary>The operation's result, or its failure thrown as it was.</summary>
        static T End<T>(IAsyncResult result) => ((Task<T>)result).GetAwaiter().GetResult();
    }
}
