// Stand-in for the studio engine's helpers (LGSE.Helpers): the controlling player, random numbers,
// projection, 3D render states and the FadeTimer transition counter.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LGSE.Helpers
{
    public static class GameHelper
    {
        /// <summary>The pad that pressed Start; null until then.</summary>
        public static PlayerIndex? ControllingPlayer;
        public static Random Random = new Random();

        public static float RandomNumberBetween(float min, float max)
        {
            return min + (float)Random.NextDouble() * (max - min);
        }

        /// <summary>Projects a world position to screen coordinates (Z is the depth).</summary>
        public static Vector3 Project(Vector3 position, Viewport viewport, Matrix projection, Matrix view, Matrix world)
        {
            return viewport.Project(position, projection, view, world);
        }

        /// <summary>Restores the render states that SpriteBatch changes, for drawing models.</summary>
        public static void Enable3DDrawing(GraphicsDevice graphicsDevice)
        {
            graphicsDevice.BlendState = BlendState.Opaque;
            graphicsDevice.DepthStencilState = DepthStencilState.Default;
            graphicsDevice.RasterizerState = RasterizerState.CullCounterClockwise;
            graphicsDevice.SamplerStates[0] = SamplerState.LinearWrap;
        }
    }

    /// <summary>A position between 0 and 1 moved by elapsed time over a span, up or down.</summary>
    public class FadeTimer
    {
        public float TransitionPosition;

        public void UpdateTransition(GameTime gameTime, TimeSpan time, int direction)
        {
            float delta = time > TimeSpan.Zero ? (float)(gameTime.ElapsedGameTime.TotalMilliseconds / time.TotalMilliseconds) : 1;
            TransitionPosition = MathHelper.Clamp(TransitionPosition + delta * direction, 0, 1);
        }

        public void UpdateTransition(GameTime gameTime, TimeSpan time, bool forward)
        {
            UpdateTransition(gameTime, time, forward ? 1 : -1);
        }
    }
}
