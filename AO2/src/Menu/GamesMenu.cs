/*
 * Shows one of eight game images with its matching QR code and lets the controlling player step
 * through them, drawing everything under a caller-supplied fade factor. The games and qrCodes
 * arrays are parallel: one selectedIndex picks from both, so their orders must match. LoadContent
 * has to run before Update or Draw, since both use the loaded textures and the two arrow Pulse
 * objects.
 */
#region Using Statements
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LGSE.Helpers;
using LGSE.Globals;
#endregion

namespace AO2.Menu
{
    /// <summary>
    /// Contains all methods for executing the game menu
    /// </summary>
    internal class GamesMenu
    {
        #region Declarations
        /// <summary>
        /// Eight slots, filled in LoadContent; games.Length drives the wrap-around in Update.
        /// </summary>
        private Texture2D[] games = new Texture2D[8];
        private Texture2D[] qrCodes = new Texture2D[8];
        private Texture2D white;
        /// <summary>
        /// Starts at 0, the first entry, and stays within 0 to 7.
        /// </summary>
        private int selectedIndex;

        private Pulse next, previous;

        private SoundEffect sfxSwoosh;
        #endregion

        #region Methods
        /// <summary>
        /// Loads in the contents of the games
        /// </summary>
        /// <param name="game">Game Reference</param>
        public void LoadContent(Game game)
        {
            white = game.Content.Load<Texture2D>("Menu/White");

            next = new Pulse(game, "Menu/Games/Next", TimeSpan.FromSeconds(2.0f), 0.95f, 1.0f);
            previous = new Pulse(game, "Menu/Games/Previous", TimeSpan.FromSeconds(2.0f), 0.95f, 1.0f);

            sfxSwoosh = game.Content.Load<SoundEffect>("SFX/swoosh");

            games[0] = game.Content.Load<Texture2D>("Menu/Games/myFishtank");
            games[1] = game.Content.Load<Texture2D>("Menu/Games/Avatar Cannon");
            games[2] = game.Content.Load<Texture2D>("Menu/Games/Monster Talk");
            games[3] = game.Content.Load<Texture2D>("Menu/Games/Avatar Rockets");
            games[4] = game.Content.Load<Texture2D>("Menu/Games/TriggerFinger");
            games[5] = game.Content.Load<Texture2D>("Menu/Games/myChristmas");
            games[6] = game.Content.Load<Texture2D>("Menu/Games/Fireplace");
            games[7] = game.Content.Load<Texture2D>("Menu/Games/LighthouseGames");

            // Same order as games above, entry for entry.
            qrCodes[0] = game.Content.Load<Texture2D>("QRCodes/myFishtank");
            qrCodes[1] = game.Content.Load<Texture2D>("QRCodes/AvatarCannon");
            qrCodes[2] = game.Content.Load<Texture2D>("QRCodes/MonsterTalk");
            qrCodes[3] = game.Content.Load<Texture2D>("QRCodes/AvatarRockets");
            qrCodes[4] = game.Content.Load<Texture2D>("QRCodes/TriggerFinger");
            qrCodes[5] = game.Content.Load<Texture2D>("QRCodes/myChristmas");
            qrCodes[6] = game.Content.Load<Texture2D>("QRCodes/Fireplace");
            qrCodes[7] = game.Content.Load<Texture2D>("QRCodes/LighthouseGamesStudio");
        }

        /// <summary>
        /// Update the menu
        /// </summary>
        /// <param name="gameTime">Time Reference</param>
        public void Update(GameTime gameTime)
        {
            // No controlling player means the signed-in profile left.
            if (GameHelper.ControllingPlayer == null)
            {
                Main.HasSignedOut = true;
                return;
            }

            // B only plays the swoosh; it does not change the selection.
            if (InputState.IsNewButtonPress(Buttons.B, GameHelper.ControllingPlayer.Value))
            {
                sfxSwoosh.Play();
            }

            if (InputState.IsNewButtonPress(Buttons.A, GameHelper.ControllingPlayer.Value))
            {
                // A moves forward and wraps: from 7 it goes to 8, which exceeds 7, so it resets to
                // 0.
                selectedIndex += 1;
                if (selectedIndex > games.Length - 1) { selectedIndex = 0; }

                sfxSwoosh.Play();
            }
            if (InputState.IsNewButtonPress(Buttons.X, GameHelper.ControllingPlayer.Value))
            {
                // X moves back and wraps: from 0 it goes to -1 and is set to 7.
                selectedIndex -= 1;
                if (selectedIndex < 0) { selectedIndex = games.Length - 1; }

                // Same sound at pitch 0.2, so stepping back sounds different from stepping
                // forward.
                sfxSwoosh.Play(1.0f, 0.2f, 0.0f);
            }

            // Both arrows update every frame, whether or not anything was pressed.
            next.Update(gameTime);
            previous.Update(gameTime);
        }

        /// <summary>
        /// Draws the Games Menu
        /// </summary>
        /// <param name="gameTime">Time Reference</param>
        /// <param name="spriteBatch">Used for drawing a 2D sprite</param>
        /// <param name="alpha">Opacity of draw call</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, float alpha)
        {
            // The backing panel and the image share a top-left that centres the image on (700,
            // 360); the panel, tinted blue at 80 percent of alpha, is 30 pixels taller, so a strip
            // shows below the image; multiplying every colour by alpha lets the caller fade the
            // whole menu.
            spriteBatch.Draw(white, new Rectangle(700 - games[selectedIndex].Width / 2, 360 - games[selectedIndex].Height / 2, games[selectedIndex].Width, games[selectedIndex].Height + 30), new Color(81, 150, 255) * 0.8f * alpha); spriteBatch.Draw(games[selectedIndex], new Vector2(700 - games[selectedIndex].Width / 2, 360 - games[selectedIndex].Height / 2), Color.White * alpha);
            // QR code drawn at (100, 123) from its full source rectangle at 0.8 scale.
            spriteBatch.Draw(qrCodes[selectedIndex], new Vector2(100, 123), new Rectangle(0, 0, qrCodes[selectedIndex].Width, qrCodes[selectedIndex].Height), Color.White * alpha, 0.0f, new Vector2(), 0.8f, SpriteEffects.None, 0.0f);

            // The next arrow sits to the right at (980, 600) and the previous arrow to the left at
            // (430, 600), on either side of the image centre.
            next.Draw(gameTime, spriteBatch, new Vector2(980, 600), Color.White * alpha);
            previous.Draw(gameTime, spriteBatch, new Vector2(430, 600), Color.White * alpha);
        }
        #endregion
    }
}
