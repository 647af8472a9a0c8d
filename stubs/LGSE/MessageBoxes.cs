// Stand-in for the studio engine's on-screen message boxes (LGSE.MessageBoxes): pad-button prompts and
// a queue of boxes closed with A.
using System.Collections.Generic;
using LGSE.Forms;
using LGSE.Globals;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LGSE.MessageBoxes
{
    /// <summary>A pad-button prompt: a coloured badge with the button's letter, and its text.</summary>
    public class Button
    {
        public enum ButtonType { MainButton, CancelButton, SecondButton }

        public delegate void FiredEvent(object sender, PlayerIndex playerIndex);
        public event FiredEvent ClickEnd;

        // MainButton is pressed with Y, CancelButton with A, SecondButton with X.
        static readonly string[] letters = { "Y", "A", "X" };
        static readonly Color[] badgeColors = { new Color(255, 200, 0), new Color(40, 170, 40), new Color(30, 90, 220) };

        public Color FontColor = Color.White;
        public Color ButtonFontColor = Color.White;
        public Color lightColor = Color.White;
        public float Scale = 1.0f;
        public Vector2 Position;

        readonly ButtonType type;
        readonly string text;
        SpriteFont font;
        Texture2D white;
        /// <summary>1 when pressed, running down to 0: the badge swells and its light brightens.</summary>
        float press;

        public Button(ButtonType type, string text)
        {
            this.type = type;
            this.text = text;
        }

        public void LoadContent(ContentManager content, string fontName)
        {
            font = content.Load<SpriteFont>(fontName);
            white = content.Load<Texture2D>("Menu/White");
        }

        public void Update(GameTime gameTime)
        {
            press = MathHelper.Max(0, press - (float)gameTime.ElapsedGameTime.TotalSeconds * 4);
        }

        public void Activate(PlayerIndex? player)
        {
            press = 1;
            ClickEnd?.Invoke(this, player ?? PlayerIndex.One);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch, float alpha)
        {
            float size = 48 * Scale * (1 + 0.2f * press);
            Vector2 centre = Position + new Vector2(24 * Scale);
            Rectangle badge = new Rectangle((int)(centre.X - size / 2), (int)(centre.Y - size / 2), (int)size, (int)size);
            Rectangle light = badge;
            light.Inflate((int)(3 * Scale) + 1, (int)(3 * Scale) + 1);

            spriteBatch.Draw(white, light, lightColor * alpha * (0.5f + 0.5f * press));
            spriteBatch.Draw(white, badge, badgeColors[(int)type] * alpha);
            string letter = letters[(int)type];
            spriteBatch.DrawString(font, letter, centre, ButtonFontColor * alpha, 0, font.MeasureString(letter) / 2, Scale, SpriteEffects.None, 0);
            spriteBatch.DrawString(font, text, Position + new Vector2(60 * Scale, 24 * Scale - font.LineSpacing * Scale / 2),
                FontColor * alpha, 0, Vector2.Zero, Scale, SpriteEffects.None, 0);
        }
    }

    public enum MessageBoxButtons { MainButton }

    public class MessageBox
    {
        public readonly string Title;
        public readonly string Text;
        public readonly Color Color;

        public MessageBox(string title, string text, MessageBoxButtons buttons, Color color)
        {
            Title = title;
            Text = text;
            Color = color;
        }
    }

    /// <summary>Shows queued message boxes one at a time over the game; A from any pad closes the shown one.</summary>
    public class MessageBoxManager
    {
        readonly Queue<MessageBox> boxes = new Queue<MessageBox>();
        readonly Button closeButton = new Button(Button.ButtonType.CancelButton, "OK");
        Texture2D white;
        SpriteFont font;

        public bool isMessageDisplayed => boxes.Count > 0;

        public MessageBoxManager()
        {
            closeButton.ClickEnd += (sender, playerIndex) => boxes.Dequeue();
        }

        public void LoadContent(ContentManager content)
        {
            white = content.Load<Texture2D>("Menu/White");
            font = content.Load<SpriteFont>("Fonts/MessageBox");
            closeButton.LoadContent(content, "Fonts/MessageBox");
        }

        public void AddMessageBox(MessageBox messageBox)
        {
            boxes.Enqueue(messageBox);
        }

        public void Update(GameTime gameTime)
        {
            closeButton.Update(gameTime);
            PlayerIndex playerIndex;
            if (isMessageDisplayed && InputState.IsNewButtonPress(Buttons.A, null, out playerIndex))
            {
                closeButton.Activate(playerIndex);
            }
        }

        /// <summary>Draws the shown box; called between the caller's SpriteBatch Begin and End.</summary>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isMessageDisplayed) { return; }
            MessageBox box = boxes.Peek();
            Vector2 textSize = font.MeasureString(box.Text);
            Vector2 size = new Vector2(MathHelper.Max(textSize.X, font.MeasureString(box.Title).X) + 80, textSize.Y + font.LineSpacing + 130);
            Vector2 position = new Vector2(ScreenSize.Width - size.X, ScreenSize.Height - size.Y) / 2;

            spriteBatch.Draw(white, new Rectangle(0, 0, ScreenSize.Width, ScreenSize.Height), Color.Black * 0.5f);
            spriteBatch.Draw(white, new Rectangle((int)position.X, (int)position.Y, (int)size.X, (int)size.Y), box.Color);
            spriteBatch.DrawString(font, box.Title, position + new Vector2(40, 20), Color.White);
            spriteBatch.DrawString(font, box.Text, position + new Vector2(40, 30 + font.LineSpacing), Color.White);
            closeButton.Position = position + new Vector2(40, size.Y - 70);
            closeButton.Draw(gameTime, spriteBatch, 1.0f);
        }
    }
}
