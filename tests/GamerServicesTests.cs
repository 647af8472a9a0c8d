/*
 * Checks sign-in from the start menu and how the scoreboard is seeded and filtered, with the
 * gamertag, friends list and save folder read from environment settings. The constructor gives
 * each test these settings, nobody signed in and an empty scoreboard. Dispose puts back the saved
 * settings, gamer and scoreboard and deletes the temporary save folder. SignIn calls
 * StartMenu.SignIn twice and sets the controlling player back in between, since the first call
 * only brings up the sign-in.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using AO2.Menu;
using EasyStorage;
using Leaderboard.Data;
using LGSE.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace AO2.Tests
{
    /// <summary>StartMenu's sign-in and the scoreboard's friends, with the profile taken from the settings.</summary>
    public class GamerServicesTests : IDisposable
    {
        /// <summary>
        /// Settings each test changes; saved keeps their prior values index by index, so Dispose
        /// can restore them, unset ones included.
        /// </summary>
        static readonly string[] settings = { "AO2_GAMERTAG", "AO2_FRIENDS", "AO2_SAVE_DIR" };
        readonly string[] saved = settings.Select(Environment.GetEnvironmentVariable).ToArray();
        /// <summary>
        /// Field initializers run before the constructor signs player one out, so this holds the
        /// shared game's gamer for Dispose to put back.
        /// </summary>
        readonly SignedInGamer savedGamer = Gamer.SignedInGamers[PlayerIndex.One];
        readonly Scoreboard savedScoreboard = Main.LeaderboardLive.Scoreboard;
        /// <summary>
        /// A fresh folder per test, so one test's save device never sees another's files.
        /// </summary>
        readonly string folder = Path.Combine(Path.GetTempPath(), "ao2-gs-" + Guid.NewGuid());
        readonly SharedSaveDevice device = new SharedSaveDevice();

        public GamerServicesTests()
        {
            Environment.SetEnvironmentVariable("AO2_GAMERTAG", "Tester");
            // Chum reaching the friends table later shows the space after the comma is not kept in
            // the name.
            Environment.SetEnvironmentVariable("AO2_FRIENDS", "Pal, Chum");
            Environment.SetEnvironmentVariable("AO2_SAVE_DIR", folder);
            Guide.SignOut(PlayerIndex.One);
            Main.LeaderboardLive.Scoreboard = new Scoreboard();
            GameHelper.ControllingPlayer = PlayerIndex.One;
        }

        public void Dispose()
        {
            for (int i = 0; i < settings.Length; i++)
                Environment.SetEnvironmentVariable(settings[i], saved[i]);
            Gamer.SignedInGamers.Set(PlayerIndex.One, savedGamer);
            Main.LeaderboardLive.Scoreboard = savedScoreboard;
            GameHelper.ControllingPlayer = PlayerIndex.One;
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }

        /// <summary>Signs the configured profile in through the guide, then signs in again as Start does.</summary>
        SignedInGamer SignIn()
        {
            // The first call signs in and clears ControllingPlayer; it is set back so the second
            // call does the signed-in work.
            new StartMenu().SignIn(device);
            GameHelper.ControllingPlayer = PlayerIndex.One;
            new StartMenu().SignIn(device);
            return Gamer.SignedInGamers[PlayerIndex.One];
        }

        [Fact]
        public void Nobody_signed_in_shows_the_sign_in_and_clears_the_controlling_player()
        {
            new StartMenu().SignIn(device);

            // With sign-in shown, the scoreboard stays empty and the device is not prompted.
            Assert.Null(GameHelper.ControllingPlayer);
            Assert.Equal("Tester", Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
            Assert.Empty(Main.LeaderboardLive.Scoreboard.LeaderboardScores);
            Assert.False(device.IsReady);
        }

        [Fact]
        public void Signed_in_seeds_the_scoreboard_and_prompts_for_the_device()
        {
            SignedInGamer gamer = SignIn();
            Scoreboard board = Main.LeaderboardLive.Scoreboard;

            Assert.Equal(GamerPresenceMode.SurvivalMode, gamer.Presence.PresenceMode);
            // Same instance: the scoreboard keeps the gamer's own friends collection.
            Assert.Same(gamer.GetFriends(), board.Friends);
            // 22 sample entries plus the player's zero score last, at index 22.
            Assert.Equal(23, board.LeaderboardScores.Count);
            Assert.Equal(("SampleGamer01", 5000, 25), (board.LeaderboardScores[0].GamerTag, board.LeaderboardScores[0].Score, board.LeaderboardScores[0].Wave));
            Assert.Equal(("Tester", 0), (board.LeaderboardScores[22].GamerTag, board.LeaderboardScores[22].Score));
            Assert.Equal(new[] { "Tester" }, board.SessionBest.Select(s => s.GamerTag));
            Assert.Equal(new[] { "Tester" }, board.FriendsScores.Select(s => s.GamerTag));
            Assert.Equal("Tester", board.PersonalBest.GamerTag);
            Assert.True(device.IsReady);
            Assert.True(Directory.Exists(folder));
        }

        [Fact]
        public void Friends_avatars_take_the_first_slots()
        {
            SignedInGamer gamer = SignIn();
            // Each friend's avatar description as base-64 text, so byte arrays compare by value.
            string[] friends = gamer.GetFriends().Select(f => Convert.ToBase64String(
                AvatarDescription.EndGetFromGamer(AvatarDescription.BeginGetFromGamer(f, null, null)).Description)).ToArray();
            string Slot(int i) => Convert.ToBase64String(Main.FriendsAvatarDescriptions[i].friendsAvatars.Description);

            // Avatars load asynchronously, so slots 0 and 1 are polled for up to 5 s until both
            // hold friends' descriptions.
            Assert.True(SpinWait.SpinUntil(() => friends.Contains(Slot(0)) && friends.Contains(Slot(1)), 5000));
            Assert.NotEqual(Slot(0), Slot(1));
            Assert.All(Enumerable.Range(2, Main.FriendsAvatarDescriptions.Length - 2), i => Assert.DoesNotContain(Slot(i), friends));
        }

        [Fact]
        public void Only_the_player_and_configured_friends_reach_the_friends_table()
        {
            SignIn();
            Scoreboard board = Main.LeaderboardLive.Scoreboard;
            // Chum is a configured friend, Stranger is not: both reach the leaderboard, only Chum
            // the friends table.
            board.AddScore("Chum", 700, 6);
            board.AddScore("Stranger", 800, 7);

            Assert.Equal(new[] { "Chum", "Tester" }, board.FriendsScores.Select(s => s.GamerTag));
            Assert.Contains(board.LeaderboardScores, s => s.GamerTag == "Stranger");
        }
    }
}
