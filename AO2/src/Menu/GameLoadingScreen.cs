/*
 * Shows the loading help screen while gameplay content loads, and decides when to leave it. Update
 * runs each frame. In a Live session the host waits until its own loading is done and the first
 * remote gamer's LivePlayer reports hasLoaded, then starts the game. A client reports that it is
 * ready once its own loading is done. Losing the session, or the remote gamer, sends the host back
 * to the menu. Offline, the player presses A after loading to fade into gameplay, and Draw follows
 * the same branches to show the matching prompt.
 */
namespace AO2.Menu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Input;
    using LGSE.Globals;
    using LGSE.Helpers;

    class GameLoadingScreen
    {
        private Texture2D loading;
        private SpriteFont font;

        /// <summary>
        /// Set on the first BackToMenu call so the return fade is requested only once, even though
        /// Update keeps calling BackToMenu every frame while the session is gone.
        /// </summary>
        internal bool OnceOnly = false;

        public void LoadContent(Microsoft.Xna.Framework.Game game)
        {
            loading = game.Content.Load<Texture2D>("Menu/LoadingHelpScreen");
            font = game.Content.Load<SpriteFont>("Fonts/MenuFont");
        }

        public void Update(GameTime gameTime, Gameplay gameplay)
        {
            if (Main.isLiveGame)
            {
                // A lost session during a Live load returns to the menu rather than waiting.
                if (Main.Live.NetworkSession == null)
                {
                    BackToMenu();
                    return;
                }

                PlayerIndex? controllingPlayer = GameHelper.ControllingPlayer;
                // No controlling player is treated as a sign-out: the flag is set on Main and no
                // further checks run this frame.
                if (controllingPlayer == null)
                {
                    Main.HasSignedOut = true;
                    return;
                }

                if (Main.Live.NetworkSession.LocalGamers[0].IsHost)
                {
                    if (gameplay.isLoadingFinished)
                    {
                        // Once loading is done and no remote gamer is left, there is no one to
                        // wait for, so the host returns to the menu.
                        if (Main.Live.NetworkSession != null &&
                            Main.Live.NetworkSession.RemoteGamers.Count > 0)
                        {
                            // Only the first remote gamer is checked. Until its LivePlayer tag
                            // sets hasLoaded, the host does nothing and the screen stays up.
                            if ((Main.Live.NetworkSession.RemoteGamers[0].Tag as Live.LivePlayer).hasLoaded)
                            {
                                Main.Live.StartTheGame();
                                return;
                            }
                        }
                        else
                        {
                            BackToMenu();
                            return;
                        }
                    }
                }
                else
                {
                    if (gameplay.isLoadingFinished)
                    {
                        // This is sent on every Update while loading is finished, because nothing
                        // here records that it was already sent.
                        Main.Live.SendGameLoadedReady();
                        return;
                    }
                }
            }
            else
            {
                if (gameplay.isLoadingFinished)
                {
                    PlayerIndex? controllingPlayer = GameHelper.ControllingPlayer;
                    if (controllingPlayer == null)
                    {
                        Main.HasSignedOut = true;
                        return;
                    }
                    // An offline start needs a new A press from the controlling player, and the
                    // fade into gameplay takes 0.5 seconds.
                    if (InputState.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer))
                    {
                        Main.Fade.FadeTo(Main.GameState.Gameplay, 0.5f);
                    }
                }
            }
        }

        private void BackToMenu()
        {
            if (OnceOnly == false)
            {
                OnceOnly = true;
                Main.Fade.FadeTo(Main.GameState.ReturnToMenu, 0.25f);
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Gameplay gameplay)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(loading, new Vector2(0, 0), Color.White);
            if (Main.isLiveGame)
            {
                if (gameplay.isLoadingFinished)
                {
                    // In a Live game with loading finished but no remote gamer, no text is drawn.
                    if (Main.Live.NetworkSession != null &&
                            Main.Live.NetworkSession.RemoteGamers.Count > 0)
                    {
                        // Text is centred on x = 640 by subtracting half its measured width, so a
                        // 200-pixel string starts at x = 540. All prompts sit at y = 610.
                        spriteBatch.DrawString(font, "waiting for " + Main.Live.NetworkSession.RemoteGamers[0].Gamertag, new Vector2(640 - (font.MeasureString("waiting for " + Main.Live.NetworkSession.RemoteGamers[0].Gamertag).X / 2), 610), Color.White);
                    }
                }
                else
                {
                    spriteBatch.DrawString(font, "loading...", new Vector2(640 - (font.MeasureString("loading...").X / 2), 610), Color.White);
                }
            }
            else
            {
                if (gameplay.isLoadingFinished)
                {
                    spriteBatch.DrawString(font, "Press A to start", new Vector2(640 - (font.MeasureString("Press A to start").X / 2), 610), Color.White);
                }
                else
                {
                    spriteBatch.DrawString(font, "loading...", new Vector2(640 - (font.MeasureString("loading...").X / 2), 610), Color.White);
                }
            }
            spriteBatch.End();
        }
    }
}
