/*
 * Draws a full-screen overlay whose opacity comes from a FadeTimer, and uses it to change the game
 * state behind a fade. FadeTo starts from a clear screen and runs the timer down to black. Once
 * the timer reaches 0, Update sets Main.gameState to the stored scene, raises HasFaded, and lets
 * the timer run back up so the new scene fades in. Draw tints the loaded texture black with alpha
 * Lerp(1, 0, position); for example, position 0.25 gives alpha 0.75.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using LGSE.Helpers;
using LGSE.Forms;
using LGSE.Globals;
using AO2.Components;
using AO2.Effects;
using AO2.Menu;

namespace AO2
{
    namespace Effects
    {
        public class Fade
        {
            //Variables
            Texture2D black;

            public FadeTimer fadeIn = new FadeTimer();
            public event FiredEvent HasFaded;
            public delegate void FiredEvent(Main.GameState gameState);
            /// <summary>
            /// Updated only while not fading to black; true once the timer stands at 1, a fully
            /// clear screen.
            /// </summary>
            public bool hasFadedIn = false;
            public float FadeTime = 2.5f;
            public bool FadeToBlack = false;

            public bool FadeToNewScene = false;
            public Main.GameState nextScene;

            #region Initialization
            public void LoadContent(Game game)
            {
                //Load the texture
                black = game.Content.Load<Texture2D>(@"Menu/White");
            }

            public void FadeTo(Main.GameState gameState, float fadeTime)
            {
                nextScene = gameState;
                FadeToNewScene = true;
                // Position 1 means a clear screen; the timer then counts down toward 0, which is
                // full black.
                fadeIn.TransitionPosition = 1.0f;
                FadeTime = fadeTime;
                FadeToBlack = true;
            }
            #endregion

            /// <summary>
            /// Updates the screen fade
            /// </summary>
            public void Update(GameTime gameTime)
            {
                // If we are fading to a new scene
                if (FadeToNewScene == true && fadeIn.TransitionPosition == 0)
                {
                    // This check runs before this frame's timer update, so the scene switches on
                    // the frame after the position reaches 0.
                    FadeToBlack = false;
                    Main.gameState = nextScene;
                    FadeToNewScene = false;
                    HasFaded(nextScene);
                }

                if (FadeToBlack == true)
                {
                    // Direction -1 moves the position toward 0 over FadeTime seconds; +1 moves it
                    // back toward 1.
                    fadeIn.UpdateTransition(gameTime, TimeSpan.FromSeconds(FadeTime), -1);
                }
                else
                {
                    fadeIn.UpdateTransition(gameTime, TimeSpan.FromSeconds(FadeTime), +1);
                }

                if (FadeToBlack == false)
                {
                    if (fadeIn.TransitionPosition == 1.0f)
                        hasFadedIn = true;
                    else
                        hasFadedIn = false;
                }
            }

            /// <summary>
            /// Draws the fade
            /// </summary>
            public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
            {
                //Draw the overlay
                spriteBatch.Draw(black,
                    new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height),
                    Color.Black * MathHelper.Lerp(1, 0, fadeIn.TransitionPosition));
            }
        }

    }
}
