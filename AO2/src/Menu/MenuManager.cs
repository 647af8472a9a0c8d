/*
 * MenuManager updates and draws each menu in its list and keeps a fade value that rises while any
 * menu is enabled and falls when none is.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AO2.Menu
{
    class MenuManager
    {
        public List<Menu> Menus = new List<Menu>();
        public SpriteFont MenuFont;

        /// <summary>
        /// The fade direction is chosen at the end of each Update, so a change in which menus are
        /// enabled takes effect on the next frame.
        /// </summary>
        bool fadeIn = true;
        float elapsedAlphaTime = 0;

        public void LoadContent(Game game)
        {
            MenuFont = game.Content.Load<SpriteFont>("Fonts/MenuFont");
        }

        public void Update(GameTime gameTime)
        {
            if (fadeIn)
                elapsedAlphaTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
            else
                elapsedAlphaTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;

            // The fade value is held between 0 and 1.2 seconds, so after a long time in one state
            // the opposite fade takes at most 1.2 s.
            if (elapsedAlphaTime > 1.2f)
                elapsedAlphaTime = 1.2f;

            if (elapsedAlphaTime < 0f)
                elapsedAlphaTime = 0f;

            int count = 0;
            foreach (Menu m in Menus)
            {
                m.Update(gameTime);
                if (m.isEnabled)
                    count++;
            }
                
            if (count > 0)
                fadeIn = true;
            else
                fadeIn = false;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Menu m in Menus)
                m.Draw(gameTime, spriteBatch);
        }

    }
}
