/*
 * Entity is the base for game objects: it holds position, rotation, visibility and scale, and has
 * virtual load, update and draw hooks. Update calls the UpdateInput hook.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;


namespace AO2.Items
{
    public class Entity
    {
        public Vector3 Position;
        public Vector3 Rotation;
        public bool isVisible;
        public float Scale = 1f;

        public virtual void LoadContent(Game game)
        {
        }

        public virtual void LoadContent(ContentManager content)
        {
        }

        protected virtual void UpdateInput(GameTime gameTime)
        {}

        public virtual void Update(GameTime gameTime)
        {
            UpdateInput(gameTime);
        }

        /// <summary>
        /// Forwards to the SpriteBatch overload with null, so subclasses that only override that
        /// overload still get drawn.
        /// </summary>
        public virtual void Draw(GameTime gameTime)
        {
            Draw(gameTime, null);
        }

        public virtual void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {

        }
    }
}
