/*
 * Renders the animated menu backdrop: a background with a horizontally scrolling cloud strip, two
 * avatars and three 3D model layers, then an additive smudge overlay and a dark-edge texture
 * stretched over the screen. LoadContent loads every texture and model and places both avatars, so
 * it must run before Draw. The remote avatar starts disabled. Update advances the cloud scroll and
 * spins the blade model. Draw composes the layers in a fixed order, switching between SpriteBatch
 * passes and 3D drawing.
 */
namespace AO2.Menu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Content;
    using Avatars;
    using Avatar;
    using Items;
    using LGSE.Forms;
    using LGSE.Helpers;

    class Size
    {
        public int Width;
        public int Height;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
    class MenuScene
    {
        public BasicAvatar myAvatar = new BasicAvatar();
        public BasicAvatar remoteAvatar = new BasicAvatar();
        Texture2D overlay = null;
        Texture2D background = null;
        Texture2D darkEdges = null;
        Texture2D clouds = null;
        float scroll = 0;
        ModelEntity menu = new ModelEntity("Scene/MenuScene/LayerFront");
        ModelEntity menuBack = new ModelEntity("Scene/MenuScene/LayerBack");
        ModelEntity blades = new ModelEntity("Scene/MenuScene/BladePlane");

        public void LoadContent(Game game)
        {
            myAvatar.LoadContent(game);
            remoteAvatar.LoadContent(game);
            remoteAvatar.isEnabled = false;
            menu.LoadContent(game.Content);
            menuBack.LoadContent(game.Content);
            blades.LoadContent(game.Content);
            background = game.Content.Load<Texture2D>("Scene/MenuScene/1");
            overlay = game.Content.Load<Texture2D>("Scene/MenuScene/Smudgy");
            darkEdges = game.Content.Load<Texture2D>("Scene/MenuScene/DarkEdges");
            clouds=game.Content.Load<Texture2D>("Scene/MenuScene/Cloud");
            // The two avatars get fixed scene positions and the same scale, and are turned in
            // opposite directions about Y.
            myAvatar.Position = new Vector3(-0.6211007f,-3.405667f, 1.354107f);
            myAvatar.Rotation.Y = -0.6376441f;
            myAvatar.Scale = 2.2599988f;

            remoteAvatar.Position = new Vector3(2.374271f,-3.353819f, 1.888667f);
            remoteAvatar.Rotation.Y = 0.524665f;
            remoteAvatar.Scale = 2.2599988f;
        }

        public void Update(GameTime gameTime)
        {
            // The scroll moves 15 pixels left per second of elapsed time. It keeps decreasing
            // without a bound, and DrawBackground wraps it to the texture width.
            scroll -= 15f * (float)gameTime.ElapsedGameTime.TotalSeconds;
            // The blade spin is 0.1 per Update call rather than scaled by elapsed time, so its
            // speed follows the update rate.
            blades.Rotation.Y += 0.1f;
            myAvatar.Update(gameTime);
            blades.Update(gameTime);
            menu.Update(gameTime);
            menuBack.Update(gameTime);
            remoteAvatar.Update(gameTime);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            Draw(gameTime, spriteBatch, true);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, bool showAvatar)
        {
            spriteBatch.Begin();
            spriteBatch.Draw(background, new Vector2(0, 0), Color.White);
            DrawBackground(new Vector2(scroll, -50), spriteBatch, clouds);
            spriteBatch.End();

            // The 3D models are drawn only after the first SpriteBatch pass has ended.
            GameHelper.Enable3DDrawing(Main.Graphics.GraphicsDevice);

            // showAvatar hides only the local avatar; the remote avatar's Draw is called either
            // way.
            if (showAvatar)
            {
                myAvatar.Draw(gameTime, spriteBatch);
            }
            remoteAvatar.Draw(gameTime, spriteBatch);
            // Draw order sets the layering: the back layer, then the blades, then the front layer.
            menuBack.Draw(gameTime, spriteBatch);
            blades.Draw(gameTime, spriteBatch);
            menu.Draw(gameTime, spriteBatch);

            // Additive blending means the overlay can only brighten the scene beneath it.
            spriteBatch.Begin(Microsoft.Xna.Framework.Graphics.SpriteSortMode.Deferred, BlendState.Additive);
            spriteBatch.Draw(overlay, new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height), Color.White);
            spriteBatch.End();

            spriteBatch.Begin();
            spriteBatch.Draw(darkEdges, new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height), Color.White);
            spriteBatch.End();


        }

        /// <summary>
        /// Draw the background clouds
        /// </summary>
        private void DrawBackground(Vector2 scrollOffset, SpriteBatch spriteBatch, Texture2D texture)
        {
            spriteBatch.Draw(background, new Vector2(0, 0), Color.White);

            // C# remainder keeps the sign of the dividend, so a negative scroll gives an x between
            // minus the width and 0. For a scroll of -1300 and a 512-wide texture, x is -276, and
            // tiles land at -276, 236, 748 and so on, up to the screen width.
            float x = (int)scrollOffset.X % texture.Width;

            // Only a positive scroll gives x > 0. Shifting back by one width keeps the first tile
            // covering the left edge.
            if (x > 0)
                x -= texture.Width;

            // Tiles are drawn with alpha 220, so the sky shows faintly through the clouds.
            for (int i = (int)x; i < ScreenSize.Width; i += texture.Width)
                spriteBatch.Draw(texture, new Vector2(i, scrollOffset.Y), new Color(255, 255, 255, 220));
        }

    }
}
