/*
 * Runs the game as a screen state machine: Update and Draw switch on the static gameState each
 * frame, and Fade_HasFaded does each screen's entry work once a fade reports the state it reached.
 * Signing in goes from the start screen through saveDevice's DeviceSelected, which loads the
 * gamer's saved scoreboard, joins the leaderboard session and fades to the main menu. The two LIVE
 * objects share one Scoreboard. "Play LIVE" leaves the leaderboard session for a lobby driven by
 * inLobby and by Live's search, create and join events, until a second gamer joins. Gameplay
 * content loads only after the loading screen has been drawn, and leaving play goes through
 * ReturnToMenu, which saves the scoreboard.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using EasyStorage;
using LGSE.Globals;
using LGSE.Helpers;
using LGSE.MessageBoxes;
using Leaderboard.Data;
using Leaderboard.LIVE;
using AO2.Avatars;
using AO2.Components;
using AO2.Effects;
using AO2.Menu;

namespace AO2
{
    /// <summary>
    /// The game: start screen, main menu, more games, LIVE lobby, loading screen and play. Every
    /// change of screen goes through Fade.FadeTo and its HasFaded event.
    /// </summary>
    public class Main : Game
    {
        /// <summary>
        /// Update and Draw have no case for ReturnToMenu: it is only a fade target, whose handler
        /// saves, resets and switches gameState straight to MainMenu.
        /// </summary>
        public enum GameState
        {
            StartScreen,
            MainMenu,
            GamesMenu,
            Loading,
            Gameplay,
            ReturnToMenu
        }

        public static GameSettings gameSettings = new GameSettings();
        /// <summary>
        /// Shared with other classes through Main, such as ModelEntity, which reads its view and
        /// projection matrices when drawing.
        /// </summary>
        public static Camera Camera = new Camera();
        public static GraphicsDeviceManager Graphics;
        public static Fade Fade = new Fade();
        public static GameState gameState = GameState.StartScreen;
        public static bool isLiveGame = false;
        /// <summary>
        /// Polled in Update, which clears it and fades to the start screen on the first frame after
        /// it is set.
        /// </summary>
        public static bool HasSignedOut = false;
        public static Vector3 SmokeStartPosition;
        public static bool isSmokeEnabled = false;
        public static MessageBoxManager MessageBoxManager = new MessageBoxManager();
        /// <summary>
        /// Swaps score tables with the other running copies of the game.
        /// </summary>
        public static LIVE LeaderboardLive = new LIVE(NetworkSessionType.PlayerMatch);
        /// <summary>
        /// The two-player game: another session type, found and created only by hand.
        /// </summary>
        public static LIVE Live = new LIVE(NetworkSessionType.Ranked);
        internal static FriendsAvatars[] FriendsAvatarDescriptions = new FriendsAvatars[10];

        SpriteBatch spriteBatch;
        SharedSaveDevice saveDevice = new SharedSaveDevice();
        MusicEngine music = new MusicEngine();
        ScoreMessageDisplayComponent messages;
        StartMenu startMenu = new StartMenu();
        MenuScene menuScene = new MenuScene();
        MenuManager menuManager = new MenuManager();
        /// <summary>
        /// The button order fixes the indices that mainMenu_Clicked switches on: 0 Play, 1 Play
        /// LIVE, 2 More Games, 3 Exit.
        /// </summary>
        Menu.Menu mainMenu = new Menu.Menu("Play", "Play LIVE", "More Games", "Exit");
        GamesMenu gamesMenu = new GamesMenu();
        AvailableSessionMenu sessionMenu = new AvailableSessionMenu();
        GameLoadingScreen loadingScreen = new GameLoadingScreen();
        Gameplay gameplay;
        /// <summary>
        /// True while the session menu opened by "Play LIVE" is showing; it decides whether B
        /// leaves the lobby and whether Live's join and search events act.
        /// </summary>
        bool inLobby = false;
        /// <summary>
        /// Set by Draw after the loading screen is shown and read by Update, so the blocking
        /// content load never runs before a first loading frame is on screen.
        /// </summary>
        bool loadingDrawn = false;

        public Main()
        {
            Graphics = new GraphicsDeviceManager(this);
            Graphics.PreferredBackBufferWidth = gameSettings.ScreenSize.Width;
            Graphics.PreferredBackBufferHeight = gameSettings.ScreenSize.Height;
            Content.RootDirectory = "Content";

            messages = new ScoreMessageDisplayComponent(this);
            Components.Add(messages);

            Live.StopTrying = true;
            // Live gets the leaderboard's Scoreboard, so a two-player game scores into the same
            // table that LoadScoreboard fills and SaveScoreboard writes.
            Live.Scoreboard = LeaderboardLive.Scoreboard;
        }

        protected override void Initialize()
        {
            // The cast makes the aspect ratio a float division: a 1280 by 720 screen gives
            // 1.777..., where integer division would give 1 and stretch the picture.
            Camera.SetLens(MathHelper.PiOver4, (float)gameSettings.ScreenSize.Width / gameSettings.ScreenSize.Height, 0.01f, 500f);
            Camera.isStatic = true;
            Camera.BuildView();

            Fade.HasFaded += Fade_HasFaded;
            mainMenu.Clicked += mainMenu_Clicked;
            menuManager.Menus.Add(mainMenu);
            saveDevice.DeviceSelected += saveDevice_DeviceSelected;
            LeaderboardLive.Scoreboard.NewPersonalBest += Scoreboard_NewPersonalBest;

            // Both sessions share the join and leave handlers; Live_PlayerJoinedSessionEvent tells
            // them apart by sender.
            foreach (LIVE live in new LIVE[] { LeaderboardLive, Live })
            {
                live.PlayerJoinedSessionEvent += Live_PlayerJoinedSessionEvent;
                live.PlayerLeftSessionEvent += Live_PlayerLeftSessionEvent;
            }
            // Scores from other copies of the game are only logged here.
            LeaderboardLive.ReceivedScoreInfo += (sender, score) =>
                LGSE.Info.Write("Score received: " + score.GamerTag + " " + score.Score + " (wave " + score.Wave + ")");
            Live.SearchCompletedSessionEvent += Live_SearchCompletedSessionEvent;
            Live.CreateSessionEvent += Live_CreateSessionEvent;
            Live.JoinSessionEvent += Live_JoinSessionEvent;
            Live.GameStartedEvent += Live_GameStartedEvent;

            // base.Initialize calls LoadContent, so every handler above is attached before any
            // content is loaded.
            base.Initialize();
        }

        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);

            Fade.LoadContent(this);
            MessageBoxManager.LoadContent(Content);
            startMenu.LoadContent(this);
            menuScene.LoadContent(this);
            menuManager.LoadContent(this);
            mainMenu.LoadContent(this, menuManager);
            gamesMenu.LoadContent(this);
            sessionMenu.LoadContent(this);
            sessionMenu.Message = "";
            sessionMenu.createSession.ClickEnd += createSession_ClickEnd;
            loadingScreen.LoadContent(this);
            // Gameplay is only constructed here; its content is loaded later, in the Loading
            // state.
            gameplay = new Gameplay(this);
            music.LoadContent(this);
        }

        #region Screen changes
        /// <summary>
        /// Entry work for the screen a fade has reached; GamesMenu needs none and has no case.
        /// </summary>
        void Fade_HasFaded(GameState state)
        {
            switch (state)
            {
                case GameState.StartScreen:
                    // Going back to the start screen drops both sessions and every lobby flag, so
                    // the next sign-in reaches a main menu on its first button with no lobby open.
                    LeaderboardLive.LeaveSession();
                    Live.LeaveSession();
                    isLiveGame = false;
                    inLobby = false;
                    sessionMenu.isEnabled = false;
                    mainMenu.isEnabled = false;
                    mainMenu.selectedIndex = 0;
                    startMenu.Reset();
                    break;
                case GameState.MainMenu:
                    mainMenu.isEnabled = true;
                    music.PlaySong("MenuMusic", 1f);
                    break;
                case GameState.Loading:
                    loadingScreen.OnceOnly = false;
                    // Cleared so loading waits for the loading screen to be drawn again on this
                    // visit.
                    loadingDrawn = false;
                    break;
                case GameState.Gameplay:
                    gameplay.Start();
                    break;
                case GameState.ReturnToMenu:
                    SaveScoreboard();
                    // Back to the menu view that sign-in set.
                    Camera.Animation.Clear();
                    Camera.Place(new Vector3(0.5367695f, -2.007785f, -3.656758f), new Vector3(0.003240099f, -0.04539102f, -0.9989641f), new Vector3(0, -1, 0));
                    // Only a live game left the leaderboard session when the lobby opened, so only
                    // then is Live left and the leaderboard session sought again.
                    if (isLiveGame)
                    {
                        isLiveGame = false;
                        Live.LeaveSession();
                        LeaderboardLive.FindLeaderboardSession();
                    }
                    // gameState is set here and the MainMenu entry run by a direct call, with no
                    // second fade, so the menu is enabled and its music started in the same
                    // callback.
                    gameState = GameState.MainMenu;
                    Fade_HasFaded(GameState.MainMenu);
                    break;
            }
        }

        /// <summary>
        /// index is the clicked button's position in mainMenu.
        /// </summary>
        void mainMenu_Clicked(object sender, int index)
        {
            switch (index)
            {
                case 0:
                    // Disabling the menu slides its buttons out and stops further presses from
                    // being read during the fade.
                    mainMenu.isEnabled = false;
                    isLiveGame = false;
                    // Cleared so the check in Update that ends a live game when the other gamer is
                    // gone does not apply to a single-player game.
                    Fade.FadeTo(GameState.Loading, 0.5f);
                    break;
                case 1:
                    // The lobby: leave the leaderboard session and look for a game.
                    mainMenu.isEnabled = false;
                    inLobby = true;
                    LeaderboardLive.LeaveSession();
                    sessionMenu.Message = "Searching for LIVE sessions...";
                    sessionMenu.isEnabled = true;
                    // The result arrives in Live_SearchCompletedSessionEvent, which updates the
                    // lobby's message.
                    Live.SearchForSession();
                    break;
                case 2:
                    mainMenu.isEnabled = false;
                    Fade.FadeTo(GameState.GamesMenu, 0.5f);
                    break;
                case 3:
                    Exit();
                    break;
            }
        }

        /// <summary>
        /// Undoes the "Play LIVE" branch: the lobby closes, the two-player session is left, the
        /// main menu takes input again and the leaderboard session is sought once more.
        /// </summary>
        void LeaveLobby()
        {
            inLobby = false;
            sessionMenu.isEnabled = false;
            Live.LeaveSession();
            mainMenu.isEnabled = true;
            LeaderboardLive.FindLeaderboardSession();
        }
        #endregion

        #region Sign-in, storage and LIVE events
        /// <summary>
        /// GameHelper.ControllingPlayer must hold a value here, since both ScoreboardFile and the
        /// avatar lookup read it with .Value, which throws when it is null.
        /// </summary>
        void saveDevice_DeviceSelected(object sender, System.EventArgs e)
        {
            LoadScoreboard();
            LeaderboardLive.FindLeaderboardSession();
            menuScene.myAvatar.GetGamersAvatar(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value]);
            Fade.FadeTo(GameState.MainMenu, 0.5f);
        }

        void Scoreboard_NewPersonalBest(object sender)
        {
            messages.ShowMessage("New personal best: " + LeaderboardLive.Scoreboard.PersonalBest.Score, Color.Yellow);
        }

        void Live_PlayerJoinedSessionEvent(object sender, GamerJoinedEventArgs e)
        {
            // Every join on either session shows a notice; only a join to Live while in the lobby
            // also starts a game.
            messages.ShowMessage(e.Gamer.Gamertag + " joined the session");

            // The other gamer is here: both go to the loading screen as a live game.
            if (sender == Live && inLobby)
            {
                // inLobby is cleared before the fade, so a further join event cannot start a
                // second fade.
                inLobby = false;
                isLiveGame = true;
                sessionMenu.isEnabled = false;
                Fade.FadeTo(GameState.Loading, 0.5f);
            }
        }

        void Live_PlayerLeftSessionEvent(object sender, GamerLeftEventArgs e)
        {
            messages.ShowMessage(e.Gamer.Gamertag + " left the session", Color.Orange);
        }

        void Live_SearchCompletedSessionEvent(object sender, bool Success)
        {
            // A search that finishes after the gamer has left the lobby changes nothing.
            if (!inLobby)
                return;
            // A failed search reports 0 sessions without reading AvailableSessions.
            sessionMenu.Message = "Found " + (Success ? Live.AvailableSessions.Count : 0) + " LIVE sessions";
            sessionMenu.isEnabled = true;
        }

        void createSession_ClickEnd(object sender, PlayerIndex playerIndex)
        {
            // The outcome arrives in Live_CreateSessionEvent.
            Live.CreateSession(2, 0, 1);
        }

        void Live_CreateSessionEvent(object sender, bool Success, string message)
        {
            sessionMenu.Message = Success ? "Waiting for another gamer to join..." : "Could not create a session";
            sessionMenu.isEnabled = true;
        }

        void Live_JoinSessionEvent(object sender, bool Success)
        {
            // The conditional reads Live.NetworkSession.Host only when the join succeeded, so a
            // failed join never touches the session.
            sessionMenu.Message = Success ? "Joined " + Live.NetworkSession.Host.Gamertag : "Could not join the session";
            sessionMenu.isEnabled = true;
        }

        void Live_GameStartedEvent(object sender)
        {
            Fade.FadeTo(GameState.Gameplay, 0.5f);
        }
        #endregion

        #region Saved scoreboard
        string ScoreboardFile
        {
            // One file per gamertag, for example "Player.xml", inside the "Scoreboard" container;
            // building the name needs ControllingPlayer to hold a value.
            get { return Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value].Gamertag + ".xml"; }
        }

        void LoadScoreboard()
        {
            // When storage is not ready or the gamer has no saved file, the scoreboard keeps
            // whatever it already holds.
            if (!saveDevice.IsReady || !saveDevice.FileExists("Scoreboard", ScoreboardFile))
                return;
            saveDevice.Load("Scoreboard", ScoreboardFile, stream =>
            {
                Scoreboard saved = (Scoreboard)new XmlSerializer(typeof(Scoreboard)).Deserialize(stream);
                // The saved tables are copied into the existing Scoreboard rather than replacing
                // it, so Live, which holds the same object, and the NewPersonalBest handler keep
                // using it.
                LeaderboardLive.Scoreboard.LeaderboardScores = saved.LeaderboardScores;
                LeaderboardLive.Scoreboard.FriendsScores = saved.FriendsScores;
                LeaderboardLive.Scoreboard.PersonalBest = saved.PersonalBest;
            });
        }

        void SaveScoreboard()
        {
            // Saving is skipped without a ready device or a controlling player, since
            // ScoreboardFile could not be built.
            if (!saveDevice.IsReady || GameHelper.ControllingPlayer == null)
                return;
            saveDevice.Save("Scoreboard", ScoreboardFile, stream =>
                new XmlSerializer(typeof(Scoreboard)).Serialize(stream, LeaderboardLive.Scoreboard));
        }
        #endregion

        #region Update and Draw
        protected override void Update(GameTime gameTime)
        {
            // Input is read first, so every screen updated below sees this frame's button presses;
            // fade, music, both sessions and the camera run on every screen.
            InputState.Update();
            Fade.Update(gameTime);
            music.Update(gameTime);
            LeaderboardLive.Update(this, gameTime);
            Live.Update(this, gameTime);
            Camera.Update(gameTime);

            if (HasSignedOut)
            {
                HasSignedOut = false;
                Fade.FadeTo(GameState.StartScreen, 0.5f);
            }

            // B counts as back only when no fade is running and no message box is open, so a press
            // during either is ignored by the screens.
            bool back = !Fade.FadeToNewScene && !MessageBoxManager.isMessageDisplayed &&
                InputState.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer);

            switch (gameState)
            {
                case GameState.StartScreen:
                    startMenu.Update(gameTime, saveDevice, Fade.FadeToNewScene);
                    break;
                case GameState.MainMenu:
                    menuScene.Update(gameTime);
                    // The lobby reads A before the menu does, so the press that opens it does not
                    // also join.
                    sessionMenu.Update(gameTime);
                    // The menu takes no input while a message box is up; the box reads it instead
                    // at the end of Update.
                    if (!MessageBoxManager.isMessageDisplayed)
                        menuManager.Update(gameTime);
                    // In the lobby B only closes the lobby; from the main menu it goes back to the
                    // start screen, and since a click disables mainMenu, B cannot also act during
                    // the fade a click has started.
                    if (back && inLobby)
                        LeaveLobby();
                    else if (back && mainMenu.isEnabled)
                    {
                        mainMenu.isEnabled = false;
                        Fade.FadeTo(GameState.StartScreen, 0.5f);
                    }
                    break;
                case GameState.GamesMenu:
                    menuScene.Update(gameTime);
                    gamesMenu.Update(gameTime);
                    if (back)
                        Fade.FadeTo(GameState.MainMenu, 0.5f);
                    break;
                // While gameplay.isLoadingFinished is false, LoadContent is called on every Update
                // once the first loading frame has been drawn.
                case GameState.Loading:
                    // Loading starts once the loading screen has been drawn.
                    if (loadingDrawn && !gameplay.isLoadingFinished)
                        gameplay.LoadContent();
                    loadingScreen.Update(gameTime, gameplay);
                    break;
                // A missing NetworkSession counts as the other gamer being gone, and the fade
                // check keeps the return from being started again on every frame while it runs.
                case GameState.Gameplay:
                    gameplay.Update(gameTime);
                    // In a live game, losing the other gamer ends the game for this side too.
                    if (isLiveGame && !Fade.FadeToNewScene &&
                        (Live.NetworkSession == null || Live.NetworkSession.RemoteGamers.Count == 0))
                        Fade.FadeTo(GameState.ReturnToMenu, 0.5f);
                    break;
            }

            // Updated after the screens, so the A that closes a box is not read by them as well.
            MessageBoxManager.Update(gameTime);

            // base.Update updates the game's components, the score messages among them.
            base.Update(gameTime);
        }

        /// <summary>
        /// Drawn back to front: the current screen, then the score messages, then message boxes and
        /// the fade in one last batch, the fade last so it covers everything else.
        /// </summary>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            switch (gameState)
            {
                case GameState.StartScreen:
                    startMenu.Draw(gameTime, spriteBatch, Fade.FadeToNewScene);
                    break;
                case GameState.MainMenu:
                    menuScene.Draw(gameTime, spriteBatch);
                    spriteBatch.Begin();
                    menuManager.Draw(gameTime, spriteBatch);
                    sessionMenu.Draw(gameTime, spriteBatch);
                    spriteBatch.End();
                    break;
                case GameState.GamesMenu:
                    menuScene.Draw(gameTime, spriteBatch, false);
                    spriteBatch.Begin();
                    gamesMenu.Draw(gameTime, spriteBatch, 1f);
                    spriteBatch.End();
                    break;
                case GameState.Loading:
                    loadingScreen.Draw(gameTime, spriteBatch, gameplay);
                    // Set only after the loading screen has been drawn, which lets the next Update
                    // start loading.
                    loadingDrawn = true;
                    break;
                case GameState.Gameplay:
                    gameplay.Draw(gameTime, spriteBatch);
                    break;
            }

            messages.CustomDraw(gameTime);

            spriteBatch.Begin();
            MessageBoxManager.Draw(gameTime, spriteBatch);
            Fade.Draw(gameTime, spriteBatch);
            spriteBatch.End();

            base.Draw(gameTime);
        }
        #endregion
    }
}
