/*
 * Drives a player-controlled avatar entity: it builds an avatar renderer from a random, saved or
 * gamer-profile description, loads three strafe and faint animations, and draws the avatar with a
 * changing facial expression. Load must run before Update or Draw, because it fills the animation
 * array and the bone list they use. Each Update places the renderer in the world from the entity's
 * scale, yaw and position. It then picks the leg animation from the controlling pad's left
 * thumbstick and, once the renderer is ready, refreshes world-space bone matrices and the eye and
 * mouth expression. Draw hands the blended bone transforms and that expression to the renderer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using AO2.Items;
using LGSE.Helpers;
using LGSE.Globals;

namespace AO2.Avatars
{
    class PlayerAvatar : Entity
    {
        AvatarDescription avatarDescription;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        /// <summary>
        /// Creates a random avatar on first read, so callers always get description bytes even
        /// before Load or any gamer lookup.
        /// </summary>
        public byte[] AvatarDescitpion
        {
            get
            {
                if (avatarDescription == null)
                {
                    LoadRandomAvatar();
                }
                return avatarDescription.Description;
            }
        }
        AvatarBlendedAnimation blended;

        /// <summary>
        /// Indexed by the AnimationType value cast to int; only StrafeLeft, StrafeRight and Faint
        /// (0 to 2) have entries, so Shoot must not be used as an index.
        /// </summary>
        protected IAvatarAnimation[] animations;
        /// <summary>
        /// One world-space matrix per avatar bone, rewritten each ready frame by BonesToWorldSpace.
        /// </summary>
        public List<Matrix> bonesWorldSpace;

        AvatarExpression customExpression = new AvatarExpression();

        public bool isEnabled = true;

        AnimationType legAnim;

        public enum AnimationType
        {
            StrafeLeft,
            StrafeRight,
            Faint,
            Shoot
        }

        public bool isTalking = false;
        public bool CustomEyes = true;

        public override void LoadContent(ContentManager content)
        {
            Load(content);
        }

        public override void LoadContent(Game game)
        {
            Load(game.Content);
        }

        private void Load(ContentManager content)
        {
            LoadRandomAvatar();

            // The loads below place each animation at the index equal to its AnimationType value.
            animations = new IAvatarAnimation[3];

            CustomAvatarAnimation.CustomAvatarAnimationData StrafeL = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Animations/Strafe Left");
            animations[0] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(StrafeL.Name, StrafeL.Length, StrafeL.Keyframes, StrafeL.ExpressionKeyframes);

            CustomAvatarAnimation.CustomAvatarAnimationData StrafeR = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Animations/Strafe Right");
            animations[1] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(StrafeR.Name, StrafeR.Length, StrafeR.Keyframes, StrafeR.ExpressionKeyframes);

            CustomAvatarAnimation.CustomAvatarAnimationData Faint = content.Load<CustomAvatarAnimation.CustomAvatarAnimationData>("Animations/Faint");
            animations[2] = new CustomAvatarAnimation.CustomAvatarAnimationPlayer(Faint.Name, Faint.Length, Faint.Keyframes, Faint.ExpressionKeyframes);

            blended = new AvatarBlendedAnimation(animations[(int)AnimationType.StrafeLeft]);
            legAnim = AnimationType.StrafeLeft;

            // Filled with identity matrices so BonesToWorldSpace can assign by index without
            // growing the list.
            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            for (int i = 0; i < AvatarRenderer.BoneCount; i++)
            {
                bonesWorldSpace.Add(Matrix.Identity);
            }
        }

        public void ClearAvatar()
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.Dispose();
                avatarRenderer = null;
            }
        }

        public void LoadRandomAvatar()
        {
            avatarDescription = AvatarDescription.CreateRandom();
            if (avatarRenderer != null)
                avatarRenderer.Dispose();
            avatarRenderer = new AvatarRenderer(avatarDescription, true);
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.MaleIdleShiftWeight);
        }

        public override void Update(GameTime gameTime)
        {
            if (!isEnabled)
            {
                return;
            }

            // Only Rotation.Y is applied, so the avatar turns about the vertical axis and never
            // pitches or rolls. Scale comes first, then yaw, then translation.
            avatarRenderer.World = Matrix.CreateScale(Scale) * Matrix.CreateFromYawPitchRoll(Rotation.Y, 0f, 0f) * Matrix.CreateTranslation(Position);
            avatarRenderer.Projection = Main.Camera.ProjectionMatrix;
            avatarRenderer.View = Main.Camera.ViewMatrix;

            // Only the current leg animation is advanced, and with looping on.
            animations[(int)legAnim].Update(gameTime.ElapsedGameTime, true);

            
            // Bone data from the renderer is only read once it reports Ready, so bones and
            // expression stay unchanged while the avatar is still loading.
            if (avatarRenderer.State == AvatarRendererState.Ready)
            {
                BonesToWorldSpace(avatarRenderer, blended.BoneTransforms, bonesWorldSpace);
                UpdateMouth(gameTime);
            }

            // A dead zone of 0.1 on the left stick's X axis keeps leg animations from switching on
            // drift. Play is called on every frame the stick is held past the threshold, not only
            // when the direction changes.
            if (InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X > 0.1f)
            {
                blended.Play(animations[(int)AnimationType.StrafeRight]);
                legAnim = AnimationType.StrafeRight;
            } if (InputState.CurrentGamePadStates[(int)GameHelper.ControllingPlayer.Value].ThumbSticks.Left.X < -0.1f)
            {
                legAnim = AnimationType.StrafeLeft;
                blended.Play(animations[(int)AnimationType.StrafeLeft]);
            }
            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (isEnabled)
            {
                avatarRenderer.Draw(blended.BoneTransforms, customExpression);
                base.Draw(gameTime, spriteBatch);
            }
        }

        /// <summary>
        /// Swaps in a description built from raw bytes, disposing the previous renderer first. The
        /// current avatarAnimation is kept.
        /// </summary>
        public void LoadAvatar(byte[] AvatarDescription)
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.Dispose();
                avatarRenderer = null;
            }

            avatarDescription = new AvatarDescription(AvatarDescription);
            avatarRenderer = new AvatarRenderer(avatarDescription, true);
        }

        /// <summary>
        /// Expects a text file with one decimal byte value per line, read into a 1021-byte buffer
        /// in order. Returns null when the file does not exist. Convert.ToByte throws on a line
        /// that is not a number from 0 to 255. The finally block closes the reader on both the
        /// normal path and an exception.
        /// </summary>
        public byte[] LoadAvatar(string filename)
        {
            string text;
            byte[] avatarDescription = new byte[1021];
            if (File.Exists(filename))
            {
                StreamReader reader = null;
                try
                {
                    int i = 0;
                    reader = new StreamReader(filename);
                    while ((text = reader.ReadLine()) != null)
                    {
                        avatarDescription[i] = Convert.ToByte(text);
                        i++;
                    }

                    return avatarDescription;
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }
            return null; 
        }

        public void GetGamersAvatar(Gamer gamer)
        {
            // Starts an asynchronous lookup; the avatar is replaced later, when
            // LoadAvatarDescription runs as the completion callback.
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }

        public void GetGamersAvatar(SignedInGamer gamer)
        {
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }

        private void LoadAvatarDescription(IAsyncResult result)
        {
            // Nothing changes if the returned description is the same as the current one.
            AvatarDescription newDescription = AvatarDescription.EndGetFromGamer(result);

            if (avatarDescription != newDescription)
            {
                avatarDescription = newDescription;

                if (avatarDescription.IsValid)
                {
                    // Use the new avatar to set up the avatar renderer.
                    if (avatarRenderer != null)
                        avatarRenderer.Dispose();
                    avatarRenderer = new AvatarRenderer(avatarDescription, true);
                }
                else
                {
                    // Fall back on a random avatar if we are not signed in, or
                    // if the gamer does not have an Avatar set up.
                    LoadRandomAvatar();
                }
            }
        }

        /// <summary>
        /// Seconds gathered since the face was last re-rolled.
        /// </summary>
        float mouthRandom;

        /// <summary>
        /// Re-rolls the face once more than 0.15 seconds have gathered, for example on about the
        /// tenth frame at 60 frames per second. The counter resets to zero, dropping any leftover
        /// time.
        /// </summary>
        public void UpdateMouth(GameTime gameTime)
        {
            mouthRandom += (float)gameTime.ElapsedGameTime.TotalSeconds;
            if (mouthRandom > 0.15f)
            {
                mouthRandom = 0;
                int roll;
                // With CustomEyes on, each re-roll blinks with a 1 in 40 chance (roll equal to 7)
                // and otherwise shows happy eyes.
                if (CustomEyes)
                {
                    roll = GameHelper.Random.Next(40);
                    if (roll == 7)
                    {
                        customExpression.LeftEye = AvatarEye.Blink;
                        customExpression.RightEye = AvatarEye.Blink;
                    }
                    else
                    {
                        customExpression.LeftEye = AvatarEye.Happy;
                        customExpression.RightEye = AvatarEye.Happy;
                    }
                }
                // Next(7) yields 0 to 6, so while talking each of the seven phonetic mouth shapes
                // is equally likely. When not talking the mouth returns to neutral.
                roll = GameHelper.Random.Next(7);
                if (isTalking)
                {
                    if (roll == 0)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticEe;
                    }
                    if (roll == 1)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticAi;
                    }
                    if (roll == 2)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticFv;
                    }
                    if (roll == 3)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticL;
                    }
                    if (roll == 4)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticW;
                    }
                    if (roll == 5)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticDth;
                    }
                    if (roll == 6)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticO;
                    }
                }
                else
                {
                    customExpression.Mouth = AvatarMouth.Neutral;
                }
            }
        }

        /// <summary>
        /// Each bone's world matrix is its animated transform, times its bind pose, times its
        /// parent's world matrix, and a root bone with parent -1 uses the renderer's World. The
        /// single forward pass needs every parent index to come before its child, so the parent's
        /// entry is already up to date when the child reads it.
        /// </summary>
        internal static void BonesToWorldSpace(AvatarRenderer renderer, IList<Matrix> bones, List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<int> parentBones = renderer.ParentBones;

            for (int bone = 0; bone < AvatarRenderer.BoneCount; bone++)
            {
                Matrix parent = parentBones[bone] != -1 ? boneToUpdate[parentBones[bone]] : renderer.World;

                boneToUpdate[bone] = Matrix.Multiply(
                    Matrix.Multiply(bones[bone], bindPose[bone]),
                    parent
                    );
            }
        }

        /// <summary>
        /// Returns the given bone plus all of its descendants. The scan relies on the same
        /// parent-before-child ordering: for bone 5, a later bone whose parent is 5 is added, and
        /// then any bone after that whose parent is that added bone. Bones before the given index
        /// are never checked.
        /// </summary>
        internal static List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            List<int> influenced = new List<int>();

            // Always include the specified bone.
            influenced.Add((int)avatarBone);

            // Include all child bones that will be influenced by the parent.
            for (int i = influenced[0] + 1; i < parentBones.Count; i++)
            {
                if (influenced.Contains(parentBones[i]))
                {
                    influenced.Add(i);
                }
            }

            return influenced;
        }
    }
}
