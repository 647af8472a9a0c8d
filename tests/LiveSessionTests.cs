/*
 * Runs several LIVE objects in one process and checks how they find, host, join and leave
 * leaderboard sessions and swap score tables. The constructor gives networking a port base and
 * range of its own and sets the controlling player. Every LIVE made through SignIn is kept, so
 * Dispose can leave its session before signing player one out and restoring the port settings.
 * Since player one is shared, SignIn switches it to each new gamertag before building that LIVE,
 * and Pump updates every LIVE in turn until a condition holds or 15 s pass.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using LGSE.Helpers;
using Leaderboard.LIVE;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Xunit;

namespace AO2.Tests
{
    /// <summary>
    /// LIVE objects in this process meeting through the Net stand-in's TCP sessions, on a port range of
    /// their own so that a running copy of the game is never found.
    /// </summary>
    public class LiveSessionTests : IDisposable
    {
        readonly string savedPort = Environment.GetEnvironmentVariable("AO2_NET_PORT");
        readonly string savedPorts = Environment.GetEnvironmentVariable("AO2_NET_PORTS");
        readonly List<LIVE> lives = new List<LIVE>();
        /// <summary>
        /// Gamertags reported by PlayerLeftSessionEvent, in order of arrival.
        /// </summary>
        readonly List<string> left = new List<string>();

        public LiveSessionTests()
        {
            // A base apart from the one the shared game is given, so these sessions never meet it.
            Environment.SetEnvironmentVariable("AO2_NET_PORT", "47460");
            Environment.SetEnvironmentVariable("AO2_NET_PORTS", "3");
            GameHelper.ControllingPlayer = PlayerIndex.One;
        }

        public void Dispose()
        {
            lives.ForEach(live => live.LeaveSession());
            Gamer.SignedInGamers.Set(PlayerIndex.One, null);
            Environment.SetEnvironmentVariable("AO2_NET_PORT", savedPort);
            Environment.SetEnvironmentVariable("AO2_NET_PORTS", savedPorts);
        }

        /// <summary>Signs gamertag in at player one and gives it a LIVE, as Main does, with one score.</summary>
        LIVE SignIn(string gamertag, int score)
        {
            // Replaces whoever is signed in, so each LIVE is built while its own gamer is player
            // one.
            Gamer.SignedInGamers.Set(PlayerIndex.One, new SignedInGamer(gamertag, PlayerIndex.One));
            var live = new LIVE(NetworkSessionType.PlayerMatch);
            live.PlayerJoinedSessionEvent += (sender, e) => { };
            live.PlayerLeftSessionEvent += (sender, e) => left.Add(e.Gamer.Gamertag);
            // Wave 3 for every score; the tests match only gamertag and score.
            live.Scoreboard.AddScore(gamertag, score, 3);
            lives.Add(live);
            return live;
        }

        /// <summary>Updates every LIVE, frame by frame, until done holds.</summary>
        void Pump(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            // Capped at 15 s of wall time; the assert after the loop fails the test if done never
            // holds.
            while (!done() && clock.Elapsed < TimeSpan.FromSeconds(15))
            {
                foreach (LIVE live in lives)
                    live.Update(null, new GameTime());
                // A short pause lets network traffic arrive between passes.
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        /// <summary>The first search finds nothing and hosts; the second finds that session and joins it.</summary>
        (LIVE Host, LIVE Joiner) Pair()
        {
            LIVE host = SignIn("Hostess", 900);
            // Nobody hosts yet, so this search ends with host making its own session.
            host.FindLeaderboardSession();
            Pump(() => host.NetworkSession != null);
            LIVE joiner = SignIn("Joiner", 300);
            joiner.FindLeaderboardSession();
            // Waits for both sides: the joiner's session is set and the host sees one remote
            // gamer.
            Pump(() => joiner.NetworkSession != null && host.NetworkSession.RemoteGamers.Count == 1);
            return (host, joiner);
        }

        [Fact]
        public void Host_and_joiner_swap_their_tables()
        {
            var (host, joiner) = Pair();

            // Each side must receive the other's score as it was added at sign-in.
            Pump(() => host.Scoreboard.LeaderboardScores.Any(s => s.GamerTag == "Joiner" && s.Score == 300)
                && joiner.Scoreboard.LeaderboardScores.Any(s => s.GamerTag == "Hostess" && s.Score == 900));
            Assert.Equal("Hostess", joiner.NetworkSession.Host.Gamertag);
            Assert.False(joiner.NetworkSession.LocalGamers[0].IsHost);
        }

        [Fact]
        public void Host_leaving_ends_the_joiners_session()
        {
            var (host, joiner) = Pair();

            host.LeaveSession();

            Pump(() => joiner.NetworkSession == null);
        }

        [Fact]
        public void Joiner_leaving_is_told_to_the_host_whose_session_goes_on()
        {
            var (host, joiner) = Pair();

            // A score still on its way when the joiner leaves is dropped by the host.
            joiner.SendMyNewScore(Gamer.SignedInGamers[PlayerIndex.One], 500, 4);
            joiner.LeaveSession();
            Thread.Sleep(300);

            Pump(() => left.Contains("Joiner"));
            Assert.Empty(host.NetworkSession.RemoteGamers);
            // The host keeps its session, back in the lobby with no remote gamers.
            Assert.Equal(NetworkSessionState.Lobby, host.NetworkSession.SessionState);
        }

        [Fact]
        public void A_failed_join_tries_the_next_session_found()
        {
            LIVE gone = SignIn("Gone", 900);
            // Both sessions are hosted directly, without a search.
            gone.CreateSession();
            Pump(() => gone.NetworkSession != null);
            LIVE host = SignIn("Hostess", 800);
            host.CreateSession();
            Pump(() => host.NetworkSession != null);

            LIVE joiner = SignIn("Joiner", 300);
            joiner.FindLeaderboardSession();
            // One second for the joiner's search before Gone leaves, so a join to Gone fails and
            // the joiner goes on to Hostess.
            Thread.Sleep(1000);
            gone.LeaveSession();

            Pump(() => joiner.NetworkSession != null);
            Assert.Equal("Hostess", joiner.NetworkSession.Host.Gamertag);
        }

        [Fact]
        public void A_full_session_is_not_found_so_a_third_searcher_hosts_its_own()
        {
            LIVE host = SignIn("Hostess", 900);
            // Created with 2, 0, 1; once Joiner is in, the assertions expect it to let no one else
            // in.
            host.CreateSession(2, 0, 1);
            Pump(() => host.NetworkSession != null);
            LIVE joiner = SignIn("Joiner", 300);
            joiner.FindLeaderboardSession();
            Pump(() => host.NetworkSession.RemoteGamers.Count == 1);

            LIVE third = SignIn("Third", 100);
            third.FindLeaderboardSession();

            Pump(() => third.NetworkSession != null);
            // The full session is not listed, so Third hosts its own and the host keeps just one
            // remote gamer.
            Assert.Empty(third.AvailableSessions);
            Assert.True(third.NetworkSession.LocalGamers[0].IsHost);
            Assert.Single(host.NetworkSession.RemoteGamers);
        }
    }
}
