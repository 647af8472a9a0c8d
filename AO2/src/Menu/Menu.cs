/*
 * Update must run every frame, even while the menu is disabled, because it is what hands isEnabled
 * to each button so the buttons slide in and out; the pad and A act only while the menu is
 * enabled.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LGSE.Globals;
using LGSE.Helpers;

namespace AO2.Menu
{
    /// <summary>
    /// A column of buttons. Up and down move the selection with wrap, A raises Clicked with the
    /// selected index; the buttons slide in while isEnabled and out when it is cleared.
    /// </summary>
    class Menu
    {
        public delegate void FiredEvent(object sender, int index);
        public event FiredEvent Clicked;

        public List<Button> Buttons = new List<Button>();
        public int selectedIndex = 0;
        public bool isEnabled = false;
        /// <summary>
        /// Vertical position handed to every button's Draw.
        /// </summary>
        public int PosY = 330;

        /// <summary>
        /// Each button gets its index, which matches the selectedIndex that Update passes to it.
        /// </summary>
        public Menu(params string[] names)
        {
            for (int i = 0; i < names.Length; i++)
                Buttons.Add(new Button(names[i], i));
        }

        public void LoadContent(Game game, MenuManager menuManager)
        {
            foreach (Button button in Buttons)
                button.LoadContent(game, menuManager);
        }

        public void Update(GameTime gameTime)
        {
            foreach (Button button in Buttons)
            {
                button.FadeIn = isEnabled;
                button.Update(gameTime, selectedIndex);
            }

            if (!isEnabled)
                return;

            if (InputState.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.DPadDown, GameHelper.ControllingPlayer))
                selectedIndex++;
            if (InputState.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.DPadUp, GameHelper.ControllingPlayer))
                selectedIndex--;

            // The selection wraps: with four buttons, DPadDown from 3 gives 4 and then 0, and
            // DPadUp from 0 gives -1 and then 3.
            if (selectedIndex < 0) { selectedIndex = Buttons.Count - 1; }
            if (selectedIndex > Buttons.Count - 1) { selectedIndex = 0; }

            // A is read after the wrap, so Clicked gets an index within Buttons whenever there is
            // at least one button.
            if (InputState.IsNewButtonPress(Microsoft.Xna.Framework.Input.Buttons.A, GameHelper.ControllingPlayer))
                Clicked(this, selectedIndex);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            foreach (Button button in Buttons)
                button.Draw(gameTime, spriteBatch, PosY);
        }
    }
}
