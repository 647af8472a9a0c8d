using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LGSE;
using LGSE.Globals;
using LGSE.Helpers;
using AO2.Avatar;
using AO2.Avatars;
using AO2.Billboards;
using AO2.Enemies;
using AO2.Items;
using AO2.Menu;
using AO2.Particles;

namespace AO2
{
    /// <summary>
    /// The game itself: waves of enemies walk from Z -38.3 to the fence at Z -1.5 and wear it down,
    /// the player shoots them from behind it, and the game is over when the fence falls.
    /// </summary>
    class Gameplay
    {
        public const float MaxFenceHealth = 100f;
        /// <summary>
        /// Fence damage a second from each enemy smashing it, and from each cannon ball.
        /// </summary>
        const float SmashDamage = 4f;
        const float CannonBallDamage = 10f;
        const float DeadTime = 1.5f;
        const float WavePause = 3f;
        const float SmokeTime = 8f;
        static readonly Vector3 CameraPosition = new Vector3(0, 1.5f, 3.5f);
        static readonly Vector3 CameraTarget = new Vector3(0, 0.6f, -12f);

        Game game;
        public bool isLoadingFinished = false;
        public Player player = new Player();
        public List<Enemy> enemies = new List<Enemy>();
        public int Wave;
        public float FenceHealth;
        /// <summary>
        /// Spawns left in this wave; the wave is cleared when none are left and no enemy is in play.
        /// </summary>
        int toSpawn;
        float[] deadTime;
        float spawnTime, bannerTime, smokeTime, smokeEmitTime;
        int lane, sentScore;
        bool hasEnded;

        ModelEntity fence = new ModelEntity("Scene/Fence");
        GrassBillboards grass;
        Smoke smoke;
        HUDReloading hudReloading = new HUDReloading();
        HUDLiveScore hudLiveScore = new HUDLiveScore();
        PauseScreen pauseScreen = new PauseScreen();
        SpriteFont largeFont, smallFont;
        Texture2D white;
        StringBuilder text = new StringBuilder();

        public Gameplay(Game game)
        {
            this.game = game;
        }

        /// <summary>
        /// Loads the scene, the HUD and every enemy the waves draw on; enemies wear the friends'
        /// avatars where there are some.
        /// </summary>
        public void LoadContent()
        {
            ContentManager content = game.Content;

            for (int i = 0; i < 8; i++) { enemies.Add(new Enemy()); }
            for (int i = 0; i < 6; i++) { enemies.Add(new Enemy { EnemyType = Enemy.enemyType.Runner }); }
            for (int i = 0; i < 4; i++) { enemies.Add(new CannonGuy()); }
            for (int i = 0; i < 4; i++) { enemies.Add(new ShieldGuy()); }
            for (int i = 0; i < 3; i++) { enemies.Add(new SmokeGuy()); }
            deadTime = new float[enemies.Count];

            for (int i = 0; i < enemies.Count; i++)
            {
                Enemy enemy = enemies[i];
                enemy.LoadContent(content);
                FriendsAvatars friend = Main.FriendsAvatarDescriptions[i % Main.FriendsAvatarDescriptions.Length];
                if (friend != null && friend.friendsAvatars != null)
                    enemy.avatar.LoadAvatar(friend.friendsAvatars);
                if (enemy.EnemyType == Enemy.enemyType.Runner)
                {
                    enemy.Speed *= 2;
                    enemy.OriginalSpeed = enemy.Speed;
                }
            }

            player.LoadContent(content);
            fence.LoadContent(content);
            fence.Position = new Vector3(0, 0, -1.2f);
            grass = new GrassBillboards(content, content.Load<Texture2D>("Scene/Grass"), new Vector2(1, 1), new Vector3[27]);
            smoke = new Smoke(game, content);
            smoke.Initialize();

            hudReloading.LoadContent(content);
            hudLiveScore.LoadContent(content);
            pauseScreen.LoadContent(content);
            pauseScreen.Clicked += pauseScreen_Clicked;
            largeFont = content.Load<SpriteFont>("Fonts/GameFontLarge");
            smallFont = content.Load<SpriteFont>("Fonts/ScoreboardSmall");
            white = content.Load<Texture2D>("Menu/White");

            isLoadingFinished = true;
        }

