/*
 * Draws a see-through panel by stretching a plain white texture over the rectangle given by pos
 * and size; LoadContent must run before Draw, and subclasses supply pos and size.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using AO2.Avatar;

namespace AO2.Menu
{
    /// <summary>
    /// A see-through panel of the given size at pos, the base of the game's HUD boxes.
    /// </summary>
    class Window
    {
        public enum backgroundColor
        {
            black,
            white,
        }

        protected backgroundColor color;
        /// <summary>
        /// Starts at zero, so a Window whose size is never set draws an empty rectangle.
        /// </summary>
        protected Size size = new Size(0, 0);
        protected Vector2 pos;
        protected Texture2D white;

        public Window(backgroundColor color)
        {
            this.color = color;
        }

        public virtual void LoadContent(ContentManager content)
        {
            white = content.Load<Texture2D>("Menu/White");
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch, Player player)
        {
            Color background = color == backgroundColor.black ? Color.Black : Color.White;
            // Multiplying the Color by 0.6 scales every channel, alpha included, so the panel is
            // drawn at 60 percent opacity.
            spriteBatch.Draw(white, new Rectangle((int)pos.X, (int)pos.Y, size.Width, size.Height), background * 0.6f);
        }
    }
}
