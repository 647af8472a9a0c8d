using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using LGSE.Helpers;
using Leaderboard.LIVE;
using Xunit;
using static AO2.Tests.TestGame;

namespace AO2.Tests
{
    /// <summary>
    /// The game's screens as a player reaches them with the keyboard, frame by frame through Main.
    /// </summary>
    public class MainTests
    {
        /// <summary>Back to the start screen, then Start twice: sign in, then on to the main menu.</summary>
        static void ToMainMenu()
        {
            Main.Fade.FadeTo(Main.GameState.StartScreen, 0.1f);
            Until(() => Main.gameState == Main.GameState.StartScreen && !Main.Fade.FadeToNewScene);
            Press(Keys.Enter);
            Press(Keys.Enter);
            Until(() => Main.gameState == Main.GameState.MainMenu && !Main.Fade.FadeToNewScene);
        }

        [Fact]
        public void StartSignsInOpensTheMenuAndHostsTheLeaderboard()
        {
            _ = TestGame.Game;
            Main.gameState = Main.GameState.StartScreen;
            Gamer.SignedInGamers.Set(PlayerIndex.One, null);

            ToMainMenu();

            Assert.Equal("Tester", Gamer.SignedInGamers[PlayerIndex.One].Gamertag);
            Assert.Equal(22, Main.LeaderboardLive.Scoreboard.LeaderboardScores.Count(s => s.GamerTag.StartsWith("SampleGamer")));
            // Nobody else runs on the test's ports, so the search finds nothing and hosts.
            Until(() => Main.LeaderboardLive.NetworkSession != null);
        }

        [Fact]
        public void MoreGamesOpensAndBGoesBack()
        {
            ToMainMenu();
            // Up from Play wraps round to Exit, then on to More Games.
            Press(Keys.Up);
            Press(Keys.Up);
            Press(Keys.A);
            Until(() => Main.gameState == Main.GameState.GamesMenu);
            Press(Keys.B);
            Until(() => Main.gameState == Main.GameState.MainMenu);
            Press(Keys.B);
            Until(() => Main.gameState == Main.GameState.StartScreen);
            Assert.Null(GameHelper.ControllingPlayer);
        }

        [Fact]
        public void PlayThenExitSavesTheScoreboardTheNextSignInLoads()
        {
            ToMainMenu();
            Main.LeaderboardLive.Scoreboard.AddScore("Saved", 777, 7);
            Press(Keys.A);
            Until(() => Main.gameState == Main.GameState.Loading);
            // A starts once loading has finished.
            Until(() => Main.Fade.FadeToNewScene, () => Press(Keys.A));
            Until(() => Main.gameState == Main.GameState.Gameplay);

            // Paused, Up from Continue wraps round to Exit.
            Press(Keys.Enter);
            Press(Keys.Up);
            Press(Keys.A);
            Until(() => Main.gameState == Main.GameState.MainMenu);
            Assert.True(File.Exists(Path.Combine(SaveDir, "Scoreboard", "Tester.xml")));

            Main.LeaderboardLive.Scoreboard.LeaderboardScores.RemoveAll(s => s.GamerTag == "Saved");
            ToMainMenu();
            Assert.Contains(Main.LeaderboardLive.Scoreboard.LeaderboardScores, s => s.GamerTag == "Saved" && s.Score == 777);
        }

        [Fact]
        public void TrialModeRefusesToCreateALiveSession()
        {
            ToMainMenu();
            Press(Keys.Down);
            Press(Keys.A);
            Until(() => Main.Live.AvailableSessions != null);

            // With no session found, A starts no new search: the last search's result stays.
            AvailableNetworkSessionCollection found = Main.Live.AvailableSessions;
            Press(Keys.A);
            Assert.Same(found, Main.Live.AvailableSessions);

            Press(Keys.Y);
            Assert.True(Main.MessageBoxManager.isMessageDisplayed);
            Press(Keys.A);
            Assert.False(Main.MessageBoxManager.isMessageDisplayed);
            Assert.Null(Main.Live.NetworkSession);

            Press(Keys.B);
            Until(() => Main.LeaderboardLive.NetworkSession != null);
        }

        /// <summary>
        /// With trial mode off (a test's own call), Y hosts a two-gamer session; another copy of the
        /// game joins it, both reach play once the joiner has loaded, and its score reaches the host.
        /// </summary>
        [Fact]
        public void TwoGamersReachPlayAndTheirScoresTravel()
        {
            ToMainMenu();
            Guide.IsTrialMode = false;
            LIVE other = new LIVE(NetworkSessionType.Ranked);
            try
            {
                Press(Keys.Down);
                Press(Keys.A);
                Until(() => Main.Live.AvailableSessions != null);
                Press(Keys.Y);
                Until(() => Main.Live.NetworkSession != null);

                // The other copy signs in its own gamer, then finds and joins the session.
                SignedInGamer tester = Gamer.SignedInGamers[PlayerIndex.One];
                Gamer.SignedInGamers.Set(PlayerIndex.One, new SignedInGamer("Other", PlayerIndex.One));
                bool started = false;
                other.PlayerJoinedSessionEvent += (sender, e) => { };
                other.PlayerLeftSessionEvent += (sender, e) => { };
                other.GameStartedEvent += sender => started = true;
                other.FindLeaderboardSession();
                for (int i = 0; i < 600 && other.NetworkSession == null; i++)
                {
                    other.Update(TestGame.Game, new GameTime());
                    System.Threading.Thread.Sleep(5);
                }
                SignedInGamer otherGamer = Gamer.SignedInGamers[PlayerIndex.One];
                Gamer.SignedInGamers.Set(PlayerIndex.One, tester);

                Until(() => Main.gameState == Main.GameState.Loading, () => other.Update(TestGame.Game, new GameTime()));
                Assert.True(Main.isLiveGame);
                Until(() => other.NetworkSession.LocalGamers[0].Tag != null, () => other.Update(TestGame.Game, new GameTime()));
                other.SendGameLoadedReady();
                Until(() => Main.gameState == Main.GameState.Gameplay && started, () => other.Update(TestGame.Game, new GameTime()));

                other.SendMyNewScore(otherGamer, 120, 2);
                Until(() => (Main.Live.NetworkSession.RemoteGamers[0].Tag as Live.LivePlayer).Score == 120);

                // The other gamer leaving sends this side back to the menu.
                other.LeaveSession();
                Until(() => Main.gameState == Main.GameState.MainMenu && !Main.isLiveGame);
            }
            finally
            {
                Guide.IsTrialMode = true;
                other.LeaveSession();
            }
        }
    }
}
