/*
 * Draws a two-row "Session Best" ranking for a Live session, comparing the local Player's score
 * with the score on the first remote gamer's LivePlayer. Draw fills two reused StringBuilder
 * fields with a rank, gamertag and score, then calls DrawName, which reads those fields. Each pair
 * must therefore be rebuilt before every DrawName call. All text is right-aligned to x = 1200 and
 * drawn twice: a black copy offset by 2 pixels, then the coloured one on top. Draw reads
 * RemoteGamers[0], so it expects an open NetworkSession with at least one remote gamer.
 */
namespace AO2.Menu
{
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.GamerServices;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Avatar;
    using LGSE;

    class HUDLiveScore
    {
        SpriteFont largeFont;
        SpriteFont smallFont;

        StringBuilder strScore = new StringBuilder();
        StringBuilder strGamertag = new StringBuilder();

        // Load the fonts
        public void LoadContent(ContentManager content)
        {
            largeFont = content.Load<SpriteFont>("Fonts/GameFontLarge");
            smallFont = content.Load<SpriteFont>("Fonts/ScoreboardSmall");
        }

        /// <summary>
        /// Draws the session scores of both players, best first
        /// </summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, Player localPlayer)
        {
            Header("Session Best", spriteBatch);

            // The local player ranks first only with a strictly higher score, so on a tie the else
            // branch puts the remote gamer first. The local row is always yellow and the remote
            // row white.
            if (localPlayer.Score > (Main.Live.NetworkSession.RemoteGamers[0].Tag as Live.LivePlayer).Score)
            {
                // Clearing with Remove reuses the same builder for every row and frame instead of
                // creating new strings.
                strGamertag.Remove(0, strGamertag.Length);
                strGamertag.AppendWithoutGarbage(1);
                strGamertag.Append(". ");
                strGamertag.Append(Main.Live.NetworkSession.LocalGamers[0].Gamertag);

                strScore.Remove(0, strScore.Length);
                strScore.AppendWithoutGarbage(localPlayer.Score);

                DrawName(spriteBatch, Color.Yellow, 90);

                strGamertag.Remove(0, strGamertag.Length);
                strGamertag.AppendWithoutGarbage(2);
                strGamertag.Append(". ");
                strGamertag.Append(Main.Live.NetworkSession.RemoteGamers[0].Gamertag);

                strScore.Remove(0, strScore.Length);
                strScore.AppendWithoutGarbage((Main.Live.NetworkSession.RemoteGamers[0].Tag as Live.LivePlayer).Score);

                DrawName(spriteBatch, Color.White, 130);
            }
            else
            {
                strGamertag.Remove(0, strGamertag.Length);
                strGamertag.AppendWithoutGarbage(1);
                strGamertag.Append(". ");
                strGamertag.Append(Main.Live.NetworkSession.RemoteGamers[0].Gamertag);

                strScore.Remove(0, strScore.Length);
                strScore.AppendWithoutGarbage((Main.Live.NetworkSession.RemoteGamers[0].Tag as Live.LivePlayer).Score);

                DrawName(spriteBatch, Color.White, 90);

                strGamertag.Remove(0, strGamertag.Length);
                strGamertag.AppendWithoutGarbage(2);
                strGamertag.Append(". ");
                strGamertag.Append(Main.Live.NetworkSession.LocalGamers[0].Gamertag);

                strScore.Remove(0, strScore.Length);
                strScore.AppendWithoutGarbage(localPlayer.Score);

                DrawName(spriteBatch, Color.Yellow, 130);
            }
        }

        /// <summary>
        /// Draws the current strGamertag at posY and strScore one line lower, both with their right
        /// edge at x = 1200. The score's y is posY + LineSpacing - 10, so with a LineSpacing of 30
        /// and a posY of 90 it lands at 110.
        /// </summary>
        private void DrawName(SpriteBatch spriteBatch, Color color, int posY)
        {
            spriteBatch.DrawString(smallFont, strGamertag, new Vector2(1200 - smallFont.MeasureString(strGamertag).X, posY)+new Vector2(2), Color.Black);
            spriteBatch.DrawString(smallFont, strGamertag, new Vector2(1200 - smallFont.MeasureString(strGamertag).X, posY), color);

            spriteBatch.DrawString(smallFont, strScore, new Vector2(1200 - smallFont.MeasureString(strScore).X, posY+smallFont.LineSpacing-10) + new Vector2(2), Color.Black);
            spriteBatch.DrawString(smallFont, strScore, new Vector2(1200 - smallFont.MeasureString(strScore).X, posY+smallFont.LineSpacing-10), color);
        }

        /// <summary>
        /// Draws the header
        /// </summary>
        private void Header(string name, SpriteBatch spriteBatch)
        {
            // The header sits at y = 40. Its black shadow is drawn first so the white text covers
            // it.
            spriteBatch.DrawString(largeFont, name, new Vector2(1200 - largeFont.MeasureString(name).X, 40) + new Vector2(2),
                          Color.Black);
            spriteBatch.DrawString(largeFont, name, new Vector2(1200 - largeFont.MeasureString(name).X, 40), Color.White);
        }
    }
}
