// Stand-in for XNA Net (the console's session service): found sessions, session properties, event args, enums.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { Local, SystemLink, PlayerMatch, Ranked }
    public enum NetworkSessionState { Creating, Lobby, Playing, Ended }
    public enum NetworkSessionEndReason { ClientSignedOut, HostEndedSession, RemovedByHost, Disconnected }

    /// <summary>Every message travels reliably and in order over TCP, whatever is asked.</summary>
    [Flags]
    public enum SendDataOptions { None = 0, Reliable = 1, InOrder = 2, ReliableInOrder = 3, Chat = 4 }

    /// <summary>Eight optional numbers; Find matches sessions whose properties are equal to the search's.</summary>
    public sealed class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get => values[index];
            set => values[index] = value;
        }

        internal byte[] ToBytes()
        {
            var stream = new MemoryStream();
            var writer = new BinaryWriter(stream);
            foreach (int? value in values)
            {
                writer.Write(value.HasValue);
                writer.Write(value ?? 0);
            }
            return stream.ToArray();
        }
    }

    /// <summary>A session that answered a Find: its host's gamertag and the port it listens on.</summary>
    public sealed class AvailableNetworkSession
    {
        internal int Port { get; init; }
        public string HostGamertag { get; internal init; }
    }

    public sealed class AvailableNetworkSessionCollection : ReadOnlyCollection<AvailableNetworkSession>, IDisposable
    {
        internal AvailableNetworkSessionCollection(IList<AvailableNetworkSession> sessions) : base(sessions) { }

        /// <summary>Nothing is held open for a found session, so there is nothing to free.</summary>
        public void Dispose() { }
    }

    public sealed class GamerJoinedEventArgs(NetworkGamer gamer) : EventArgs
    {
        public NetworkGamer Gamer { get; } = gamer;
    }

    public sealed class GamerLeftEventArgs(NetworkGamer gamer) : EventArgs
    {
        public NetworkGamer Gamer { get; } = gamer;
    }

    public sealed class NetworkSessionEndedEventArgs(NetworkSessionEndReason endReason) : EventArgs
    {
        public NetworkSessionEndReason EndReason { get; } = endReason;
    }

    public sealed class HostChangedEventArgs(NetworkGamer oldHost, NetworkGamer newHost) : EventArgs
    {
        public NetworkGamer OldHost { get; } = oldHost;
        public NetworkGamer NewHost { get; } = newHost;
    }
}
