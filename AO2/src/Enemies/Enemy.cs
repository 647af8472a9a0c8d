/*
 * Enemy drives one attacker that walks from its spawn depth toward the player along Z, stopping at
 * Z = -1.5. Main calls LoadContent first, which picks a random speed, then Update and Draw each
 * frame, and Draw2D for the floating score text after a hit. Update rebuilds the collision box,
 * points the 3D sounds at the camera and moves the avatar. Hit shows the score and starts the
 * faint animation. Smash plays fence damage sounds and the smash animation. Reset and KillPlayer
 * send the enemy back to its spawn. ShieldGuy adds a riot shield that takes several hits before
 * the body can be hit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using LGSE;
using LGSE.Helpers;
using AO2.Avatar;
using AO2.Items;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace AO2.Enemies
{
    class Enemy : Entity
    {
        public enum enemyType
        {
            Walker,
            Runner,
            Cannon,
            Shield,
            Smoke,
        }

        #region Fields
        public EnemyAvatar avatar = new EnemyAvatar();
        public BoundingBox box;
        public bool isDead = false;
        public float TimeToShoot = 0;
        /// <summary>
        /// Distance added to Position.Z on each Update call, so it is per frame, not per second: at
        /// 0.01 the trip from -38.3 to -1.5 (36.8 units) takes 3680 updates.
        /// </summary>
        public float Speed = 1/100f;
        /// <summary>
        /// Keeps the speed chosen at load so ShieldGuy can work out its run speed from it and
        /// restore it.
        /// </summary>
        public float OriginalSpeed = 1 / 100f;
        /// <summary>
        /// Set by Hit and cleared by Draw2D once the score fade finishes; while it is set, Update
        /// advances the fade timer.
        /// </summary>
        internal bool isHit = false;
        /// <summary>
        /// Runs from 0 to 1 over one second after a hit; Draw2D uses it for the text's rise and
        /// transparency.
        /// </summary>
        protected FadeTimer fadeScoreUp = new FadeTimer();
        /// <summary>
        /// Shown as "+Points" after a hit, then set back to 0 when the text has faded and by
        /// Restart.
        /// </summary>
        internal int Points = 0;
        public enemyType EnemyType;

        SpriteFont font;
        /// <summary>
        /// Cleared and refilled in place on each Draw2D call instead of building a new string.
        /// </summary>
        StringBuilder strPoints = new StringBuilder();

        protected SoundEffectInstance sfxHit;
        private SoundEffectInstance[] sfxDamage = new SoundEffectInstance[3];
        /// <summary>
        /// Fixed at hit time, so the score text stays where the hit happened while the enemy keeps
        /// moving.
        /// </summary>
        protected Vector3 HitPointsPosition = new Vector3();
        internal bool AutoDie = true;
        #endregion

        /// <summary>
        /// Loads the avatar, font and sounds, and picks a speed. Live games use the faster range,
        /// 0.01 to 0.015, and other games use 0.008 to 0.013.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            avatar.LoadContent(content);

            if (Main.isLiveGame)
            {
                Speed = GameHelper.RandomNumberBetween(0.01f, 0.015f);
            }
            else
                Speed = GameHelper.RandomNumberBetween(0.008f, 0.013f);

            OriginalSpeed = Speed;

            font = content.Load<SpriteFont>("Fonts/PointsFont");
            sfxHit = content.Load<SoundEffect>("SFX/Enemies/Hit1").CreateInstance();


            sfxDamage[0] = content.Load<SoundEffect>("SFX/Fence/Damage1").CreateInstance();
            sfxDamage[1] = content.Load<SoundEffect>("SFX/Fence/Damage2").CreateInstance();
            sfxDamage[2] = content.Load<SoundEffect>("SFX/Fence/Damage3").CreateInstance();

            base.LoadContent(content);
            isVisible = true;
        }

        /// <summary>
        /// Random.Next has an exclusive upper bound, so this gives 0, 1 or 2. Each enemy therefore
        /// starts its damage sound cycle at a random point.
        /// </summary>
        int iPlay = GameHelper.Random.Next(0, 3);

        public void GetGamersAvatar(Gamer gamer)
        {
            avatar.GetGamersAvatar(gamer);
        }

        /// <summary>
        /// Anchors the score text 0.2 right of and 0.9 above the enemy's position. It restarts the
        /// fade from 0 and plays the hit sound at a random low pitch before the faint animation
        /// begins.
        /// </summary>
        public virtual void Hit()
        {
            HitPointsPosition = Position + new Vector3(0.2f, 0.9f, 0.0f);
            fadeScoreUp.TransitionPosition = 0.0f;
            isHit = true;
            sfxHit.Pitch = GameHelper.RandomNumberBetween(0.4f, 0.5f);
            sfxHit.Play();
            avatar.PlayAnimation(EnemyAvatar.AnimationType.Faint);
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Faint, false);
            isDead = true;
        }

        float elapsedTime = 0;
        /// <summary>
        /// Meant to be called every frame while the enemy is smashing. About every half second it
        /// plays the next damage sound in the order 0, 1, 2, 0.
        /// </summary>
        public virtual void Smash(GameTime gameTime)
        {
            elapsedTime += (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (elapsedTime > 0.5f)
            {
                elapsedTime = 0.0f;
                sfxDamage[iPlay].Play();
                iPlay++;
                if (iPlay > 2) iPlay = 0;
            }

            // The looping smash animation only starts when it is not already playing, so calling
            // this every frame does not restart it.
            if (avatar.currentUpperBodyType != EnemyAvatar.AnimationType.Smash)
            {
                avatar.PlayAnimation(EnemyAvatar.AnimationType.Smash, true);
                avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Smash, true);
            }
        }

        /// <summary>
        /// Clears only the points; position and state are untouched.
        /// </summary>
        public virtual void Restart()
        {
            Points = 0;
        }

        /// <summary>
        /// Sends the enemy back to the spawn depth of -38.3 on the ground, facing back along the
        /// path, and marks it alive again.
        /// </summary>
        public virtual void Reset()
        {
            this.Rotation.Y = 180f;
            this.Position.Z = -38.3f;
            this.Position.Y = 0.0f;
            isDead = false;
        }

        /// <summary>
        /// The box is rebuilt before the visibility check, so it follows Position even while the
        /// enemy is hidden. It is 0.62 wide, 1.6 tall and 0.4 deep, centred on X and Z with its
        /// floor at Position.Y.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            box = new BoundingBox(new Vector3(-0.31f, -0f, -0.2f) + Position, new Vector3(0.31f, 1.6f, 0.2f) + Position);

            // This runs before the visibility return, so a score text that started before the
            // enemy was hidden still finishes fading.
            if (isHit)
                fadeScoreUp.UpdateTransition(gameTime, TimeSpan.FromSeconds(1), 1);

            if (!isVisible)
                return;

            // The emitter and listener are rebuilt from the camera every frame, so each sound's 3D
            // position tracks both the enemy and the view.
            AudioEmitter emitter = new AudioEmitter();
            emitter.Position = Position;

            AudioListener listener = new AudioListener();
            listener.Position = Main.Camera.Position;
            listener.Forward = Main.Camera.Look;
            listener.Up = Main.Camera.Up;

            sfxHit.Apply3D(listener, emitter);
            sfxDamage[0].Apply3D(listener, emitter);
            sfxDamage[1].Apply3D(listener, emitter);
            sfxDamage[2].Apply3D(listener, emitter);


            // Outside live games, the enemy does not move until its avatar renderer is Ready. Live
            // games move it at once. In both cases the idol animation holds it still, and Z is
            // clamped at -1.5.
            if (!Main.isLiveGame)
            {
                if (avatar.avatarRenderer.State == AvatarRendererState.Ready)
                {
                    if (avatar.currentType != EnemyAvatar.AnimationType.idol)
                        this.Position.Z += this.Speed;

                    if (this.Position.Z > -1.5f)
                        this.Position.Z = -1.5f;
                }
            }
            else
            {
                if (avatar.currentType != EnemyAvatar.AnimationType.idol)
                    this.Position.Z += this.Speed;

                if (this.Position.Z > -1.5f)
                    this.Position.Z = -1.5f;
            }


            // The avatar copies the position and rotation before its own update, so it is drawn
            // where the enemy now stands.
            avatar.Position = Position;
            avatar.Rotation = Rotation;

            avatar.Update(gameTime);

            base.Update(gameTime);
        }

        /// <summary>
        /// Hides the enemy and moves it back to spawn. The box is rebuilt right away, so collision
        /// checks made before the next Update do not use the old position. Reset is virtual, so
        /// ShieldGuy's version also runs.
        /// </summary>
        internal void KillPlayer()
        {
            this.isVisible = false;
            this.Position.Z = -38.3f;
            box = new BoundingBox(new Vector3(-0.31f, -0f, -0.2f) + Position, new Vector3(0.31f, 1.6f, 0.2f) + Position);
            Reset();
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isVisible)
                return;

            avatar.Draw(gameTime, spriteBatch);
            base.Draw(gameTime, spriteBatch);
        }

        /// <summary>
        /// Projects the hit point to the screen and centres the text on it, 50 px above. The text
        /// rises 30 px as the fade goes on, and alpha falls from 255 to 0. For example, at 0.5 the
        /// text is 65 px up with alpha 127. A black copy is drawn first, then a yellow copy 1 px
        /// right and down.
        /// </summary>
        public void Draw2D(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (fadeScoreUp.TransitionPosition <= 1f && isHit)
            {
                Vector3 widthHeight = GameHelper.Project(HitPointsPosition, Main.Graphics.GraphicsDevice.Viewport, Main.Camera.ProjectionMatrix, Main.Camera.ViewMatrix, Matrix.Identity);
                strPoints.Remove(0, strPoints.Length);
                strPoints.Append("+");
                strPoints.AppendWithoutGarbage(Points);

                byte alpha = (byte)MathHelper.Lerp(255f, 0f, fadeScoreUp.TransitionPosition);

                spriteBatch.DrawString(font, strPoints, new Vector2(widthHeight.X - (font.MeasureString(strPoints).X / 2), widthHeight.Y - 50f - fadeScoreUp.TransitionPosition * 30f),
                           new Color(0, 0, 0, (int)alpha));

                spriteBatch.DrawString(font, strPoints, new Vector2(widthHeight.X - (font.MeasureString(strPoints).X / 2), widthHeight.Y - 50f - fadeScoreUp.TransitionPosition * 30f) + new Vector2(1f),
                           new Color(255, 230, 5, (int)alpha));

                // Exact equality means this only happens once the timer reports exactly 1.
                if (fadeScoreUp.TransitionPosition == 1f)
                {
                    isHit = false;
                    Points = 0;
                }
            }
        }
    }

    /// <summary>
    /// For ShieldGuy, Health counts hits taken, upward from 0. It also picks which of the four
    /// shield models is drawn, so the shield looks different after each hit.
    /// </summary>
    class ShieldGuy : Enemy
    {
        public bool showShield = true;
        ModelEntity[] shield = new ModelEntity[4];
        public int Health = 0;

        /// <summary>
        /// Calls base first so the shield speed range replaces the one Enemy picked. In live games
        /// the range is faster, 0.012 to 0.018.
        /// </summary>
        public override void LoadContent(ContentManager content)
        {
            base.LoadContent(content);

            avatar.currentType = EnemyAvatar.AnimationType.Walk;
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.HoldingRiotSheild, true);

            this.EnemyType = enemyType.Shield;

            for (int i = 0; i < shield.Length; i++)
            {
                shield[i] = new ModelEntity("Guns/Riot" + (i + 1));
                shield[i].LoadContent(content);
                shield[i].Position = new Vector3(0, 100, 0);
            }

            if (Main.isLiveGame)
            {
                Speed = GameHelper.RandomNumberBetween(0.012f, 0.018f);
            }
            else
                Speed = GameHelper.RandomNumberBetween(0.008f, 0.013f);

            OriginalSpeed = Speed;
        }

        /// <summary>
        /// Drops the shield and sets Health to 3. The next Hit then raises it to 4 with no shield,
        /// and the enemy faints.
        /// </summary>
        public override void Smash(GameTime gameTime)
        {
            showShield = false;
            Health = 3;
            base.Smash(gameTime);
        }

        /// <summary>
        /// The fade only restarts once the previous text has finished, so quick hits do not reset
        /// it midway. The fourth hit with the shield up takes the shield away and makes the enemy
        /// run at 0.7 × 4 = 2.8 times its original speed, for example 0.015 becomes 0.042. Health
        /// stays above 3, so the next hit makes it faint.
        /// </summary>
        public override void Hit()
        {
            Health++;

            HitPointsPosition = Position + new Vector3(0.2f, 0.9f, 0.0f);
            if(fadeScoreUp.TransitionPosition == 1f)
                fadeScoreUp.TransitionPosition = 0.0f;
            isHit = true;
            sfxHit.Pitch = GameHelper.RandomNumberBetween(0.4f, 0.5f);
            sfxHit.Play();

            if (Health > 3)
            {
                if (showShield == false)
                {
                    Health = 0;
                    avatar.PlayAnimation(EnemyAvatar.AnimationType.Faint);
                    avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Faint, false);
                    Speed = OriginalSpeed;
                    isDead = true;
                }
                else
                {
                    Speed = OriginalSpeed * 0.7f;
                    Speed *= 4;

                    avatar.PlayAnimation(EnemyAvatar.AnimationType.Run);
                    avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.RunArms, false);
                    showShield = false;
                }
            }
        }

        public override void Reset()
        {
            avatar.PlayAnimation(EnemyAvatar.AnimationType.Walk);
            avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.HoldingRiotSheild, true);

            showShield = true;
            if (Main.isLiveGame)
            {
                Speed = GameHelper.RandomNumberBetween(0.012f, 0.018f);
            }
            else
                Speed = GameHelper.RandomNumberBetween(0.008f, 0.013f);

            Health = 0;

            base.Reset();
        }

        /// <summary>
        /// The shield model is updated only while Health is below 4, because the array has just
        /// four entries.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            if (isDead || !isVisible)
                return;

            if(Health < 4)
                shield[Health].Update(gameTime);
        }

        /// <summary>
        /// The avatar is updated before drawing so its bones are current. The shield is attached to
        /// bone 42 and is only drawn while showShield is set.
        /// </summary>
        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            base.Draw(gameTime, spriteBatch);

            if (isDead || !isVisible)
                return;

            if (avatar.avatarRenderer.State == AvatarRendererState.Ready && showShield)
            {
                avatar.Update(gameTime);
                shield[Health].DrawModelAttachedToBone(avatar.bonesWorldSpace[42], 0);
            }
        }
    }
}
