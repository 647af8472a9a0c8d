// Stand-in for the studio engine's particle renderer (LGSE.Particles): particles kept for their life,
// moved by their velocity and gravity, drawn as camera-facing textured quads.
using System;
using LGSE.Helpers;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LGSE.Particles
{
    public class ParticleSettings
    {
        public string TextureName;
        public int MaxParticles = 100;
        public TimeSpan Duration = TimeSpan.FromSeconds(1);
        /// <summary>Each life is Duration times 1 plus or minus this.</summary>
        public float DurationRandomness;
        public float MinRotateSpeed, MaxRotateSpeed;
        public float MinHorizontalVelocity, MaxHorizontalVelocity;
        public float MinVerticalVelocity, MaxVerticalVelocity;
        public Vector3 Gravity;
        public Color MinColor = Color.White, MaxColor = Color.White;
        public float MinStartSize = 1, MaxStartSize = 1;
        public float MinEndSize = 1, MaxEndSize = 1;
        public BlendState BlendState = BlendState.NonPremultiplied;
    }

    public abstract class ParticleSystem : DrawableGameComponent
    {
        struct Particle
        {
            public Vector3 Position, Velocity;
            public Color Color;
            public float Age, Life, StartSize, EndSize, RotateSpeed;
        }

        readonly ContentManager content;
        readonly ParticleSettings settings = new ParticleSettings();
        Particle[] particles;
        int count;
        VertexPositionColorTexture[] vertices;
        short[] indices;
        BasicEffect effect;
        Texture2D texture;
        Matrix view = Matrix.Identity, projection = Matrix.Identity;

        protected ParticleSystem(Game game, ContentManager content)
            : base(game)
        {
            this.content = content;
        }

        protected abstract void InitializeSettings(ParticleSettings settings);

        public override void Initialize()
        {
            InitializeSettings(settings);
            particles = new Particle[settings.MaxParticles];
            vertices = new VertexPositionColorTexture[settings.MaxParticles * 4];
            indices = new short[settings.MaxParticles * 6];
            for (int i = 0; i < settings.MaxParticles; i++)
            {
                int v = i * 4;
                indices[i * 6] = (short)v; indices[i * 6 + 1] = (short)(v + 1); indices[i * 6 + 2] = (short)(v + 2);
                indices[i * 6 + 3] = (short)v; indices[i * 6 + 4] = (short)(v + 2); indices[i * 6 + 5] = (short)(v + 3);
            }
            texture = content.Load<Texture2D>(settings.TextureName);
            effect = new BasicEffect(GraphicsDevice) { TextureEnabled = true, VertexColorEnabled = true, Texture = texture };
            base.Initialize();
        }

        /// <summary>Adds a particle with the given velocity plus the settings' random spread; dropped when full.</summary>
        public void AddParticle(Vector3 position, Vector3 velocity)
        {
            if (count == settings.MaxParticles) { return; }
            float horizontal = GameHelper.RandomNumberBetween(settings.MinHorizontalVelocity, settings.MaxHorizontalVelocity);
            float angle = GameHelper.RandomNumberBetween(0, MathHelper.TwoPi);
            velocity += new Vector3(horizontal * (float)Math.Cos(angle),
                GameHelper.RandomNumberBetween(settings.MinVerticalVelocity, settings.MaxVerticalVelocity), horizontal * (float)Math.Sin(angle));
            particles[count++] = new Particle
            {
                Position = position,
                Velocity = velocity,
                Color = Color.Lerp(settings.MinColor, settings.MaxColor, (float)GameHelper.Random.NextDouble()),
                Life = (float)settings.Duration.TotalSeconds * (1 + settings.DurationRandomness * GameHelper.RandomNumberBetween(-1, 1)),
                StartSize = GameHelper.RandomNumberBetween(settings.MinStartSize, settings.MaxStartSize),
                EndSize = GameHelper.RandomNumberBetween(settings.MinEndSize, settings.MaxEndSize),
                RotateSpeed = GameHelper.RandomNumberBetween(settings.MinRotateSpeed, settings.MaxRotateSpeed)
            };
        }

        public void SetCamera(Matrix view, Matrix projection)
        {
            this.view = view;
            this.projection = projection;
        }

        /// <summary>Ages the particles and removes those past their life.</summary>
        public override void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;
            for (int i = 0; i < count; i++)
            {
                particles[i].Age += elapsed;
                if (particles[i].Age >= particles[i].Life)
                {
                    particles[i--] = particles[--count];
                }
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime)
        {
            if (count == 0) { return; }
            Matrix camera = Matrix.Invert(view);
            for (int i = 0; i < count; i++)
            {
                Particle p = particles[i];
                float age = p.Age / p.Life;
                Vector3 centre = p.Position + p.Velocity * p.Age + settings.Gravity * (0.5f * p.Age * p.Age);
                float half = MathHelper.Lerp(p.StartSize, p.EndSize, age) / 2;
                float rotation = p.RotateSpeed * p.Age;
                Vector3 right = (camera.Right * (float)Math.Cos(rotation) + camera.Up * (float)Math.Sin(rotation)) * half;
                Vector3 up = (camera.Up * (float)Math.Cos(rotation) - camera.Right * (float)Math.Sin(rotation)) * half;
                // Fades in quickly and out slowly over the life.
                Color color = p.Color;
                color.A = (byte)(p.Color.A * MathHelper.Clamp(age * (1 - age) * (1 - age) * 6.7f, 0, 1));
                vertices[i * 4] = new VertexPositionColorTexture(centre - right + up, color, new Vector2(0, 0));
                vertices[i * 4 + 1] = new VertexPositionColorTexture(centre - right - up, color, new Vector2(0, 1));
                vertices[i * 4 + 2] = new VertexPositionColorTexture(centre + right - up, color, new Vector2(1, 1));
                vertices[i * 4 + 3] = new VertexPositionColorTexture(centre + right + up, color, new Vector2(1, 0));
            }
            GraphicsDevice.BlendState = settings.BlendState;
            GraphicsDevice.DepthStencilState = DepthStencilState.DepthRead;
            GraphicsDevice.RasterizerState = RasterizerState.CullNone;
            effect.View = view;
            effect.Projection = projection;
            effect.CurrentTechnique.Passes[0].Apply();
            GraphicsDevice.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, count * 4, indices, 0, count * 2);
            base.Draw(gameTime);
        }
    }
}
