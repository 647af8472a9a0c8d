using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AO2.Menu
{
    /// <summary>
    /// A texture drawn centred on a point, its scale swinging between two values over a period.
    /// </summary>
    class Pulse
    {
        Texture2D texture;
        TimeSpan period;
        float minScale, maxScale;
        float elapsedTime = 0;

        public Pulse(Game game, string textureName, TimeSpan period, float minScale, float maxScale)
        {
            texture = game.Content.Load<Texture2D>(textureName);
            this.period = period;
            this.minScale = minScale;
            this.maxScale = maxScale;
        }

        public void Update(GameTime gameTime)
        {
            elapsedTime = (elapsedTime + (float)gameTime.ElapsedGameTime.TotalSeconds) % (float)period.TotalSeconds;
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Vector2 position, Color color)
        {
            // A cosine wave: minScale at the start of each period, maxScale half way.
            float wave = (1 - (float)Math.Cos(elapsedTime / period.TotalSeconds * MathHelper.TwoPi)) / 2;
            float scale = MathHelper.Lerp(minScale, maxScale, wave);
            spriteBatch.Draw(texture, position, null, color, 0f, new Vector2(texture.Width, texture.Height) / 2, scale, SpriteEffects.None, 0f);
        }
    }
}
