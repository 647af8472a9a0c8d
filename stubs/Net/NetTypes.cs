// Stand-in for XNA Net (the console's session service): found sessions, session properties, event args, enums.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Net
{
    public enum NetworkSessionType { PlayerMatch, Ranked }
    public enum NetworkSessionState { Lobby, Ended }

    /// <summary>Every message travels reliably and in order over TCP.</summary>
    public enum SendDataOptions { Reliable }

    /// <summary>Eight optional numbers; Find matches sessions whose properties are equal to the search's.</summary>
    public sealed class NetworkSessionProperties
    {
        readonly int?[] values = new int?[8];

        public int? this[int index]
        {
            get => values[index];
            set => values[index] = value;
        }

        /// <summary>The values as text, which Find compares.</summary>
        internal string Key => string.Join(",", values);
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

    public sealed class NetworkSessionEndedEventArgs : EventArgs { }

    public sealed class HostChangedEventArgs(NetworkGamer newHost) : EventArgs
    {
        public NetworkGamer NewHost { get; } = newHost;
    }
}
