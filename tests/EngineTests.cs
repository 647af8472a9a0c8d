/*
 * Drives a Fade with quarter-second ticks and checks that FadeTo changes Main.gameState only on
 * the tick after the screen is fully dark, and that the fade-in finishes three ticks later.
 */
using System;
using AO2.Effects;
using Microsoft.Xna.Framework;
using Xunit;

namespace AO2.Tests
{
    /// <summary>The engine stand-ins as the game drives them.</summary>
    public class EngineTests
    {
        /// <summary>
        /// Each Update gets a quarter second of elapsed time, so four ticks cover the one-second
        /// fade passed to FadeTo.
        /// </summary>
        static readonly GameTime Quarter = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(0.25));

        /// <summary>FadeTo darkens over the fade time, changes Main.gameState once fully dark, then fades back in.</summary>
        [Fact]
        public void FadeChangesTheScreenOnceDarkThenFadesIn()
        {
            var fade = new Fade();
            Main.GameState? faded = null;
            fade.HasFaded += state => faded = state;
            // Main.gameState is static, so it is set here first, which lets the later asserts tell
            // the old screen from the new one.
            Main.gameState = Main.GameState.StartScreen;

            fade.FadeTo(Main.GameState.MainMenu, 1.0f);
            for (int i = 0; i < 4; i++) { fade.Update(Quarter); }
            Assert.Equal(0f, fade.fadeIn.TransitionPosition);
            Assert.Null(faded);
            Assert.Equal(Main.GameState.StartScreen, Main.gameState);

            fade.Update(Quarter);
            Assert.Equal(Main.GameState.MainMenu, faded);
            Assert.Equal(Main.GameState.MainMenu, Main.gameState);
            Assert.False(fade.hasFadedIn);

            for (int i = 0; i < 3; i++) { fade.Update(Quarter); }
            Assert.True(fade.hasFadedIn);
        }
    }
}
