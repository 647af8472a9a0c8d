/*
 * Draws a three-item pause box (Continue, Restart, Exit) centred on a 1280 by 720 screen and moves
 * the highlight with either thumbstick or the d-pad of the controlling player. Update and Draw do
 * nothing unless isPaused is true; the field is public, and only Reset changes it here. Pressing A
 * raises Clicked with the highlighted index, 0 to 2 in the drawn order, and the handler decides
 * what that means. Reset returns the highlight to Continue and unpauses.
 */
#region Using Statements

using LGSE.Globals;
using LGSE.Helpers;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
#endregion

namespace AO2.Menu
{
    /// <summary>
    /// Contains all the required methods for the pause screen: Continue, Restart and Exit
    /// </summary>
    internal class PauseScreen
    {
        #region Delegates
        /// <summary>
        /// The index passed is 0 for Continue, 1 for Restart and 2 for Exit.
        /// </summary>
        public delegate void FiredEvent(object sender, int index);
        #endregion

        #region Events
        public event FiredEvent Clicked;
        #endregion

        #region Declarations
        /// <summary>
        /// Panel size; LoadContent centres it at (640, 360), giving a top-left of (490, 240).
        /// </summary>
        private Vector2 size = new Vector2(300, 240);

        private Vector2 Position;

        private SpriteFont fontHeader;
        private SpriteFont font;

        private Texture2D texture;
        private Texture2D line;

        private SoundEffect sfxWoosh;
        private SoundEffect sfxSelect;

        /// <summary>
        /// Highlighted row, kept in 0 to 2 by the wrap in Update.
        /// </summary>
        private int selectedIndex = 0;

        public bool isPaused = false;
        #endregion

        #region Methods
        public void Reset()
        {
            selectedIndex = 0;
            isPaused = false;
        }
        /// <summary>
        /// Load in the required content, e.g. textures, sound effects etc.
        /// </summary>
        /// <param name="content"></param>
        public void LoadContent(ContentManager content)
        {
            // Position is computed here, so Draw needs LoadContent to have run first.
            Position = new Vector2(640 - size.X / 2, 360 - size.Y / 2);

            texture = content.Load<Texture2D>("Menu/White");
            font = content.Load<SpriteFont>("Fonts/WaveMenu");
            fontHeader = content.Load<SpriteFont>("Fonts/GameFontLarge");
            line = content.Load<Texture2D>("Line");
            sfxWoosh = content.Load<SoundEffect>("SFX/swoosh");
            sfxSelect = content.Load<SoundEffect>("SFX/Back");
        }

        /// <summary>
        /// Updates the pause menu
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update(GameTime gameTime)
        {
            if (!isPaused) { return; }

            // The cast needs a controlling player to be set while paused; a null value throws
            // here.
            PlayerIndex controllingPlayer = (PlayerIndex)GameHelper.ControllingPlayer;

            // Counts only the frame in which a stick rises past 0.35 while both sticks were below
            // it the frame before, so holding a stick moves the highlight once; up moves to the
            // previous row with a higher-pitched swoosh.
            if (InputState.CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Right.Y > 0.35f || InputState.CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y > 0.35f)
            {
                if (InputState.LastGamePadStates[(int)controllingPlayer].ThumbSticks.Right.Y < 0.35f && InputState.LastGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y < 0.35f)
                {
                    selectedIndex -= 1;

                    sfxWoosh.Play(1.0f, 0.5f, 0.0f);
                }
            }
            // Mirror of the check above for pushing down past -0.35, which moves to the next row.
            if (InputState.CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Right.Y < -0.35f || InputState.CurrentGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y < -0.35f)
            {
                if (InputState.LastGamePadStates[(int)controllingPlayer].ThumbSticks.Right.Y > -0.35f && InputState.LastGamePadStates[(int)controllingPlayer].ThumbSticks.Left.Y > -0.35f)
                {
                    selectedIndex += 1;
                    sfxWoosh.Play();
                }
            }

            // Sticks and d-pad are checked separately, so both in the same frame can move two rows
            // before the wrap below.
            if (InputState.IsNewButtonPress(Buttons.DPadDown, controllingPlayer))
            {
                selectedIndex += 1;
                sfxWoosh.Play();
            }
            if (InputState.IsNewButtonPress(Buttons.DPadUp, controllingPlayer))
            {
                selectedIndex -= 1;
                sfxWoosh.Play(1.0f, 0.5f, 0.0f);
            }

            // The wrap runs after every input is applied: -1 becomes 2 (Exit) and 3 becomes 0
            // (Continue).
            if (selectedIndex < 0) { selectedIndex = 2; }
            if (selectedIndex > 2) { selectedIndex = 0; }

            if (InputState.IsNewButtonPress(Buttons.A, controllingPlayer))
            {
                // The event is raised directly, so a handler must be attached before A can be
                // pressed while paused.
                Clicked(this, selectedIndex);
            }
        }
        /// <summary>
        /// Draws the pause menu
        /// </summary>
        /// <param name="gameTime">Time Reference</param>
        /// <param name="spriteBatch">Used for drawing a 2D sprite</param>
        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isPaused) { return; }

            // Black panel at 80 percent opacity behind the text.
            spriteBatch.Draw(texture, new Rectangle((int)Position.X, (int)Position.Y, (int)size.X, (int)size.Y), Color.Black * 0.8f);

            // The header is centred horizontally using the measured width of its text.
            spriteBatch.DrawString(fontHeader, "Paused", Position + new Vector2((size.X / 2) - (fontHeader.MeasureString("Paused").X / 2), 20), Color.White);
            // The highlight is drawn twice: first a dark rectangle 2 pixels larger on each side as
            // a border, then the blue bar; rows are 40 pixels apart, starting 105 below the panel
            // top, 5 pixels below each label, so index 1 puts the bar at 145 for the label at 140.
            spriteBatch.Draw(texture, new Rectangle((int)Position.X + 10 - 2, (int)Position.Y + 105 - 2 + (selectedIndex * 40), (int)size.X - 16, 41), Color.Black * 0.6f);
            spriteBatch.Draw(texture, new Rectangle((int)Position.X + 10, (int)Position.Y + 105 + (selectedIndex * 40), (int)size.X - 20, 37), new Color(0, 148, 255) * 0.7f);

            spriteBatch.DrawString(font, "Continue", Position + new Vector2(25, 100), Color.White);
            spriteBatch.DrawString(font, "Restart", Position + new Vector2(25, 140), Color.White);
            spriteBatch.DrawString(font, "Exit", Position + new Vector2(25, 180), Color.White);
        }
        #endregion
    }
}
