// Stand-in for XNA GamerServices (the console's sign-in service): a gamer known by gamertag.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class Gamer
    {
        public string Gamertag { get; }
        public object Tag { get; set; }

        protected Gamer(string gamertag)
        {
            Gamertag = gamertag;
        }

        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }

    public sealed class SignedInGamer : Gamer
    {
        public PlayerIndex PlayerIndex { get; }

        /// <summary>A signed-in profile here is always a full LIVE profile.</summary>
        public bool IsSignedInToLive => true;
        /// <summary>
        /// Fixed false in this stub; XNA reports whether the profile is a guest of another
        /// signed-in profile.
        /// </summary>
        public bool IsGuest => false;
        public GamerPrivileges Privileges { get; } = new GamerPrivileges();
        public GamerPresence Presence { get; } = new GamerPresence();

        readonly FriendCollection friends;

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex) : base(gamertag)
        {
            PlayerIndex = playerIndex;
            // AO2_FRIENDS: the friends' gamertags, comma-separated; set but empty means no friends.
            string setting = Environment.GetEnvironmentVariable("AO2_FRIENDS") ?? "Marlowe,Tamsin,Oskar,Bettany";
            friends = new FriendCollection(setting.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(tag => new FriendGamer(tag)).ToList());
        }

        public FriendCollection GetFriends() => friends;
    }

    public sealed class GamerPrivileges
    {
        /// <summary>
        /// Fixed true in this stub; XNA reflects the profile's online multiplayer privilege.
        /// </summary>
        public bool AllowOnlineSessions => true;
    }

    public enum GamerPresenceMode { None, SurvivalMode }

    public sealed class GamerPresence
    {
        /// <summary>
        /// Only stored here, whereas XNA also publishes it as the gamer's LIVE presence.
        /// </summary>
        public GamerPresenceMode PresenceMode { get; set; }
    }

    public sealed class FriendGamer : Gamer
    {
        internal FriendGamer(string gamertag) : base(gamertag)
        {
        }
    }

    public sealed class FriendCollection : ReadOnlyCollection<FriendGamer>
    {
        internal FriendCollection(IList<FriendGamer> friends) : base(friends)
        {
        }
    }

    /// <summary>The profiles signed in, by PlayerIndex; null where nobody is signed in.</summary>
    public sealed class SignedInGamerCollection : IEnumerable<SignedInGamer>
    {
        readonly SignedInGamer[] gamers = new SignedInGamer[4];

        public SignedInGamer this[PlayerIndex index] => gamers[(int)index];
        public int Count => gamers.Count(g => g != null);

        internal void Set(PlayerIndex index, SignedInGamer gamer) => gamers[(int)index] = gamer;

        public IEnumerator<SignedInGamer> GetEnumerator() => gamers.Where(g => g != null).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
