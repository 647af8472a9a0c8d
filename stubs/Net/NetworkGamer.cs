// Stand-in for XNA Net (the console's session service): the gamers of a session.
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;

namespace Microsoft.Xna.Framework.Net
{
    public class NetworkGamer : Gamer
    {
        internal readonly NetworkSession Session;
        /// <summary>The number the host gave this gamer; messages name gamers by it.</summary>
        internal readonly int Id;

        internal NetworkGamer(NetworkSession session, int id, string gamertag) : base(gamertag)
        {
            Session = session;
            Id = id;
        }

        public bool IsLocal => this is LocalNetworkGamer;
        public bool IsHost => Session.Host == this;
    }

    /// <summary>A gamer signed in on this machine: sends data and keeps what arrives for it.</summary>
    public sealed class LocalNetworkGamer : NetworkGamer
    {
        internal readonly Queue<(byte[] Data, NetworkGamer Sender)> Inbox = new Queue<(byte[], NetworkGamer)>();

        public SignedInGamer SignedInGamer { get; }
        public bool IsDataAvailable => Inbox.Count > 0;

        internal LocalNetworkGamer(NetworkSession session, int id, SignedInGamer signedInGamer)
            : base(session, id, signedInGamer.Gamertag)
        {
            SignedInGamer = signedInGamer;
        }

        /// <summary>Puts the oldest packet in data and says who sent it: null if that gamer has since left.</summary>
        public int ReceiveData(PacketReader data, out NetworkGamer sender)
        {
            var packet = Inbox.Dequeue();
            data.Load(packet.Data);
            sender = packet.Sender.IsLocal || Session.RemoteGamers.Contains(packet.Sender) ? packet.Sender : null;
            return packet.Data.Length;
        }

        /// <summary>Sends to every gamer of the session, this one included.</summary>
        public void SendData(PacketWriter data, SendDataOptions options) => Session.Send(this, null, data.Take());

        public void SendData(PacketWriter data, SendDataOptions options, NetworkGamer recipient) => Session.Send(this, recipient, data.Take());

        /// <summary>Voice isn't carried here, so there is nothing to switch.</summary>
        public void EnableSendVoice(NetworkGamer remoteGamer, bool enable) { }
    }
}
