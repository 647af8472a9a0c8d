/*
 * Drives one shared Gameplay frame by frame with a made-up game pad and clock, then checks
 * shooting, enemy kinds, the fence, waves, smoke, pausing and avatar blending through the objects'
 * public state. The constructor builds the game and loads content only for the first test, then
 * calls Start before every test. Tests therefore share the static game, gameplay and clock, but
 * each begins from a fresh Start. Pad writes the pad state the game reads, Step moves the running
 * clock on by one frame and updates, Run repeats Step, and Place takes an idle enemy from the pool
 * and puts it on the field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using LGSE.Globals;
using LGSE.Helpers;
using AO2.Avatars;
using AO2.Enemies;
using CustomAvatarAnimation;
using Xunit;

namespace AO2.Tests
{
    /// <summary>
    /// The game's rules through Gameplay, Player and the enemies, on the game's own graphics device
    /// and content (run under Xvfb).
    /// </summary>
    public class GameplayTests
    {
        /// <summary>
        /// Static because xUnit builds a new class instance for each test, so these keep one game
        /// and one loaded Gameplay for the whole class.
        /// </summary>
        static Main game;
        static Gameplay gameplay;
        /// <summary>
        /// Running game time; it only grows, so every Step hands out a total later than the one
        /// before, even across tests.
        /// </summary>
        static TimeSpan total;

        public GameplayTests()
        {
            // Only the first test to run builds the game, signs player one in and loads content;
            // later tests reuse all of them.
            if (game == null)
            {
                game = TestGame.Game;
                GameHelper.ControllingPlayer = PlayerIndex.One;
                Guide.ShowSignIn(1, false);
                gameplay = new Gameplay(game);
                gameplay.LoadContent();
            }
            GameHelper.ControllingPlayer = PlayerIndex.One;
            // Clears the pad before Start so a trigger or button left down by the previous test is
            // read neither as held nor as newly pressed.
            Pad(0, 0);
            gameplay.Start();
            // Cleared after Start so a later check of FadeToNewScene reflects only what the test
            // itself caused.
            Main.Fade.FadeToNewScene = false;
        }

        static void Pad(float trigger, Buttons buttons)
        {
            // The current state is shifted into the last one first, so the game can tell a newly
            // pressed button (down now, up before) from a held one; two Pad calls with the same
            // buttons make them held.
            InputState.LastGamePadStates[0] = InputState.CurrentGamePadStates[0];
            // Both sticks centred, left trigger 0, right trigger set to trigger (0 to 1).
            InputState.CurrentGamePadStates[0] = new GamePadState(Vector2.Zero, Vector2.Zero, 0, trigger, buttons);
        }

        static void Step(float dt = 1 / 60f)
        {
            // The total moves on before the update, so this frame's TotalGameTime and
            // ElapsedGameTime agree.
            total += TimeSpan.FromSeconds(dt);
            gameplay.Update(new GameTime(total, TimeSpan.FromSeconds(dt)));
        }

        static void Run(float seconds, float dt = 1 / 60f)
        {
            // Frame count is seconds / dt rounded: Run(0.2f) is 12 frames at 1/60 s and Run(16f,
            // 0.1f) is 160.
            for (int i = 0; i < Math.Round(seconds / dt); i++)
                Step(dt);
        }

        /// <summary>One frame with the button newly down, then released.</summary>
        static void Press(Buttons button)
        {
            // The button was up on the previous frame, so this Step sees it newly down; the
            // release is only written here and read on the next Step.
            Pad(0, button);
            Step();
            Pad(0, 0);
        }

        /// <summary>Puts a free enemy of the kind into play at (x, z), as a spawn does.</summary>
        static T Place<T>(float x, float z, Enemy.enemyType type = Enemy.enemyType.Walker) where T : Enemy
        {
            // First pooled enemy of type T not in play; for the base Enemy its kind must also
            // match, while subclasses are picked by type alone. First throws if none is free.
            T enemy = gameplay.enemies.OfType<T>().First(e => !e.isVisible && (typeof(T) != typeof(Enemy) || e.EnemyType == type));
            // Restart and then Reset are called, isHit is cleared, and the enemy is set on the
            // ground at Y 0 before it becomes visible, as a spawn does.
            enemy.Restart();
            enemy.Reset();
            enemy.isHit = false;
            enemy.Position = new Vector3(x, 0, z);
            enemy.isVisible = true;
            return enemy;
        }

        [Fact]
        public void Trigger_hits_the_nearest_enemy_in_line_once_and_scores_its_points()
        {
            // Near and far lie on the firing line x = 0; aside stands 2.4 units off it, a distance
            // a shot is expected to miss.
            Enemy near = Place<Enemy>(0, -10), far = Place<Enemy>(0, -20), aside = Place<Enemy>(2.4f, -5);
            // One frame with no trigger, so the placed enemies are updated before the first shot.
            Step();

            Pad(1, 0);
            Step();
            Assert.True(near.isDead);
            Assert.False(far.isDead);
            Assert.False(aside.isDead);
            // Score and the enemy's own Points both show 10, the walker's value.
            Assert.Equal(10, gameplay.player.Score);
            Assert.Equal(10, near.Points);

            // The dead one no longer stops shots: the next goes on to the far one.
            Run(0.2f);
            Assert.True(far.isDead);
            Assert.Equal(20, gameplay.player.Score);

            // After fainting the dead leave the field and go back to the far end.
            Pad(0, 0);
            Run(1.6f);
            Assert.False(near.isVisible);
            // The far end freed enemies are sent back to.
            Assert.Equal(-38.3f, near.Position.Z);
            Assert.True(aside.isVisible);

            // The finished pop-up, drawn once more, clears its points for the next hit.
            var batch = new SpriteBatch(game.GraphicsDevice);
            batch.Begin();
            near.Draw2D(new GameTime(), batch);
            batch.End();
            Assert.Equal(0, near.Points);
        }

        [Fact]
        public void Shield_guy_loses_his_shield_on_the_fourth_hit_and_falls_on_the_fifth()
        {
            ShieldGuy shieldGuy = Place<ShieldGuy>(0, -10);
            // Kept to check that the speed-up on losing the shield does not outlive this death.
            float originalSpeed = shieldGuy.OriginalSpeed;
            Step();
            // Fire returns the enemy it hit; the first three all strike the shield guy, who keeps
            // his shield.
            for (int i = 0; i < 3; i++)
                Assert.Same(shieldGuy, gameplay.player.Fire(gameplay.enemies));
            Assert.True(shieldGuy.showShield);
            Assert.False(shieldGuy.isDead);

            gameplay.player.Fire(gameplay.enemies);
            Assert.False(shieldGuy.showShield);
            Assert.False(shieldGuy.isDead);
            // Without the shield Speed is 2.8 times OriginalSpeed, compared to 5 decimal places.
            Assert.Equal(shieldGuy.OriginalSpeed * 2.8f, shieldGuy.Speed, 5);

            gameplay.player.Fire(gameplay.enemies);
            Assert.True(shieldGuy.isDead);
            // A shield guy's kill scores 25.
            Assert.Equal(25, gameplay.player.Score);
            Assert.Equal(25, shieldGuy.Points);
            // The broken shield's speed-up ends with that life.
            Assert.Equal(originalSpeed, shieldGuy.OriginalSpeed);
        }

        [Fact]
        public void Smashing_at_the_fence_wears_it_down_and_drops_the_shield_so_one_hit_kills()
        {
            // At z -1.5 the guy already stands at the fence and smashes it within the first
            // second.
            ShieldGuy shieldGuy = Place<ShieldGuy>(0, -1.5f);
            Run(1f);
            // After 60 frames of smashing, health sits near 96; the narrow range allows for float
            // drift.
            Assert.InRange(gameplay.FenceHealth, 95.9f, 96.1f);
            Assert.False(shieldGuy.showShield);

            Step();
            gameplay.player.Fire(gameplay.enemies);
            Assert.True(shieldGuy.isDead);

            // The dead do not smash.
            float health = gameplay.FenceHealth;
            Run(0.5f);
            Assert.Equal(health, gameplay.FenceHealth);
        }

        [Fact]
        public void Clip_of_eight_empties_into_a_reload_that_blocks_fire_until_done()
        {
            // Trigger held for 1.3 s (78 frames) fires through the clip of eight and starts a
            // reload.
            Pad(1, 0);
            Run(1.3f);
            Assert.True(gameplay.player.isReloading);

            Enemy walker = Place<Enemy>(0, -10);
            // 0.9 s later the reload still runs, and the walker placed mid-reload is untouched.
            Run(0.9f);
            Assert.True(gameplay.player.isReloading);
            Assert.False(walker.isDead);

            // 0.8 s more ends the reload, and the trigger, still held, fires and kills the walker.
            Run(0.8f);
            Assert.False(gameplay.player.isReloading);
            Assert.True(walker.isDead);
        }

        [Fact]
        public void Cannon_ball_rolls_at_exactly_ground_height_and_hits_the_fence()
        {
            CannonGuy cannonGuy = Place<CannonGuy>(0, -10);
            // Zero so the cannon guy shoots at once instead of after his usual wait.
            cannonGuy.TimeToShoot = 0;
            bool rolled = false;
            // Up to 300 frames (5 s), stopping as soon as the fence takes any damage.
            for (int i = 0; i < 300 && gameplay.FenceHealth == Gameplay.MaxFenceHealth; i++)
            {
                Step();
                // Exact comparison: on at least one frame the enabled ball must sit at Y 0.2
                // exactly, not merely near it.
                rolled |= cannonGuy.cannonBall.isEnabled && cannonGuy.cannonBall.Position.Y == 0.2f;
            }

            Assert.True(rolled);
            // One cannon ball costs the fence 10.
            Assert.Equal(Gameplay.MaxFenceHealth - 10, gameplay.FenceHealth);
            Assert.False(cannonGuy.cannonBall.isEnabled);
            Assert.False(cannonGuy.cannonBall.hasHitWall);
        }

        [Fact]
        public void Fallen_fence_records_the_score_and_wave_and_fades_to_the_menu_once()
        {
            // An earlier entry for the same gamertag (score 1, wave 2), so the fallen fence must
            // lift an existing personal best.
            Main.LeaderboardLive.Scoreboard.AddScore(Gamer.SignedInGamers[PlayerIndex.One].Gamertag, 1, 2);
            gameplay.player.Score = 987654;
            gameplay.Wave = 7;
            // Half a point of health; the walker at z -1.5 smashes it to zero within 0.5 s.
            gameplay.FenceHealth = 0.5f;
            Place<Enemy>(0, -1.5f);
            Run(0.5f);

            string gamertag = Gamer.SignedInGamers[PlayerIndex.One].Gamertag;
            var scoreboard = Main.LeaderboardLive.Scoreboard;
            Assert.Contains(scoreboard.LeaderboardScores, s => s.GamerTag == gamertag && s.Score == 987654 && s.Wave == 7);
            Assert.Contains(scoreboard.SessionBest, s => s.GamerTag == gamertag && s.Score == 987654);
            Assert.Equal(987654, scoreboard.PersonalBest.Score);
            Assert.Equal(7, scoreboard.PersonalBest.Wave);
            Assert.True(Main.Fade.FadeToNewScene);
            Assert.Equal(Main.GameState.ReturnToMenu, Main.Fade.nextScene);

            // Over is over: nothing more is fired, recorded or faded.
            Main.Fade.FadeToNewScene = false;
            Run(0.5f);
            Assert.False(Main.Fade.FadeToNewScene);
        }

        [Fact]
        public void Cleared_wave_brings_a_larger_one_with_the_next_enemy_kind()
        {
            // 160 frames of 0.1 s bring the whole first wave, six walkers, into play.
            Run(16f, 0.1f);
            var inPlay = gameplay.enemies.Where(e => e.isVisible).ToList();
            Assert.Equal(6, inPlay.Count);
            Assert.All(inPlay, e => Assert.Equal(Enemy.enemyType.Walker, e.EnemyType));
            Assert.Equal(1, gameplay.Wave);

            // Killing every enemy in play clears wave 1; within 2 s the wave moves on to 2 with
            // nothing visible yet.
            inPlay.ForEach(e => e.Hit());
            Run(2f, 0.1f);
            Assert.Equal(2, gameplay.Wave);
            Assert.DoesNotContain(gameplay.enemies, e => e.isVisible);

            Run(19f, 0.1f);
            inPlay = gameplay.enemies.Where(e => e.isVisible).ToList();
            Assert.Equal(8, inPlay.Count);
            // Eight enemies, walkers possibly mixed with runners, the kind listed next after them
            // in enemyType.
            Assert.All(inPlay, e => Assert.True(e.EnemyType <= Enemy.enemyType.Runner));
        }

        [Fact]
        public void Smoke_starts_where_the_thrown_grenade_comes_to_rest_and_clears_after_a_while()
        {
            // At z -14 the smoke guy is far enough out to throw; the loop gives him up to 600
            // frames (10 s).
            SmokeGuy smokeGuy = Place<SmokeGuy>(0, -14);
            for (int i = 0; i < 600 && !Main.isSmokeEnabled; i++)
                Step();

            Assert.True(Main.isSmokeEnabled);
            Assert.False(smokeGuy.grenade.bmoving);
            // Smoke begins exactly where the grenade stopped, nearer the player than the thrower
            // (Z above -14).
            Assert.Equal(smokeGuy.grenade.Position, Main.SmokeStartPosition);
            Assert.True(Main.SmokeStartPosition.Z > -14);

            Run(8.5f);
            Assert.False(Main.isSmokeEnabled);
        }

        [Fact]
        public void Start_pauses_everything_and_restart_begins_a_fresh_game()
        {
            Enemy walker = Place<Enemy>(0, -10);
            gameplay.player.Score = 50;
            gameplay.FenceHealth = 20;
            // Start newly down pauses, and from then on updates leave the walker where it stood.
            Press(Buttons.Start);
            float z = walker.Position.Z;
            Run(1f);
            Assert.Equal(z, walker.Position.Z);

            // Down moves the pause selection onto restart and A picks it, resetting score, fence
            // and enemies.
            Press(Buttons.DPadDown);
            Press(Buttons.A);
            Assert.Equal(0, gameplay.player.Score);
            Assert.Equal(Gameplay.MaxFenceHealth, gameplay.FenceHealth);
            Assert.False(walker.isVisible);

            // And it runs again.
            Enemy again = Place<Enemy>(0, -10);
            Run(0.5f);
            // Z rising from -10 shows enemies walk toward the player again after the restart.
            Assert.True(again.Position.Z > -10);
        }

        /// <summary>
        /// PlayerAvatar advances only the animation itself, so the blend follows the new animation's
        /// own clock: part-way it lies between the poses, then it stays on the new one, wraps and all.
        /// </summary>
        [Fact]
        public void Blend_into_a_new_animation_runs_on_its_clock_and_stays_done()
        {
            // Bone 0 raised by one unit, so the blend can be read off the translation's Y alone.
            Matrix raised = Matrix.CreateTranslation(0, 1, 0);
            var still = new CustomAvatarAnimationPlayer("Still", TimeSpan.FromSeconds(1), new List<Keyframe>(), new List<ExpressionKeyframe>());
            var moved = new CustomAvatarAnimationPlayer("Moved", TimeSpan.FromSeconds(1),
                new List<Keyframe> { new Keyframe(0, TimeSpan.Zero, raised) }, new List<ExpressionKeyframe>());
            var blended = new AvatarBlendedAnimation(still);

            blended.Play(moved);
            // 0.1 s into the new clip, Y lies between 0.3 and 0.5, partway from the old pose to
            // raised.
            moved.Update(TimeSpan.FromSeconds(0.1), true);
            Assert.InRange(blended.BoneTransforms[0].Translation.Y, 0.3f, 0.5f);
            // By 0.3 s the blend is over and bone 0 equals raised exactly.
            moved.Update(TimeSpan.FromSeconds(0.2), true);
            Assert.Equal(raised, blended.BoneTransforms[0]);
            // 0.8 s more carries the 1 s clip past its end (1.1 s) with looping on; the blend must
            // not come back on the wrap.
            moved.Update(TimeSpan.FromSeconds(0.8), true);
            Assert.Equal(raised, blended.BoneTransforms[0]);
        }
    }
}