        /// <summary>
        /// A fresh game: wave 1, score 0, the fence whole, no enemy in play, and the camera moving
        /// from where it is to look down the field.
        /// </summary>
        public void Start()
        {
            Wave = 1;
            toSpawn = WaveSize(Wave);
            spawnTime = bannerTime = WavePause;
            FenceHealth = MaxFenceHealth;
            hasEnded = false;
            sentScore = 0;
            player.Reset();
            foreach (Enemy enemy in enemies)
            {
                enemy.Restart();
                enemy.Reset();
                enemy.isVisible = false;
            }
            Array.Clear(deadTime);
            Main.isSmokeEnabled = false;
            smokeTime = 0;
            pauseScreen.Reset();

            // Turning half round goes by a side look, since a lerp between opposite looks passes
            // through nought.
            Vector3 look = Vector3.Normalize(CameraPosition - CameraTarget);
            Vector3 midLook = Vector3.Dot(Main.Camera.Look, look) < 0 ? Vector3.UnitX : Vector3.Normalize(Main.Camera.Look + look);
            Main.Camera.Animation.Clear();
            Main.Camera.Animation.Add(1f, AnimCurve.SlowStart, Main.Camera.Position, (Main.Camera.Position + CameraPosition) / 2, Main.Camera.Look, midLook);
            Main.Camera.Animation.Add(1f, AnimCurve.SlowEnd, CameraPosition, look);
            Main.Camera.Animation.Reset();
        }

        static int WaveSize(int wave)
        {
            return 4 + 2 * wave;
        }

        void pauseScreen_Clicked(object sender, int index)
        {
            switch (index)
            {
                case 0:
                    pauseScreen.Reset();
                    break;
                case 1:
                    Start();
                    break;
                case 2:
                    hasEnded = true;
                    Main.Fade.FadeTo(Main.GameState.ReturnToMenu, 0.5f);
                    break;
            }
        }

        public void Update(GameTime gameTime)
        {
            if (hasEnded)
                return;
            if (pauseScreen.isPaused)
            {
                pauseScreen.Update(gameTime);
                return;
            }
            if (InputState.IsNewButtonPress(Buttons.Start, GameHelper.ControllingPlayer))
            {
                pauseScreen.isPaused = true;
                return;
            }

            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            player.Update(gameTime, enemies);
            UpdateEnemies(gameTime, dt);
            UpdateWave(dt);

            // The grenade's rest position (set by SmokeGrenade) gives off smoke for a while.
            if (Main.isSmokeEnabled)
            {
                smokeTime += dt;
                smokeEmitTime -= dt;
                if (smokeEmitTime <= 0)
                {
                    smokeEmitTime = 0.4f;
                    smoke.AddParticle(Main.SmokeStartPosition, Vector3.Zero);
                }
                if (smokeTime > SmokeTime)
                {
                    Main.isSmokeEnabled = false;
                    smokeTime = 0;
                }
            }
            smoke.Update(gameTime);
            grass.Update(gameTime);
            fence.Update(gameTime);

            if (Main.isLiveGame && player.Score != sentScore)
            {
                sentScore = player.Score;
                Main.Live.SendMyNewScore(Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value], player.Score, Wave);
            }

            if (FenceHealth <= 0)
                GameOver();
        }

        /// <summary>
        /// Enemies at the fence smash it, cannon balls that reach it hit it, and the dead leave the
        /// field once they have fainted (a cannon guy not before its ball is done).
        /// </summary>
        void UpdateEnemies(GameTime gameTime, float dt)
        {
            for (int i = 0; i < enemies.Count; i++)
            {
                Enemy enemy = enemies[i];
                enemy.Update(gameTime);

                CannonGuy cannonGuy = enemy as CannonGuy;
                if (cannonGuy != null && cannonGuy.cannonBall.hasHitWall)
                {
                    cannonGuy.cannonBall.hasHitWall = false;
                    cannonGuy.HitWall();
                    FenceHealth -= CannonBallDamage;
                }

                if (!enemy.isVisible)
                    continue;
                if (enemy.isDead)
                {
                    deadTime[i] += dt;
                    if (deadTime[i] > DeadTime && enemy.AutoDie)
                    {
                        deadTime[i] = 0;
                        enemy.KillPlayer();
                    }
                }
                else if (enemy.Position.Z >= -1.5f)
                {
                    enemy.Smash(gameTime);
                    FenceHealth -= SmashDamage * dt;
                }
            }
        }

        /// <summary>
        /// Spawns the wave's enemies one by one from those not in play, wave n drawing on the first n
        /// enemy types; a cleared wave brings a larger one.
        /// </summary>
        void UpdateWave(float dt)
        {
            bannerTime -= dt;
            spawnTime -= dt;
            if (toSpawn > 0 && spawnTime <= 0)
            {
                List<Enemy> free = enemies.FindAll(e => !e.isVisible && (int)e.EnemyType < Wave);
                if (free.Count > 0)
                {
                    Spawn(free[GameHelper.Random.Next(free.Count)]);
                    toSpawn--;
                    spawnTime = Math.Max(0.5f, 2.5f - 0.2f * Wave);
                }
            }
            else if (toSpawn == 0 && !enemies.Exists(e => e.isVisible))
            {
                Wave++;
                toSpawn = WaveSize(Wave);
                spawnTime = bannerTime = WavePause;
            }
        }

