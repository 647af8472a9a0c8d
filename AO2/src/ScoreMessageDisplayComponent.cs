/*
 * Shows short text notifications in a stacked list near the top-left of the screen. Each one fades
 * in, stays, fades out and is removed. ShowMessage formats a message and appends it at the bottom
 * slot; Update eases each message toward its slot and ages it; CustomDraw renders the list. Draw
 * is empty, so messages appear only when CustomDraw is called. A lock guards the message list,
 * which ShowMessage, Update and CustomDraw all touch.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Content;
using LeaderboardLive;

namespace AO2
{
    namespace Components
    {
        public class ScoreMessageDisplayComponent : DrawableGameComponent, ILiveMessageDisplay
        {
            #region Message class

            class NotificationMessage
            {
                public string Text;
                /// <summary>
                /// Vertical slot in line units, fractional while sliding; CustomDraw multiplies it
                /// by the font's line spacing.
                /// </summary>
                public float Position;
                public TimeSpan Age;
                public Color Color;

                public NotificationMessage(string text, float position, Color color)
                {
                    Text = text;
                    Position = position;
                    Age = TimeSpan.Zero;
                    Color = color;
                }
            }

            #endregion

            #region Variables
            static readonly TimeSpan fadeInTime = TimeSpan.FromSeconds(0.25);
            static readonly TimeSpan showTime = TimeSpan.FromSeconds(3);
            /// <summary>
            /// A message lives showTime plus fadeOutTime, 3.5 seconds, before Update removes it.
            /// </summary>
            static readonly TimeSpan fadeOutTime = TimeSpan.FromSeconds(0.5);

            SpriteBatch spriteBatch;
            SpriteFont font;

            List<NotificationMessage> messages = new List<NotificationMessage>();

            object syncObject = new object();

            #endregion
            #region Initialization


            public ScoreMessageDisplayComponent(Game game)
                : base(game)
            {
                // Registering under ILiveMessageDisplay lets other code find this component
                // through Game.Services.
                game.Services.AddService(typeof(ILiveMessageDisplay), this);
            }


            protected override void LoadContent()
            {
                spriteBatch = new SpriteBatch(GraphicsDevice);

                font = Game.Content.Load<SpriteFont>(@"Fonts\ArialBlackMedium");
            }

            #endregion
            #region Update and Draw

            public override void Update(GameTime gameTime)
            {
                lock (syncObject)
                {
                    int i = 0;
                    // Counts the messages still within showTime, and so gives the slot the current
                    // message should move toward.
                    float position = 0;

                    // Update the position of each message for bounce animation.
                    while (i < messages.Count)
                    {
                        NotificationMessage message = messages[i];

                        // Calculate a position delta.
                        float delta = position - message.Position;
                        // Each frame a message closes a fraction of its gap equal to twice the
                        // frame's seconds, capped at 1 so a long frame cannot overshoot. Example:
                        // at 1/60 second the fraction is about 0.033, so a 1-line gap shrinks by
                        // about 0.033 line.
                        float k = (float)gameTime.ElapsedGameTime.TotalSeconds * 2;

                        message.Position += delta * Math.Min(k, 1);

                        // Update lifetime of message
                        message.Age += gameTime.ElapsedGameTime;

                        // Fading-out messages advance i but not position, so the next message
                        // slides up over them. On removal, i stays put because the list shifts
                        // down.
                        if (message.Age < showTime + fadeOutTime)
                        {
                            i++;
                            if (message.Age < showTime)
                                position += 1;
                        }
                        else
                            messages.RemoveAt(i);
                    }
                }
            }

            public void CustomDraw(GameTime gameTime)
            {
                Vector2 position;

                lock (syncObject)
                {
                    if (messages.Count == 0)
                        return;

                    position = new Vector2(67, 125);

                    spriteBatch.Begin();

                    foreach (NotificationMessage message in messages)
                    {
                        // Alpha rises linearly over the first 0.25 seconds (age 0.125 gives 0.5)
                        // and falls over the last 0.5 seconds (age 3.25 gives 0.5).
                        float alpha = 1.0f;
                        if (message.Age < fadeInTime)
                            alpha = (float)message.Age.TotalSeconds / (float)fadeInTime.TotalSeconds;
                        else if (message.Age > showTime)
                        {
                            TimeSpan fadeOutAge = showTime + fadeOutTime - message.Age;
                            alpha = (float)fadeOutAge.TotalSeconds / (float)fadeOutTime.TotalSeconds;
                        }

                        position.X = 67;
                        position.Y = 125 + message.Position * font.LineSpacing;


                        spriteBatch.DrawString(font, message.Text, position,
                            new Color(0, 0, 0) * alpha, 0f, new Vector2(0f, 0f), 1f,
                            SpriteEffects.None, 0f);

                        // The coloured copy is drawn 1 pixel right and down over the black one. It
                        // is rebuilt from the message colour's RGB only, so it starts opaque
                        // before being scaled by alpha.
                        spriteBatch.DrawString(font, message.Text, position + new Vector2(1, 1),
                            new Color(message.Color.R, message.Color.G, message.Color.B) * alpha, 0f, new Vector2(0f, 0f), 1f,
                            SpriteEffects.None, 0f);

                    }

                    spriteBatch.End();
                }
            }

            public override void Draw(GameTime gameTime)
            {

            }


            #endregion

            #region ILiveMessageDisplay Members

            public void ShowMessage(string message, params object[] parameters)
            {
                lock (syncObject)
                {
                    // A new message starts at the slot equal to the current count, below every
                    // existing message; Update then moves it up as older ones fade.
                    float position = messages.Count;
                    messages.Add(new NotificationMessage(string.Format(message, parameters), position, Color.White));
                }
            }

            public void ShowMessage(string message, Color color, params object[] parameters)
            {
                lock (syncObject)
                {
                    float position = messages.Count;
                    messages.Add(new NotificationMessage(string.Format(message, parameters), position, color));
                }
            }

            #endregion
        }
    }
}
