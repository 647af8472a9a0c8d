/*
 * An enemy that throws a smoke grenade once per life. Reset picks a random Z between -30 and -15
 * and restores the walk on both body halves. When Update sees the visible, living enemy pass that
 * Z, it sets the enemy idle, plays the throw once on the upper body and launches the grenade. A
 * one-second countdown then restores the walk unless the enemy has died. The grenade is updated
 * and drawn every frame alongside the enemy, so it finishes its flight even after the thrower
 * dies.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using LGSE.Helpers;
using AO2.Avatar;

namespace AO2.Enemies
{
    /// <summary>
    /// An enemy that stops once on its way, somewhere between Z -30 and -15, to lob a smoke grenade
    /// toward the fence, then walks on.
    /// </summary>
    class SmokeGuy : Enemy
    {
        public SmokeGrenade grenade = new SmokeGrenade("Bullets/SmokeGrenade");
        /// <summary>
        /// Z past which the throw triggers, redrawn on every Reset.
        /// </summary>
        float throwAtZ;
        float throwTime = 0;
        /// <summary>
        /// Keeps the throw to one per life until Reset clears it.
        /// </summary>
        bool hasThrown = false;

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);
            EnemyType = enemyType.Smoke;
            grenade.LoadContent(content);
        }

        public override void Reset()
        {
            avatar.PlayAnimation(EnemyAvatar.AnimationType.Walk);
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Walk, true);
            grenade.Reset();
            hasThrown = false;
            throwTime = 0;
            throwAtZ = GameHelper.RandomNumberBetween(-30f, -15f);
            base.Reset();
        }

        public override void Update(GameTime gameTime)
        {
            if (isVisible && !isDead && !hasThrown && Position.Z > throwAtZ)
            {
                // Standing still (idol) for the second the throw takes.
                hasThrown = true;
                throwTime = 1f;
                avatar.PlayAnimation(EnemyAvatar.AnimationType.idol);
                avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Throw, false);
                // The direction has no X component, so the grenade stays in the thrower's lane,
                // rising and moving toward positive Z.
                grenade.Shoot(Position, new Vector3(0, 1, 1));
            }

            if (throwTime > 0)
            {
                throwTime -= (float)gameTime.ElapsedGameTime.TotalSeconds;
                // A dead enemy keeps its own animation instead of being switched back to walking.
                if (throwTime <= 0 && !isDead)
                {
                    avatar.PlayAnimation(EnemyAvatar.AnimationType.Walk);
                    avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Walk, true);
                }
            }

            grenade.Update(gameTime);
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);
            grenade.Draw(gameTime, spriteBatch);
        }
    }
}