        void Spawn(Enemy enemy)
        {
            enemy.Restart();
            enemy.Reset();
            // The pop-up of its last life is over.
            enemy.isHit = false;
            // Seven lanes across the field, taken three apart so neighbours spread out.
            lane = (lane + 3) % 7;
            enemy.Position.X = -2.4f + 0.8f * lane;
            enemy.isVisible = true;
            if (enemy.EnemyType == Enemy.enemyType.Walker)
            {
                enemy.avatar.PlayAnimation(EnemyAvatar.AnimationType.Walk);
                enemy.avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.Walk, true);
            }
            else if (enemy.EnemyType == Enemy.enemyType.Runner)
            {
                enemy.avatar.PlayAnimation(EnemyAvatar.AnimationType.Run);
                enemy.avatar.PlayUpperBodyAnimation(EnemyAvatar.AnimationType.RunArms, true);
            }
        }

        /// <summary>
        /// The fence has fallen: the score goes to the scoreboard (and to the other gamer in a live
        /// game), and the game fades back to the menu.
        /// </summary>
        void GameOver()
        {
            hasEnded = true;
            FenceHealth = 0;
            SignedInGamer gamer = Gamer.SignedInGamers[GameHelper.ControllingPlayer.Value];
            Main.LeaderboardLive.Scoreboard.AddScore(gamer.Gamertag, player.Score, Wave);
            Main.LeaderboardLive.Scoreboard.AddSessionScore(gamer.Gamertag, player.Score, Wave);
            if (Main.isLiveGame)
                Main.Live.SendMyNewScore(gamer, player.Score, Wave);
            Main.Fade.FadeTo(Main.GameState.ReturnToMenu, 1f);
        }

        public void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            GameHelper.Enable3DDrawing(Main.Graphics.GraphicsDevice);
            grass.Draw(Main.Camera.ViewMatrix, Main.Camera.ProjectionMatrix);
            fence.Draw(gameTime, spriteBatch);
            foreach (Enemy enemy in enemies)
                enemy.Draw(gameTime, spriteBatch);
            player.Draw(gameTime, spriteBatch);
            smoke.SetCamera(Main.Camera.ViewMatrix, Main.Camera.ProjectionMatrix);
            smoke.Draw(gameTime);

            spriteBatch.Begin();
            foreach (Enemy enemy in enemies)
                enemy.Draw2D(gameTime, spriteBatch);

            text.Remove(0, text.Length);
            text.Append("Score ");
            text.AppendWithoutGarbage(player.Score);
            DrawText(spriteBatch, largeFont, text, new Vector2(80, 40));

            text.Remove(0, text.Length);
            text.Append("Wave ");
            text.AppendWithoutGarbage(Wave);
            DrawText(spriteBatch, smallFont, text, new Vector2(80, 40 + largeFont.LineSpacing));
            if (bannerTime > 0)
                DrawText(spriteBatch, largeFont, text, new Vector2(640 - largeFont.MeasureString(text).X / 2, 300));

            text.Remove(0, text.Length);
            text.Append("Fence");
            DrawText(spriteBatch, smallFont, text, new Vector2(80, 620));
            spriteBatch.Draw(white, new Rectangle(80, 650, 300, 20), Color.Black * 0.6f);
            spriteBatch.Draw(white, new Rectangle(80, 650, (int)(300 * FenceHealth / MaxFenceHealth), 20), Color.Lerp(Color.Red, Color.LimeGreen, FenceHealth / MaxFenceHealth));

            hudReloading.Draw(gameTime, spriteBatch, player);
            if (Main.isLiveGame && Main.Live.NetworkSession != null && Main.Live.NetworkSession.RemoteGamers.Count > 0)
                hudLiveScore.Draw(gameTime, spriteBatch, player);
            pauseScreen.Draw(gameTime, spriteBatch);
            spriteBatch.End();
        }

        static void DrawText(SpriteBatch spriteBatch, SpriteFont font, StringBuilder text, Vector2 position)
        {
            spriteBatch.DrawString(font, text, position + new Vector2(2), Color.Black);
            spriteBatch.DrawString(font, text, position, Color.White);
        }
    }
}
