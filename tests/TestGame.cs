using System;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using LGSE.Globals;
using Xunit;

namespace AO2.Tests
{
    /// <summary>
    /// The one game the tests share, on its own graphics device (run under Xvfb), with its settings
    /// pointed at this test run. Keys are pressed through the keyboard the game reads.
    /// </summary>
    static class TestGame
    {
        public static readonly string SaveDir = Path.Combine(Path.GetTempPath(), "ao2-tests-" + Guid.NewGuid());
        static Keys[] held = new Keys[0];
        static Main game;

        public static Main Game
        {
            get
            {
                if (game == null)
                {
                    Environment.SetEnvironmentVariable("AO2_GAMERTAG", "Tester");
                    Environment.SetEnvironmentVariable("AO2_SAVE_DIR", SaveDir);
                    Environment.SetEnvironmentVariable("AO2_NET_PORT", "47480");
                    Environment.SetEnvironmentVariable("AO2_NET_PORTS", "4");
                    InputState.ReadKeyboard = () => new KeyboardState(held);
                    game = new Main();
                    ((IGraphicsDeviceManager)game.Services.GetService(typeof(IGraphicsDeviceManager))).CreateDevice();
                }
                return game;
            }
        }

        /// <summary>Runs frames (with other work between them) until done holds, at most ten seconds' worth.</summary>
        public static void Until(Func<bool> done, Action between = null)
        {
            for (int i = 0; i < 600 && !done(); i++)
            {
                Game.RunOneFrame();
                between?.Invoke();
            }
            Assert.True(done());
        }

        /// <summary>One frame with the key newly down, then one with it released.</summary>
        public static void Press(Keys key)
        {
            held = new[] { key };
            Game.RunOneFrame();
            held = new Keys[0];
            Game.RunOneFrame();
        }
    }
}
