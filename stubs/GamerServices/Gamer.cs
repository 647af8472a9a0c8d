// Stand-in for XNA GamerServices (the console's sign-in service): a gamer known by gamertag.
using System.Collections;
using System.Collections.Generic;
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

        internal SignedInGamer(string gamertag, PlayerIndex playerIndex) : base(gamertag)
        {
            PlayerIndex = playerIndex;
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
