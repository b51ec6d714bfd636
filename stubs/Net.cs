// Stand-in for Microsoft.Xna.Framework.Net (LIVE / System Link sessions), which MonoGame does not
// have. Sessions live in this process: NetworkSession objects that host or join the same session
// see each other's gamers, ready flags and state, and SendData really routes bytes between them.
// There is no LIVE matchmaking, so Find only sees sessions hosted in this process. Only the members
// that the game calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Sessions in one process share a SessionCore: Create hosts it and lists it in
    /// SessionCore.Open, Find and Join reach it there, each NetworkSession keeps its own views of
    /// the shared GamerInfo records, and SendData queues bytes straight into the inboxes of other
    /// members' local gamers.
    /// </summary>
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }

    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }

    public enum SendDataOptions { None, Reliable, InOrder, ReliableInOrder, Chat }

    public class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get { return values[index]; }
            set { values[index] = value; }
        }
    }

    public class GamerJoinedEventArgs : EventArgs
    {
        public GamerJoinedEventArgs(NetworkGamer gamer)
        {
            Gamer = gamer;
        }

        public NetworkGamer Gamer { get; }
    }

    public class InviteAcceptedEventArgs : EventArgs
    {
        public bool IsCurrentSession { get; set; }
    }

    public class QualityOfService
    {
        /// <summary>Sessions of one process are a round trip of nothing apart.</summary>
        public TimeSpan AverageRoundtripTime => TimeSpan.Zero;
    }

    public class GamerCollection<T> : IEnumerable<T> where T : NetworkGamer
    {
        readonly List<T> gamers;

        internal GamerCollection(IEnumerable<T> gamers)
        {
            this.gamers = gamers.ToList();
        }

        public int Count => gamers.Count;

        public T this[int index] => gamers[index];

        public IEnumerator<T> GetEnumerator() => gamers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>One gamer of a session, as every console in it shares it.</summary>
    class GamerInfo
    {
        public string Gamertag;
        public bool IsGuest;
        public bool IsReady;
        public SignedInGamer SignedInGamer;
    }

    /// <summary>A hosted session: what every NetworkSession in it shares.</summary>
    class SessionCore
    {
        public static readonly List<SessionCore> Open = new List<SessionCore>();

        public NetworkSessionType Type;
        public int MaxGamers;
        public NetworkSessionProperties Properties;
        public NetworkSessionState State = NetworkSessionState.Lobby;
        public readonly List<NetworkSession> Members = new List<NetworkSession>();
        public readonly List<GamerInfo> Gamers = new List<GamerInfo>();
        public NetworkSession Host;
    }

    public class NetworkGamer : Gamer
    {
        internal readonly GamerInfo Info;

        internal NetworkGamer(GamerInfo info, bool isLocal)
        {
            Info = info;
            Gamertag = info.Gamertag;
            IsLocal = isLocal;
        }

        public bool IsLocal { get; }
        public bool IsGuest => Info.IsGuest;
        public bool IsReady => Info.IsReady;
        /// <summary>
        /// Always false in this stub; XNA reports whether the gamer is speaking over voice chat.
        /// </summary>
        public bool IsTalking => false;
    }

    public class LocalNetworkGamer : NetworkGamer
    {
        internal readonly NetworkSession Session;
        readonly Queue<(byte[] data, GamerInfo sender)> inbox = new Queue<(byte[] data, GamerInfo sender)>();

        internal LocalNetworkGamer(GamerInfo info, NetworkSession session)
            : base(info, true)
        {
            Session = session;
        }

        public SignedInGamer SignedInGamer => Info.SignedInGamer;

        public new bool IsReady
        {
            get { return Info.IsReady; }
            set { Info.IsReady = value; }
        }

        public bool IsDataAvailable => inbox.Count > 0;

        /// <summary>Delivers the writer's bytes to every other gamer of the session and empties it.</summary>
        public void SendData(PacketWriter data, SendDataOptions options)
        {
            byte[] bytes = data.TakeBytes();
            // The options argument is ignored, so every packet arrives, and in order; XNA promises
            // that only for ReliableInOrder and may drop or reorder packets otherwise.
            foreach (NetworkSession member in Session.Core.Members)
                foreach (LocalNetworkGamer gamer in member.LocalGamers)
                    if (gamer.Info != Info)
                        gamer.inbox.Enqueue((bytes, Info));
        }

        /// <summary>Reads the oldest packet; its sender is null if that gamer has left the session.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            var (bytes, from) = inbox.Dequeue();
            data.Load(bytes);
            sender = Session.AllGamers.FirstOrDefault(g => g.Info == from);
            return bytes.Length;
        }

        /// <summary>No voice here: does nothing.</summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable)
        {
        }
    }

    public class PacketWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;

        public PacketWriter()
        {
            writer = new BinaryWriter(stream);
        }

        public void Write(byte value) => writer.Write(value);

        public void Write(ushort value) => writer.Write(value);

        internal byte[] TakeBytes()
        {
            byte[] bytes = stream.ToArray();
            stream.SetLength(0);
            return bytes;
        }
    }

    public class PacketReader
    {
        BinaryReader reader = new BinaryReader(new MemoryStream());

        internal void Load(byte[] bytes)
        {
            reader = new BinaryReader(new MemoryStream(bytes));
        }

        public byte ReadByte() => reader.ReadByte();

        public ushort ReadUInt16() => reader.ReadUInt16();
    }

    public class AvailableNetworkSession
    {
        internal readonly SessionCore Core;

        internal AvailableNetworkSession(SessionCore core)
        {
            Core = core;
        }

        public int CurrentGamerCount => Core.Gamers.Count;
        public string HostGamertag => Core.Host.LocalGamers[0].Gamertag;
        public QualityOfService QualityOfService { get; } = new QualityOfService();
    }

    public class AvailableNetworkSessionCollection : IDisposable
    {
        readonly List<AvailableNetworkSession> sessions;

        internal AvailableNetworkSessionCollection(IEnumerable<AvailableNetworkSession> sessions)
        {
            this.sessions = sessions.ToList();
        }

        public int Count => sessions.Count;

        public AvailableNetworkSession this[int index] => sessions[index];

        public bool IsDisposed { get; private set; }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    public class NetworkSession : IDisposable
    {
        internal readonly SessionCore Core;
        readonly List<NetworkGamer> gamers = new List<NetworkGamer>();
        readonly Queue<NetworkGamer> joined = new Queue<NetworkGamer>();

        public static event EventHandler<InviteAcceptedEventArgs> InviteAccepted;

        public event EventHandler<GamerJoinedEventArgs> GamerJoined;

        NetworkSession(SessionCore core, IEnumerable<SignedInGamer> localProfiles)
        {
            Core = core;
            foreach (GamerInfo info in core.Gamers)
                AddView(new NetworkGamer(info, false));
            var mine = localProfiles.Select(p => new GamerInfo { Gamertag = p.Gamertag, IsGuest = p.IsGuest, SignedInGamer = p }).ToList();
            foreach (NetworkSession member in core.Members)
                foreach (GamerInfo info in mine)
                    member.AddView(new NetworkGamer(info, false));
            foreach (GamerInfo info in mine)
                AddView(new LocalNetworkGamer(info, this));
            core.Gamers.AddRange(mine);
            core.Members.Add(this);
        }

        void AddView(NetworkGamer gamer)
        {
            gamers.Add(gamer);
            joined.Enqueue(gamer);
        }

        /// <summary>Hosts a new session here, in its lobby, with the signed-in profiles as its local gamers.</summary>
        public static NetworkSession Create(NetworkSessionType sessionType, int maxLocalGamers, int maxGamers, int privateGamerSlots, NetworkSessionProperties sessionProperties)
        {
            // privateGamerSlots is ignored here, while XNA reserves that many slots for invited
            // gamers.
            var core = new SessionCore { Type = sessionType, MaxGamers = maxGamers, Properties = sessionProperties ?? new NetworkSessionProperties() };
            var session = new NetworkSession(core, Gamer.SignedInGamers.Take(maxLocalGamers));
            core.Host = session;
            SessionCore.Open.Add(core);
            return session;
        }

        /// <summary>The lobbies of that type, hosted in this process, that have room.</summary>
        public static AvailableNetworkSessionCollection Find(NetworkSessionType sessionType, int maxLocalGamers, NetworkSessionProperties searchProperties)
        {
            // searchProperties is ignored and sessions in Playing are never listed, so
            // AllowJoinInProgress has no effect; XNA matches the search properties and lists a
            // started session that allows join in progress.
            return new AvailableNetworkSessionCollection(SessionCore.Open
                .Where(c => c.Type == sessionType && c.State == NetworkSessionState.Lobby && c.Gamers.Count < c.MaxGamers)
                .Select(c => new AvailableNetworkSession(c)));
        }

        /// <summary>The signed-in profiles not already in that session join it as this session's local gamers.</summary>
        public static NetworkSession Join(AvailableNetworkSession availableSession)
        {
            SessionCore core = availableSession.Core;
            if (!SessionCore.Open.Contains(core) || core.Gamers.Count >= core.MaxGamers)
                throw new InvalidOperationException("The session is no longer available.");
            var profiles = Gamer.SignedInGamers.Where(p => !core.Gamers.Any(g => g.SignedInGamer == p));
            return new NetworkSession(core, profiles.Take(core.MaxGamers - core.Gamers.Count));
        }

        public GamerCollection<NetworkGamer> AllGamers => new GamerCollection<NetworkGamer>(gamers);
        public GamerCollection<LocalNetworkGamer> LocalGamers => new GamerCollection<LocalNetworkGamer>(gamers.OfType<LocalNetworkGamer>());
        public GamerCollection<NetworkGamer> RemoteGamers => new GamerCollection<NetworkGamer>(gamers.Where(g => !g.IsLocal));

        public NetworkSessionProperties SessionProperties => Core.Properties;
        public NetworkSessionState SessionState => Core.State;
        public bool IsHost => Core.Host == this;
        public bool IsEveryoneReady => Core.Gamers.All(g => g.IsReady);
        public bool AllowHostMigration { get; set; }
        public bool AllowJoinInProgress { get; set; }
        public bool IsDisposed { get; private set; }

        public void StartGame()
        {
            Core.State = NetworkSessionState.Playing;
        }

        public void EndGame()
        {
            Core.State = NetworkSessionState.Lobby;
            foreach (GamerInfo info in Core.Gamers)
                info.IsReady = false;
        }

        /// <summary>Raises GamerJoined for every gamer that joined since the last Update.</summary>
        public void Update()
        {
            // GamerJoined is the only event raised here; gamers who leave just drop out of
            // AllGamers, without the GamerLeft event that XNA raises.
            while (joined.Count > 0)
                GamerJoined?.Invoke(this, new GamerJoinedEventArgs(joined.Dequeue()));
        }

        /// <summary>Leaves the session: its gamers leave every other member's view.</summary>
        public void Dispose()
        {
            if (IsDisposed)
                return;
            IsDisposed = true;
            Core.Members.Remove(this);
            foreach (LocalNetworkGamer gamer in LocalGamers)
                Core.Gamers.Remove(gamer.Info);
            foreach (NetworkSession member in Core.Members)
                member.gamers.RemoveAll(g => !Core.Gamers.Contains(g.Info));
            // The next member becomes host whatever AllowHostMigration says; in XNA, with
            // migration off, the session ends for everyone when the host leaves.
            if (Core.Host == this)
                Core.Host = Core.Members.FirstOrDefault();
            if (Core.Host == null)
                SessionCore.Open.Remove(Core);
        }
    }
}
