// Stand-in for the studio engine's input tracker (LGSE.Globals.InputState): current and last pad states
// and current keyboard states of four players; the keyboard stands in for player one's pad when none is connected.
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LGSE.Globals
{
    public static class InputState
    {
        public static readonly GamePadState[] CurrentGamePadStates = new GamePadState[4];
        public static readonly GamePadState[] LastGamePadStates = new GamePadState[4];
        public static readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[4];
        /// <summary>Where the keyboard is read; a test may press keys through it.</summary>
        internal static System.Func<KeyboardState> ReadKeyboard = Keyboard.GetState;

        public static void Update()
        {
            for (int i = 0; i < 4; i++)
            {
                LastGamePadStates[i] = CurrentGamePadStates[i];
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);
            }
            CurrentKeyboardStates[0] = ReadKeyboard();
            if (!CurrentGamePadStates[0].IsConnected)
            {
                CurrentGamePadStates[0] = KeyboardPad(CurrentKeyboardStates[0]);
            }
        }

        /// <summary>
        /// Enter Start, Escape Back, A B X Y, arrows the DPad, Left and Right the left stick too (Up
        /// and Down only the DPad, so screens that read both move once), Space the right trigger.
        /// </summary>
        static GamePadState KeyboardPad(KeyboardState keys)
        {
            Buttons buttons = 0;
            Vector2 stick = Vector2.Zero;
            if (keys.IsKeyDown(Keys.Enter)) { buttons |= Buttons.Start; }
            if (keys.IsKeyDown(Keys.Escape)) { buttons |= Buttons.Back; }
            if (keys.IsKeyDown(Keys.A)) { buttons |= Buttons.A; }
            if (keys.IsKeyDown(Keys.B)) { buttons |= Buttons.B; }
            if (keys.IsKeyDown(Keys.X)) { buttons |= Buttons.X; }
            if (keys.IsKeyDown(Keys.Y)) { buttons |= Buttons.Y; }
            if (keys.IsKeyDown(Keys.Up)) { buttons |= Buttons.DPadUp; }
            if (keys.IsKeyDown(Keys.Down)) { buttons |= Buttons.DPadDown; }
            if (keys.IsKeyDown(Keys.Left)) { buttons |= Buttons.DPadLeft; stick.X -= 1; }
            if (keys.IsKeyDown(Keys.Right)) { buttons |= Buttons.DPadRight; stick.X += 1; }
            float trigger = keys.IsKeyDown(Keys.Space) ? 1 : 0;
            if (trigger > 0) { buttons |= Buttons.RightTrigger; }
            return new GamePadState(stick, Vector2.Zero, 0, trigger, buttons);
        }

        public static bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        /// <summary>Down now and up last frame, for the given player or (null) any player, who is named.</summary>
        public static bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex)
                    && CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                {
                    return true;
                }
            }
            playerIndex = controllingPlayer ?? PlayerIndex.One;
            return false;
        }
    }
}
