/*
 * Draws a reloading window at a fixed screen position while the player reloads. It holds a green
 * bar that fills from the player's reload timer and a shadowed label.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using AO2.Avatar;

namespace AO2
{
    namespace Menu
    {
        class HUDReloading : Window
        {
            SpriteFont font;

            public HUDReloading()
                : base(Window.backgroundColor.black)
            {
                // The bar inside this 250 by 20 window is inset 5 pixels and grows to at most 240
                // pixels wide.
                size = new Size(250, 20);
            }

            public override void LoadContent(ContentManager content)
            {
                //Load the font
                font = content.Load<SpriteFont>("Fonts/ArialSmall");

                base.LoadContent(content);
            }

            /// <summary>
            /// Draws the reloading bar.
            /// </summary>
            public override void Draw(GameTime gameTime, SpriteBatch spriteBatch, Player player)
            {
                // Nothing is drawn unless the player is reloading.
                if (player.isReloading == false)
                    return;

                pos = new Vector2(950, 620);

                // The window background is drawn first and the bar over it. The bar's width
                // follows reloadTimer: position 0.5 gives 120 of 240 pixels.
                base.Draw(gameTime, spriteBatch, player);

                //Draw the reloading bar
                spriteBatch.Draw(white, pos + new Vector2(5, 5), new Rectangle(0, 0, (int)MathHelper.Lerp(0, 240, player.reloadTimer.TransitionPosition), 20), new Color(0, 255, 0, 255));
                // The label sits 30 pixels above the window. This black copy, 1 pixel down and
                // right, is drawn first as a shadow.
                spriteBatch.DrawString(font, "RELOADING", pos + new Vector2(57, 30 - 60) + new Vector2(1, 1), Color.Black);
                spriteBatch.DrawString(font, "RELOADING", pos + new Vector2(57, 30 - 60), Color.White);
            }
        }
    }
}
