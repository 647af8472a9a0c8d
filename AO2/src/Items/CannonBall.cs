using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace AO2.Items
{
    /// <summary>
    /// A cannon ball: it arcs from the cannon, lands, rolls along the ground at exactly Y 0.2 to the
    /// fence and hits it there. Gameplay reads hasHitWall to damage the fence.
    /// </summary>
    class CannonBall : ModelEntity
    {
        const float GroundY = 0.2f;
        const float FenceZ = -1.5f;
        const float Gravity = 9.8f;

        public bool isEnabled = false;
        /// <summary>
        /// Set when the ball reaches the fence; whoever handles the hit clears it.
        /// </summary>
        public bool hasHitWall = false;
        Vector3 velocity;
        bool isRolling;

        public CannonBall(string modelName)
            : base(modelName)
        {
            Park();
        }

        /// <summary>
        /// Fires the ball from a cannon at position; direction scaled by the launch speed gives its
        /// velocity.
        /// </summary>
        public void Shoot(Vector3 position, Vector3 direction)
        {
            Position = position + new Vector3(0, 1.0f, 0);
            velocity = direction * 6f;
            isRolling = false;
            isEnabled = true;
        }

        /// <summary>
        /// Keeps a disabled ball out of the field (Z above 0), so nothing takes it for a rolling one.
        /// </summary>
        void Park()
        {
            Position = new Vector3(0, 0, 100);
        }

        public override void Update(GameTime gameTime)
        {
            if (!isEnabled)
            {
                Park();
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (!isRolling)
            {
                velocity.Y -= Gravity * dt;
                Position += velocity * dt;
                if (Position.Y <= GroundY)
                {
                    // Landed: from now on it rolls at exactly the ground height.
                    Position.Y = GroundY;
                    velocity.Y = 0;
                    isRolling = true;
                }
            }
            else
            {
                Position.Z += velocity.Z * dt;
                Rotation.X += velocity.Z * dt / 0.2f;
            }

            if (Position.Z >= FenceZ)
            {
                hasHitWall = true;
                isEnabled = false;
                Park();
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isEnabled)
                base.Draw(gameTime, spriteBatch);
        }
    }
}
