/*
 * Animates and draws one start-menu entry as a line of text that slides in from the left and fades
 * as a timer runs up or down. Update moves elapsedTime by the frame time in the direction FadeIn
 * sets, clamps it to 0..maxTime, and marks the entry selected when its Index matches the given
 * index. Draw turns that timer into a horizontal offset and an opacity, and stacks entries
 * vertically by Index. LoadContent must run before the three-argument Draw, because that overload
 * reads the MenuManager LoadContent stores.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace AO2
{
    namespace Menu
    {
        /// <summary>
        /// The button class used for the start menu.
        /// </summary>
        class Button
        {
            // Variables
            public string Name;
            /// <summary>
            /// Row of this entry; Draw multiplies it by the font's line spacing to place the text
            /// below PosY.
            /// </summary>
            public int Index;
            public bool isSelected;
            /// <summary>
            /// When true, Update counts elapsedTime up so the entry slides in; when false it counts
            /// down so the entry slides out.
            /// </summary>
            public bool FadeIn = true;
            private MenuManager menuManager;
            private float posX = 0;
            private float elapsedTime = 0;
            /// <summary>
            /// Seconds a full slide takes in either direction.
            /// </summary>
            public const float maxTime = 0.6f;
            private float transitionOffset;

            #region Initialization
            /// <summary>
            /// Constructor for the start menu button.
            /// </summary>
            public Button(string name, int index)
            {
                Name = name;
                Index = index;
            }

            /// <summary>
            /// To load the content of the start menu button.
            /// </summary>
            public void LoadContent(Game game, MenuManager menuManager)
            {
                this.menuManager = menuManager;
            }
            #endregion

            #region Update and Draw
            /// <summary>
            /// Updates the start menu button
            /// </summary>
            public void Update(GameTime gameTime, int selectedIndex)
            {
                // The clamps below hold elapsedTime within 0..maxTime, so flipping FadeIn midway
                // reverses from the current point rather than jumping to an end.
                if (FadeIn == true)
                {
                    elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                }
                else
                    elapsedTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

                if (elapsedTime > maxTime)
                    elapsedTime = maxTime;

                if (elapsedTime < 0)
                    elapsedTime = 0;

                if (selectedIndex == Index)
                    isSelected = true;
                else
                    isSelected = false;
            }

            /// <summary>
            /// Draws the start menu button
            /// </summary>
            public void Draw(GameTime gameTime, SpriteBatch spriteBatch, int posY)
            {
                // Uses the MenuManager stored by LoadContent.
                Draw(gameTime, spriteBatch, menuManager, posY);
            }
            /// <summary>
            /// Draws the start menu button
            /// </summary>
            public void Draw(GameTime gameTime, SpriteBatch spriteBatch, MenuManager menuManager, int PosY)
            {
                // Raising the ratio to the power 1 leaves it unchanged, so transitionOffset is
                // simply elapsedTime / maxTime, in 0..1.
                transitionOffset = (float)System.Math.Pow(
                    (elapsedTime / maxTime),
                    1);

                // Example: elapsedTime 0.3 gives transitionOffset 0.5 and posX 75 pixels.
                posX = MathHelper.Lerp(0, 150, transitionOffset);

                // The selected entry draws a black copy and then a white copy shifted 2 pixels
                // right and up, which gives a shadow. Its opacity follows a SmoothStep curve,
                // while other entries fade by the linear ratio.
                if (isSelected == true)
                {
                    spriteBatch.DrawString(menuManager.MenuFont, Name,
                        new Vector2(posX, (PosY) + menuManager.MenuFont.LineSpacing * Index),
                         Color.Black * MathHelper.SmoothStep(0, 1, elapsedTime / maxTime));
                    spriteBatch.DrawString(menuManager.MenuFont, Name,
                        new Vector2(posX + 2, (PosY - 2) + menuManager.MenuFont.LineSpacing * Index),
                         Color.White * MathHelper.SmoothStep(0, 1, elapsedTime / maxTime));
                }
                else
                {
                    spriteBatch.DrawString(menuManager.MenuFont, Name,
                        new Vector2(posX, (PosY) + menuManager.MenuFont.LineSpacing * Index),
                         (Color.Black * transitionOffset));
                }
            }
            #endregion
        }
    }
}
