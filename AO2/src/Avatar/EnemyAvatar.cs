/*
 * Drives an enemy's avatar with two AvatarBlendedAnimation players, one per body half, each fed
 * from its own array of AvatarAnimation objects indexed by AnimationType. LoadContent must run
 * before Update or Draw, since it creates the players, the bone buffers and the renderer. Each
 * Update places the renderer from the entity's transform and the camera; once the renderer is
 * Ready, it advances both players, takes each bone's local transform from one half or the other,
 * and fills bonesWorldSpace through PlayerAvatar.BonesToWorldSpace. Draw renders the merged bones
 * array, which stays identity until the first ready frame.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using AO2.Avatars;
using AO2.Items;

namespace AO2.Avatar
{
    /// <summary>
    /// An enemy's avatar: one animation for the whole body and one laid over the upper body (the
    /// back's upper bone and everything under it), each switched with a short blend. Rotation.Y is
    /// in degrees.
    /// </summary>
    class EnemyAvatar : Entity
    {
        /// <summary>
        /// Each value is cast to an index into presets and both animation arrays, so the order here
        /// must match presets entry for entry.
        /// </summary>
        public enum AnimationType
        {
            Walk,
            Run,
            RunArms,
            Faint,
            Smash,
            CarryCannon,
            HoldingRiotSheild,
            idol,
            Throw,
        }

        /// <summary>
        /// The platform animation each AnimationType plays, in the enum's order.
        /// </summary>
        static readonly AvatarAnimationPreset[] presets =
        {
            AvatarAnimationPreset.Stand0,
            AvatarAnimationPreset.Stand1,
            AvatarAnimationPreset.Stand2,
            AvatarAnimationPreset.MaleSurprised,
            AvatarAnimationPreset.MaleAngry,
            AvatarAnimationPreset.Stand4,
            AvatarAnimationPreset.Stand5,
            AvatarAnimationPreset.MaleIdleLookAround,
            AvatarAnimationPreset.Wave,
        };

        public AvatarRenderer avatarRenderer;
        public List<Matrix> bonesWorldSpace;
        public AnimationType currentType = AnimationType.Walk;
        public AnimationType currentUpperBodyType = AnimationType.Walk;

        /// <summary>
        /// Sized from presets so every AnimationType has a slot in both arrays.
        /// </summary>
        AvatarAnimation[] lowerAnimations = new AvatarAnimation[presets.Length];
        AvatarAnimation[] upperAnimations = new AvatarAnimation[presets.Length];
        AvatarBlendedAnimation lower, upper;
        /// <summary>
        /// Passed to each player's Update every frame; only the Play methods change them.
        /// </summary>
        bool loopLower = true, loopUpper = true;
        /// <summary>
        /// Stays null until the renderer is first Ready, because the mask is built from its
        /// ParentBones.
        /// </summary>
        bool[] isUpperBody;
        /// <summary>
        /// Merged local transforms that Draw hands to the renderer.
        /// </summary>
        Matrix[] bones = new Matrix[AvatarRenderer.BoneCount];
        AvatarExpression expression = new AvatarExpression();

        public override void LoadContent(ContentManager content)
        {
            // Each half has its own players, so one animation on both halves is not advanced twice.
            for (int i = 0; i < presets.Length; i++)
            {
                lowerAnimations[i] = new AvatarAnimation(presets[i]);
                upperAnimations[i] = new AvatarAnimation(presets[i]);
            }
            lower = new AvatarBlendedAnimation(lowerAnimations[(int)AnimationType.Walk]);
            upper = new AvatarBlendedAnimation(upperAnimations[(int)AnimationType.Walk]);

            // Filled with identity so every bone index is present before the first ready frame.
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                bonesWorldSpace.Add(Matrix.Identity);
                bones[i] = Matrix.Identity;
            }

            // A random look stays in use until another description replaces it.
            LoadAvatar(AvatarDescription.CreateRandom());
        }

        /// <summary>
        /// Replaces the avatar with the one described, disposing the old renderer.
        /// </summary>
        public void LoadAvatar(AvatarDescription description)
        {
            if (avatarRenderer != null)
                avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(description, true);
        }

        public void GetGamersAvatar(Gamer gamer)
        {
            // Asynchronous: the renderer is replaced only when the callback runs, and the current
            // avatar is drawn until then.
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }

        private void LoadAvatarDescription(IAsyncResult result)
        {
            AvatarDescription description = AvatarDescription.EndGetFromGamer(result);
            // An invalid description falls back to a random avatar rather than leaving the old
            // one.
            LoadAvatar(description.IsValid ? description : AvatarDescription.CreateRandom());
        }

        /// <summary>
        /// Plays a whole-body animation; it loops unless it is the faint.
        /// </summary>
        public void PlayAnimation(AnimationType type)
        {
            // Only Faint is passed loop false; every other type loops.
            PlayAnimation(type, type != AnimationType.Faint);
        }

        public void PlayAnimation(AnimationType type, bool loop)
        {
            currentType = type;
            loopLower = loop;
            // Playing the type already playing does nothing, since AvatarBlendedAnimation.Play
            // returns early for the same animation.
            lower.Play(lowerAnimations[(int)type]);
        }

        public void PlayUpperBodyAnimation(AnimationType type, bool loop)
        {
            currentUpperBodyType = type;
            loopUpper = loop;
            upper.Play(upperAnimations[(int)type]);
        }

        public override void Update(GameTime gameTime)
        {
            // Scale, then yaw, then translation; Rotation.Y of 90 becomes π/2 radians.
            avatarRenderer.World = Matrix.CreateScale(Scale) * Matrix.CreateRotationY(MathHelper.ToRadians(Rotation.Y)) * Matrix.CreateTranslation(Position);
            avatarRenderer.Projection = Main.Camera.ProjectionMatrix;
            avatarRenderer.View = Main.Camera.ViewMatrix;

            // While the renderer is loading, neither player advances and bones keeps its last
            // values.
            if (avatarRenderer.State == AvatarRendererState.Ready)
            {
                lower.Update(gameTime.ElapsedGameTime, loopLower);
                upper.Update(gameTime.ElapsedGameTime, loopUpper);

                if (isUpperBody == null)
                {
                    isUpperBody = new bool[AvatarRenderer.BoneCount];
                    // Every bone influenced by BackUpper is marked, so its transform comes from
                    // the upper-body player.
                    foreach (int bone in PlayerAvatar.FindInfluencedBones(AvatarBone.BackUpper, avatarRenderer.ParentBones))
                        isUpperBody[bone] = true;
                }

                ReadOnlyCollection<Matrix> lowerBones = lower.BoneTransforms;
                ReadOnlyCollection<Matrix> upperBones = upper.BoneTransforms;
                for (int i = 0; i < bones.Length; i++)
                    bones[i] = isUpperBody[i] ? upperBones[i] : lowerBones[i];

                PlayerAvatar.BonesToWorldSpace(avatarRenderer, bones, bonesWorldSpace);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            avatarRenderer.Draw(bones, expression);
            base.Draw(gameTime, spriteBatch);
        }
    }
}
