// Stand-in for XNA GamerServices (the console's sign-in service): the system guide and its sign-in.
using System;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        /// <summary>No guide overlay is ever shown here: sign-in completes at once.</summary>
        public static bool IsVisible => false;

        /// <summary>The unpaid state; only a test's own call changes it.</summary>
        public static bool IsTrialMode { get; internal set; } = true;

        /// <summary>Signs the configured profile (AO2_GAMERTAG, default "Player") in at PlayerIndex.One.</summary>
        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            if (Gamer.SignedInGamers[PlayerIndex.One] == null)
            {
                string gamertag = Environment.GetEnvironmentVariable("AO2_GAMERTAG");
                SignIn(string.IsNullOrWhiteSpace(gamertag) ? "Player" : gamertag.Trim(), PlayerIndex.One);
            }
        }

        /// <summary>Test hook: signs a gamertag in at a PlayerIndex.</summary>
        internal static SignedInGamer SignIn(string gamertag, PlayerIndex playerIndex)
        {
            SignedInGamer gamer = new SignedInGamer(gamertag, playerIndex);
            Gamer.SignedInGamers.Set(playerIndex, gamer);
            return gamer;
        }

        /// <summary>Test hook: signs out whoever is at a PlayerIndex.</summary>
        internal static void SignOut(PlayerIndex playerIndex) => Gamer.SignedInGamers.Set(playerIndex, null);
    }

    public class GamerPrivilegeException : Exception
    {
        public GamerPrivilegeException() : base("The gamer lacks the privilege for this operation.")
        {
        }
    }
}
