/*
 * Builds a row of 27 grass strips, each a quad of four vertices, stepping from z -30 toward z of
 * about -1 with gaps that narrow along the row. The constructor fixes each strip's grey shades,
 * base position and random texture stretch. Each Update then rebuilds every quad from those stored
 * bases at a fixed 45 by 1.5 size, uploads the vertices, and only then runs the base update.
 */
#region Using Statements
using System;

using LGSE.Particles;
using LGSE.Helpers;
using LGSE.Billboards;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AO2.Billboards
{
    internal class GrassBillboards : BillboardStatic
    {
        /// <summary>
        /// Base position of each strip, indexed by vertex index / 4; Update rebuilds every quad
        /// from these.
        /// </summary>
        private Vector3[] initialPositions = new Vector3[27];
        /// <summary>
        /// Per-strip amount from 0 to 29, added to the right edge's horizontal texture coordinate.
        /// </summary>
        private int[] randomOffsetX = new int[27];

        public GrassBillboards(ContentManager content, Texture2D texture, Vector2 billboardSize, Vector3[] particlePositions)
            : base(Main.Graphics.GraphicsDevice, content, texture, billboardSize, particlePositions)
        {
            for (int i = 0; i < 27; i++)
            {
                // Strip i sits at z = -30 + i*(2 - 0.034i): i=10 gives -13.4 and i=25 gives -1.25,
                // so the spacing narrows along the row; the first 26 strips get a random height
                // just below zero, and the last gets a fixed -0.3.
                if (i < 26) { SpriteSetup(i * 4, new Vector3(-5, GameHelper.RandomNumberBetween(-0.1f, -0.2f), -30.0f + i * (2.0f - i * 0.034f))); }
                else { SpriteSetup(i * 4, new Vector3(-5, -0.3f, -30.0f + i * (2.0f - i * 0.034f))); }

                randomOffsetX[i] = GameHelper.Random.Next(0, 30);
            }
        }
        public override void Update(GameTime gameTime)
        {
            // nBillboards from the base must not exceed 27, the length of the per-strip arrays
            // read here.
            for (int i = 0; i < nBillboards * 4; i += 4)
            {
                float u = 0.0f, v = 0.0f;
                float du = u + 1.0f, dv = v + 1.0f;

                particles[i].Offset = new Vector2(u, v);
                particles[i + 1].Offset = new Vector2(u, dv);
                // Right corners get u = offset + 4, so an offset of 10 makes the texture
                // coordinate run from 0 to 14 across that strip, varying the look from strip to
                // strip.
                particles[i + 2].Offset = new Vector2(randomOffsetX[i / 4] + du * 4, dv);
                particles[i + 3].Offset = new Vector2(randomOffsetX[i / 4] + du * 4, v);

                // This 45 by 1.5 size replaces the unit quad from SpriteSetup every frame; the
                // quad is centred horizontally on the base and rises from it.
                var particleSpriteSize = new Vector2(45, 1.5f);
                particles[i].Position = initialPositions[i / 4] + new Vector3(-0.5f * particleSpriteSize.X, 1.0f * particleSpriteSize.Y, 0);
                particles[i + 1].Position = initialPositions[i / 4] + new Vector3(-0.5f * particleSpriteSize.X, 0.0f * particleSpriteSize.Y, 0);
                particles[i + 2].Position = initialPositions[i / 4] + new Vector3(0.5f * particleSpriteSize.X, 0.0f * particleSpriteSize.Y, 0);
                particles[i + 3].Position = initialPositions[i / 4] + new Vector3(0.5f * particleSpriteSize.X, 1.0f * particleSpriteSize.Y, 0);
            }
            verts.SetData(particles);
            base.Update(gameTime);
        }

        private void SpriteSetup(int id, Vector3 position)
        {
            // Next excludes its upper bound, so shades run from 190 to 254; the left and right
            // corner pairs take separate shades, giving each strip a grey gradient across its
            // width.
            int leftShade = GameHelper.Random.Next(190, 255);
            int rightShade = GameHelper.Random.Next(190, 255);
            particles[id].Color = new Color(leftShade, leftShade, leftShade, 255);
            particles[id + 1].Color = new Color(leftShade, leftShade, leftShade, 255);
            particles[id + 2].Color = new Color(rightShade, rightShade, rightShade, 255);
            particles[id + 3].Color = new Color(rightShade, rightShade, rightShade, 255);

            // Corner order is top-left, bottom-left, bottom-right, top-right, matching the order
            // Update uses.
            particles[id].Position = position + new Vector3(-0.5f, 1, 0);
            particles[id + 1].Position = position + new Vector3(-0.5f, 0, 0);
            particles[id + 2].Position = position + new Vector3(0.5f, 0, 0);
            particles[id + 3].Position = position + new Vector3(0.5f, 1, 0);

            initialPositions[id / 4] = position;
        }
    }
}
