/*
 * Drives an enemy that walks carrying a cannon, fires one cannon ball per life and plays
 * positioned sound for the ball. LoadContent sets the type, the animations, the speed and a random
 * firing delay, and loads four sound instances; Reset restores the per-life values. Each Update
 * positions the ball sounds relative to the camera, runs the firing timer, ties AutoDie to whether
 * the ball is active, and plays the roll and landing sounds from the ball's height. Hit and Smash
 * hide the carried cannon, and Draw attaches it to an avatar bone while it is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using LGSE.Forms;
using LGSE.SoundEngine;
using AO2.Avatar;
using AO2.Items;
using LGSE;
using LGSE.Helpers;

namespace AO2.Enemies
{
    class CannonGuy : Enemy
    {
        //Variables
        ModelEntity cannon = new ModelEntity("Bullets/CannonMesh");
        /// <summary>
        /// Update and Draw advance and render the ball every frame, even after the enemy stops
        /// showing its cannon.
        /// </summary>
        public CannonBall cannonBall = new CannonBall("Bullets/CannonBall");
        float elapsedTime = 0;
        /// <summary>
        /// Allows one shot per life; only Reset clears it.
        /// </summary>
        bool hasShot = false;
        bool showCannon = true;
        SoundEffectInstance sfxShoot, sfxBall, sfxSmash, sfxBallLand;
        /// <summary>
        /// Keeps the landing sound to one play per life.
        /// </summary>
        bool playOnceOnly = false;

        #region Initialization

        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            //Set the enemy type
            EnemyType = enemyType.Cannon;

            //Load content
            cannon.LoadContent(content);
            cannonBall.LoadContent(content);

            //Set the animation
            avatar.currentType = EnemyAvatar.AnimationType.Walk;
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.CarryCannon, true);

            //Set the speed
            if (Main.isLiveGame == true)
            {
                // Both modes scale Speed to 70% of the base value, and OriginalSpeed then records
                // the scaled value.
                Speed *= 0.7f;
            }
            else
            {
                Speed *= 0.7f;
            }
            OriginalSpeed = Speed;

            //Set the time to shoot
            if (Main.isLiveGame == true)
            {
                // TimeToShoot is compared against seconds accumulated in Update, so live games
                // fire after 1 to 4 seconds and other games after 5 to 15.
                TimeToShoot = GameHelper.RandomNumberBetween(1, 4);
            }
            else
            {
                TimeToShoot = GameHelper.RandomNumberBetween(5, 15);
            }

            //Load Content
            SoundEffect sfx = content.Load<SoundEffect>("SFX/Cannon/CannonBlast");
            sfxShoot = sfx.CreateInstance();

            sfx = content.Load<SoundEffect>("SFX/Cannon/CannonBallRoll2");
            sfxBall = sfx.CreateInstance();

            sfx = content.Load<SoundEffect>("SFX/Cannon/SmashFence");
            sfxSmash = sfx.CreateInstance();

            sfx = content.Load<SoundEffect>("SFX/Cannon/BallLand");
            sfxBallLand = sfx.CreateInstance();
        }
        #endregion

        #region Restart and Reset
        /// <summary>
        /// To restart the enemy. When all enemies are loaded in memory.
        /// </summary>
        public override void Restart()
        {
            // Disables any ball still in flight and clears AutoDie before the base restart runs.
            cannonBall.isEnabled = false;
            AutoDie = false;
            base.Restart();
        }
        /// <summary>
        /// To reset the position of the enemy
        /// </summary>
        public override void Reset()
        {
            // Restores the walking and carrying animations, rerolls the firing delay and clears
            // every per-life flag, so the enemy can carry, fire and play the landing sound again.
            avatar.PlayAnimation(EnemyAvatar.AnimationType.Walk);
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.CarryCannon, true);

            if (Main.isLiveGame == true)
            {
                TimeToShoot = GameHelper.RandomNumberBetween(1, 4);
            }
            else
            {
                TimeToShoot = GameHelper.RandomNumberBetween(5, 15);
            }

            hasShot = false;
            showCannon = true;
            elapsedTime = 0;
            playOnceOnly = false;
            AutoDie = false;

            base.Reset();
        }
        #endregion

        #region Hit and Smashed
        public override void Hit()
        {
            // Hiding the cannon also stops Update from advancing it and Draw from attaching it.
            showCannon = false;
            base.Hit();
        }

        public override void Smash(GameTime gameTime)
        {
            showCannon = false;
            base.Smash(gameTime);
        }

        public void HitWall()
        {
            // Update's Apply3D positions the smash instance at the cannon ball, so the sound comes
            // from the ball.
            sfxSmash.Play();
        }
        #endregion

        #region Update and Draw
        /// <summary>
        /// Update the enemy
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            // A new emitter at the ball and a new listener at the camera are built each frame, so
            // the roll, smash and landing sounds track both as they move. The shot sound is
            // positioned separately, at the enemy.
            AudioEmitter e = new AudioEmitter();
            e.Position = cannonBall.Position;

            AudioListener l = new AudioListener();
            l.Position = Main.Camera.Position;
            l.Forward = Main.Camera.Look;
            l.Up = Main.Camera.Up;

            sfxBall.Apply3D(l, e);
            sfxSmash.Apply3D(l, e);
            sfxBallLand.Apply3D(l, e);

            // The firing timer runs only while the enemy is unhit, has Z above -27.3 and has not
            // yet fired.
            if (isHit == false && Position.Z > -27.3f && hasShot == false)
            {
                elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;
                if (elapsedTime > TimeToShoot)
                {
                    // The timer restarts whether or not a shot follows. If Z is not yet below
                    // -1.5, the enemy waits another full TimeToShoot before trying again. Example:
                    // with TimeToShoot 3 and Z at -1.0 at the 3-second mark, the next check comes
                    // 3 seconds later.
                    elapsedTime = 0;

                    if (Position.Z < -1.5f)
                    {
                        SFX.UpdateSoundPosition(sfxShoot, Main.Camera.Position, Main.Camera.Look, Main.Camera.Up, Position);
                        sfxShoot.Play();

                        //Set the cannon ball position fired
                        cannonBall.Shoot(Position, new Vector3(0, 0.5f, 1));

                        hasShot = true;
                    }
                }
            }

            //Update the cannon
            if (showCannon == true)
            {
                cannon.Update(gameTime);
            }

            //Update the cannon ball
            if (cannonBall.isEnabled == true)
            {
                // AutoDie is false only while a fired ball is enabled, and true otherwise.
                AutoDie = false;
            }
            else
            {
                AutoDie = true;
            }

            cannonBall.Update(gameTime);

            // The roll sound starts when the ball sits at height 0.2 with Z below 0. While that
            // holds, the sound restarts each time it stops.
            if (cannonBall.Position.Y == 0.2f && sfxBall.State == SoundState.Stopped && cannonBall.Position.Z < 0)
            {
                sfxBall.Play();
            }

            // The landing sound plays on the first frame the ball reaches that height;
            // playOnceOnly stays set until Reset.
            if (cannonBall.Position.Y == 0.2f && cannonBall.Position.Z < 0 && playOnceOnly == false)
            {
                playOnceOnly = true;
                sfxBallLand.Play();
            }

            base.Update(gameTime);
        }

        /// <summary>         
        /// Draws the sprite                  
        /// </summary>       
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            // The ball is drawn before the visibility check, so a ball in flight stays on screen
            // after the enemy becomes invisible.
            base.Draw(gameTime, spriteBatch);

            //Draw the cannon ball
            cannonBall.Draw(gameTime, spriteBatch);

            if (isVisible == false)
                return;

            // Draw the Cannon
            if (showCannon)
            {
                // The cannon mesh follows the avatar's animation by taking that bone's world-space
                // transform each frame.
                cannon.DrawModelAttachedToBone(avatar.bonesWorldSpace[42]);
            }
        }
        #endregion
    }
}
