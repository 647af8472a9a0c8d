/*
 * Configures a smoke particle system that reuses the base ParticleSystem and only supplies its
 * settings: up to 15 particles, each living about six seconds, that swell from a small start to a
 * large end size.
 */
#region Using Statements
using System;

using LGSE.Particles;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
#endregion

namespace AO2.Particles
{
    /// <summary>
    /// Class for particle effect
    /// </summary>
    internal class Smoke : ParticleSystem
    {
        public Smoke(Game game, ContentManager content)
            : base(game, content)
        {

        }
        /// <summary>
        /// Initialise the partical settings
        /// </summary>
        /// <param name="settings">Particle settings</param>
        protected override void InitializeSettings(ParticleSettings settings)
        {
            settings.TextureName = "Particles/Smoke";

            // At most 15 particles exist at once.
            settings.MaxParticles = 15;

            settings.Duration = TimeSpan.FromSeconds(6.0f);
            // Lifetime varies by up to 10 percent around six seconds.
            settings.DurationRandomness = 0.1f;

            settings.MinRotateSpeed = 0.0f;
            settings.MaxRotateSpeed = 0.5f;

            settings.MinHorizontalVelocity = 0.0f;
            settings.MaxHorizontalVelocity = 0.07f;

            settings.MinVerticalVelocity = 0.04f;
            settings.MaxVerticalVelocity = 0.09f;

            // Positive Y, so particles drift upward over their lifetime.
            settings.Gravity = new Vector3(0, 0.15f, 0);

            settings.MinColor = new Color(255, 255, 255, 150);
            settings.MaxColor = new Color(255, 255, 255, 255);

            settings.MinStartSize = 0.2f;
            settings.MaxStartSize = 0.4f;

            // Particles grow from 0.2–0.4 to 5–10, roughly 12 to 50 times their starting size.
            settings.MinEndSize = 5.0f;
            settings.MaxEndSize = 10.0f;

            // Source colour scaled by its alpha is added onto the destination, so overlapping
            // smoke brightens rather than covering what is behind it.
            BlendState state = new BlendState();
            state.ColorSourceBlend = Blend.SourceAlpha;
            state.ColorDestinationBlend = Blend.One;
            settings.BlendState = state;
        }
    }
}
