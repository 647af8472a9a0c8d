/*
 * Draws a panel at the bottom of the screen with a message and join, create and refresh buttons,
 * and fades it in or out over 1.2 seconds as isEnabled changes. LoadContent must run first,
 * because it loads the texture and font and wires each button's ClickEnd to a handler that hides
 * the menu. While the menu is enabled and no message box is shown, Update maps A to join, Y to
 * create, and X to refresh plus a new session search. Trial mode answers Y with a notice and hides
 * refresh. Joining takes the first session from the shared Live object's last search.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace AO2.Menu
{
    class AvailableSessionMenu
    {
        Texture2D white;
        SpriteFont font;
        /// <summary>
        /// Fade clock in seconds, held between 0 and 1.2; Draw turns it into alpha.
        /// </summary>
        float elapsedAlphaTime = 0.0f;
        /// <summary>
        /// Copied from isEnabled each Update; it decides whether the clock counts up or down and
        /// whether input is read.
        /// </summary>
        bool fadeIn = false;

        public LGSE.MessageBoxes.Button createSession = new LGSE.MessageBoxes.Button(LGSE.MessageBoxes.Button.ButtonType.MainButton, "Create Session");
        LGSE.MessageBoxes.Button joinSession = new LGSE.MessageBoxes.Button(LGSE.MessageBoxes.Button.ButtonType.CancelButton, "Join Session");
        LGSE.MessageBoxes.Button refreshSession = new LGSE.MessageBoxes.Button(LGSE.MessageBoxes.Button.ButtonType.SecondButton, "Refresh Session");

        /// <summary>
        /// Draw measures and draws this text every frame, so it must be set before the first Draw.
        /// </summary>
        public string Message;
        public bool isEnabled = false;


        public void LoadContent(Microsoft.Xna.Framework.Game game)
        {
            white = game.Content.Load<Texture2D>("Menu/White");
            font = game.Content.Load<SpriteFont>("Fonts/menuFontSmall");

            createSession.LoadContent(game.Content, "Fonts/MessageBox");
            createSession.FontColor = Color.Black;
            createSession.ButtonFontColor = Color.Black;
            createSession.lightColor = Color.Black;
            joinSession.LoadContent(game.Content, "Fonts/MessageBox");
            joinSession.FontColor = Color.Black;
            joinSession.ButtonFontColor = Color.White;
            joinSession.lightColor = Color.Black;

            refreshSession.LoadContent(game.Content, "Fonts/MessageBox");
            refreshSession.FontColor = Color.Black;
            refreshSession.ButtonFontColor = Color.White;
            refreshSession.lightColor = Color.Black;

            // Handlers attach only here, and calling LoadContent twice would subscribe each
            // handler again.
            createSession.ClickEnd += new LGSE.MessageBoxes.Button.FiredEvent(createSession_ClickEnd);
            joinSession.ClickEnd += new LGSE.MessageBoxes.Button.FiredEvent(joinSession_ClickEnd);
            refreshSession.ClickEnd += new LGSE.MessageBoxes.Button.FiredEvent(refreshSession_ClickEnd);
        }

        private void refreshSession_ClickEnd(object sender, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Refresh only hides the menu here; the search itself starts from the X handling in
            // Update.
            isEnabled = false;
        }

        private void joinSession_ClickEnd(object sender, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            isEnabled = false;
            // A joins the first session the last search found; with none, the lobby stays open.
            if (Main.Live.AvailableSessions != null && Main.Live.AvailableSessions.Count > 0)
                Main.Live.JoinSession(Main.Live.AvailableSessions[0]);
            else
                isEnabled = true;
        }

        private void createSession_ClickEnd(object sender, Microsoft.Xna.Framework.PlayerIndex playerIndex)
        {
            // Create only hides the menu here.
            isEnabled = false;
        }

        public void Update(GameTime gameTime)
        {
            if (isEnabled)
            {
                fadeIn = true;
            }
            else
            {
                fadeIn = false;
            }

            if (fadeIn)
            {
                elapsedAlphaTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            }
            else
            {
                elapsedAlphaTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
            }

            // The clamp lets the fade reverse at once: hiding after a long show starts from 1.2,
            // not from a larger count.
            if (elapsedAlphaTime > 1.2f)
            {
                elapsedAlphaTime = 1.2f;
            }
            if (elapsedAlphaTime < 0.0f)
            {
                elapsedAlphaTime = 0.0f;
            }

            // Buttons update every frame even while hidden or fading, so their own state keeps
            // advancing.
            createSession.Update(gameTime);
            joinSession.Update(gameTime);
            refreshSession.Update(gameTime);

            if (fadeIn)
            {
                // An open message box takes all input; the later checks of the same flag repeat
                // this guard.
                if (Main.MessageBoxManager.isMessageDisplayed) { return; }

                if (!Main.MessageBoxManager.isMessageDisplayed)
                {
                    if (LGSE.Globals.InputState.IsNewButtonPress(Buttons.A, LGSE.Helpers.GameHelper.ControllingPlayer))
                    {
                        joinSession.Activate(LGSE.Helpers.GameHelper.ControllingPlayer);
                    }
                }

                if (!Main.MessageBoxManager.isMessageDisplayed)
                {
                    if (LGSE.Globals.InputState.IsNewButtonPress(Buttons.Y, LGSE.Helpers.GameHelper.ControllingPlayer))
                    {
                        // In trial mode Y shows a notice instead of activating create.
                        if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                        {
                            createSession.Activate(LGSE.Helpers.GameHelper.ControllingPlayer);
                        }
                        else
                        {
                            Main.MessageBoxManager.AddMessageBox(
                                new LGSE.MessageBoxes.MessageBox("Trial Mode", "You can only create new sessions in the full version", LGSE.MessageBoxes.MessageBoxButtons.MainButton,
                                    new Color(78, 146, 224)));
                        }
                    }
                }

                // Refresh is read only in the full version, matching Draw, which hides the refresh
                // button in trial mode.
                if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                {
                    if (!Main.MessageBoxManager.isMessageDisplayed)
                    {
                        if (LGSE.Globals.InputState.IsNewButtonPress(Buttons.X, LGSE.Helpers.GameHelper.ControllingPlayer))
                        {
                            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
                            {
                                refreshSession.Activate(LGSE.Helpers.GameHelper.ControllingPlayer);
                                // Besides activating the button, X starts a new search; join later
                                // reads its results from AvailableSessions.
                                Main.Live.SearchForSession();
                                return;
                            }
                            else
                            {
                                Main.MessageBoxManager.AddMessageBox(
                                    new LGSE.MessageBoxes.MessageBox("Trial Mode", "You can only search for LIVE sessions in the full version", LGSE.MessageBoxes.MessageBoxButtons.MainButton,
                                        new Color(78, 146, 224)));
                            }
                        }
                    }
                }
            }
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The panel is 850 by 100 pixels at y 570, and its alpha is SmoothStep of the clock
            // divided by 1.2, so a clock of 0.6 gives t 0.5 and alpha 0.5.
            spriteBatch.Draw(white, new Rectangle(0, 570, 850, 100), Color.White * MathHelper.SmoothStep(0.0f, 1.0f, elapsedAlphaTime / 1.2f));

            // Text is placed around x 380 using half the length of the measured size vector and
            // drawn at up to 0.7 alpha, so a clock of 0.6 gives 0.35.
            spriteBatch.DrawString(font, Message,
                new Vector2(380 - (font.MeasureString(Message).Length() / 2), 580), Color.Black *
                    MathHelper.SmoothStep(0.0f, 0.7f, elapsedAlphaTime / 1.2f));

            // Scale and Position are set on every Draw, so values set elsewhere are overwritten
            // each frame.
            createSession.Scale = 0.5f;
            createSession.Position = new Vector2(400, 630);
            createSession.Draw(gameTime, spriteBatch, MathHelper.SmoothStep(0.0f, 0.7f, elapsedAlphaTime / 1.2f));

            joinSession.Scale = 0.5f;
            joinSession.Position = new Vector2(200, 630);
            joinSession.Draw(gameTime, spriteBatch, MathHelper.SmoothStep(0.0f, 0.7f, elapsedAlphaTime / 1.2f));

            if (!Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode)
            {
                refreshSession.Scale = 0.5f;
                refreshSession.Position = new Vector2(600, 630);
                refreshSession.Draw(gameTime, spriteBatch, MathHelper.SmoothStep(0.0f, 0.7f, elapsedAlphaTime / 1.2f));
            }
        }
    }
}
