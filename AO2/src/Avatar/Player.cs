using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using LGSE.Globals;
using LGSE.Helpers;
using AO2.Avatars;
using AO2.Enemies;
using AO2.Items;

namespace AO2.Avatar
{
    /// <summary>
    /// The gamer behind the fence: moves along it with the left stick and fires the right trigger
    /// straight down the field. A clip of ClipSize shots empties into a reload.
    /// </summary>
    class Player : Entity
    {
        public const int ClipSize = 8;
        const float FireInterval = 0.15f;
        const float MoveSpeed = 4f;
        const float MaxX = 2.8f;
        static readonly TimeSpan ReloadTime = TimeSpan.FromSeconds(1.5);

        /// <summary>
        /// Points for each hit, by enemyType (Walker, Runner, Cannon, Shield, Smoke).
        /// </summary>
        static readonly int[] hitPoints = { 10, 15, 25, 5, 20 };

        public int Score = 0;
        int shots = ClipSize;
        public bool isReloading = false;
        public FadeTimer reloadTimer = new FadeTimer();
        public PlayerAvatar avatar = new PlayerAvatar();
        float fireWait = 0;

        public Player()
        {
            Position = new Vector3(0, 0, -0.6f);
        }

        public override void LoadContent(ContentManager content)
        {
            avatar.LoadContent(content);
            SignedInGamer gamer = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value];
            if (gamer != null)
                avatar.GetGamersAvatar(gamer);
        }

        /// <summary>
        /// A fresh game: score nought, a full clip, back in the middle of the fence.
        /// </summary>
        public void Reset()
        {
            Score = 0;
            shots = ClipSize;
            isReloading = false;
            reloadTimer.TransitionPosition = 0;
            fireWait = 0;
            Position.X = 0;
        }

        /// <summary>
        /// Moves, reloads and fires at the enemies in play.
        /// </summary>
        public void Update(GameTime gameTime, List<Enemy> enemies)
        {
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            var pad = InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value];

            Position.X = MathHelper.Clamp(Position.X + pad.ThumbSticks.Left.X * MoveSpeed * dt, -MaxX, MaxX);

            if (isReloading)
            {
                reloadTimer.UpdateTransition(gameTime, ReloadTime, 1);
                if (reloadTimer.TransitionPosition == 1f)
                {
                    isReloading = false;
                    shots = ClipSize;
                }
            }

            fireWait -= dt;
            if (!isReloading && fireWait <= 0 && pad.Triggers.Right > 0.5f)
                Fire(enemies);

            avatar.Position = Position;
            avatar.Update(gameTime);
            base.Update(gameTime);
        }

        /// <summary>
        /// One shot down -Z from the player's X: the nearest live, visible enemy in line is hit and
        /// its points go to the score and to the enemy's pop-up. Returns the enemy hit, or null.
        /// </summary>
        public Enemy Fire(List<Enemy> enemies)
        {
            fireWait = FireInterval;
            Ray ray = new Ray(new Vector3(Position.X, 1.0f, Position.Z), -Vector3.UnitZ);
            Enemy target = null;
            float nearest = float.MaxValue;
            foreach (Enemy enemy in enemies)
            {
                float? distance = ray.Intersects(enemy.box);
                if (enemy.isVisible && !enemy.isDead && distance != null && distance.Value < nearest)
                {
                    nearest = distance.Value;
                    target = enemy;
                }
            }

            if (target != null)
            {
                target.Hit();
                int points = hitPoints[(int)target.EnemyType];
                Score += points;
                target.Points += points;
            }

            shots--;
            if (shots <= 0)
            {
                isReloading = true;
                reloadTimer.TransitionPosition = 0;
            }
            return target;
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            avatar.Draw(gameTime, spriteBatch);
        }
    }
}
