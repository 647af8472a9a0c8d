/*
 * Shows an avatar as a game entity. It builds an avatar description at random, from a byte array
 * (which LoadAvatar can read from a file) or from a gamer profile, and keeps one renderer and one
 * standing animation for it. The avatar is drawn with a custom facial expression. LoadContent must
 * run before Update or Draw, because it creates the first description, renderer and animation
 * those methods use. Each Update places the renderer using the entity's scale, yaw, position and
 * the shared camera; once the renderer is ready, it advances the animation and picks new eye and
 * mouth shapes every 0.15 seconds. Every path that swaps the description disposes the old renderer
 * before creating a new one.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;

using LGSE.Helpers;
using AO2.Items;

namespace AO2.Avatars
{
    class BasicAvatar : Entity
    {
        AvatarDescription avatarDescription;
        AvatarRenderer avatarRenderer;
        AvatarAnimation avatarAnimation;
        /// <summary>
        /// Expression used on every Draw; UpdateMouth changes its eyes and mouth in place, and
        /// those values stay until the next change.
        /// </summary>
        AvatarExpression customExpression = new AvatarExpression();

        /// <summary>
        /// Never reads from a null description: if none exists yet it builds a random avatar first,
        /// which also replaces the renderer and animation.
        /// </summary>
        public byte[] AvatarDescitpion
        {
            get
            {
                if (avatarDescription != null)
                {
                    return avatarDescription.Description;
                }
                else
                {
                    LoadRandomAvatar();
                    return avatarDescription.Description;
                }
            }
        }

        public bool isTalking;
        /// <summary>
        /// Seconds since the last expression change; UpdateMouth sets it back to zero once it
        /// passes 0.15.
        /// </summary>
        float mouthRandom;
        public bool isEnabled = true;
        /// <summary>
        /// When false, UpdateMouth leaves the eyes as they are and changes only the mouth.
        /// </summary>
        public bool CustomEyes = true;

        public override void LoadContent(ContentManager content)
        {
            Load(content);
        }

        public override void LoadContent(Game game)
        {
            Load(game.Content);
        }

        /// <summary>
        /// The content manager is not used; loading only builds a random avatar.
        /// </summary>
        private void Load(ContentManager content)
        {
            LoadRandomAvatar();
        }

        /// <summary>
        /// After this the renderer is null, and Update and Draw dereference it, so isEnabled must
        /// be false until a new avatar is loaded.
        /// </summary>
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

            // Only this method creates the animation, so LoadAvatar and the gamer callback keep
            // the current one.
            avatarAnimation = new AvatarAnimation(AvatarAnimationPreset.Stand3);
        }

        public override void Update(GameTime gameTime)
        {
            if(!isEnabled){return;}

            // Scale is applied first, then a yaw from Rotation.Y alone with pitch and roll at
            // zero, then the translation to Position.
            avatarRenderer.World = Matrix.CreateScale(Scale) * Matrix.CreateFromYawPitchRoll(Rotation.Y, 0, 0) * Matrix.CreateTranslation(Position);
            avatarRenderer.Projection = Main.Camera.ProjectionMatrix;
            avatarRenderer.View = Main.Camera.ViewMatrix;

            // Advance the avatar animation simulation.
            if (avatarRenderer.State == AvatarRendererState.Ready)
            {
                // Animation and expression advance only after the renderer reports Ready, while
                // the world and camera matrices are refreshed every frame; the true argument makes
                // the preset loop.
                avatarAnimation.Update(gameTime.ElapsedGameTime, true);
                UpdateMouth(gameTime);
            }

            base.Update(gameTime);
        }

        public override void Draw(GameTime gameTime, SpriteBatch spriteBatch)
        {
            if (!isEnabled) { return; }

            // Draws the current bone pose with the custom expression instead of the animation's
            // own expression.
            avatarRenderer.Draw(avatarAnimation.BoneTransforms, customExpression);
            base.Draw(gameTime, spriteBatch);
        }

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

        public byte[] LoadAvatar(string filename)
        {
            if (System.IO.File.Exists(filename))
            {
                // Fixed 1021-byte buffer: each text line holds one byte value, slots with no line
                // stay zero, a line past the buffer end throws IndexOutOfRangeException and text
                // outside 0 to 255 makes Convert.ToByte throw; any exception reaches the caller
                // after the finally block closes the reader.
                byte[] Description = new byte[1021];
                System.IO.StreamReader reader = null;
                string curValue;
                try
                {
                    int i = 0;
                    reader = new System.IO.StreamReader(filename);
                    while ((curValue = reader.ReadLine()) != null)
                    {
                        Description[i] = Convert.ToByte(curValue);
                        i++;
                    }
                    return Description;
                }
                finally
                {
                    if (reader != null) reader.Close();
                }
            }
            else
            {
                // A missing file gives null rather than an empty array.
                return null;
            }
        }

        public void GetGamersAvatar(Gamer gamer)
        {
            // Starts an asynchronous fetch and LoadAvatarDescription receives the result, so the
            // avatar changes later, not when this returns.
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }

        public void GetGamersAvatar(SignedInGamer gamer)
        {
            AvatarDescription.BeginGetFromGamer(gamer, LoadAvatarDescription, null);
        }
        private void LoadAvatarDescription(IAsyncResult result)
        {
            AvatarDescription avatarDescription = AvatarDescription.EndGetFromGamer(result);
            // Nothing changes when the fetched description equals the current one.
            if (this.avatarDescription != avatarDescription)
            {
                this.avatarDescription = avatarDescription;
                if (this.avatarDescription.IsValid)
                {
                    // The previous renderer is disposed before it is replaced.
                    if (avatarRenderer != null)
                        avatarRenderer.Dispose();
                    avatarRenderer = new AvatarRenderer(this.avatarDescription, true);
                }
                else
                {
                    // An invalid profile avatar falls back to a random one.
                    LoadRandomAvatar();
                }
            }
        }


        public void UpdateMouth(GameTime gameTime)
        {
            mouthRandom += (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Leftover time beyond 0.15 seconds is dropped when the timer resets, so changes come
            // at most once per 0.15 seconds.
            if (mouthRandom > 0.15f)
            {
                mouthRandom = 0f;
                if (CustomEyes)
                {
                    // Next(40) gives 0 to 39, so the eyes blink on about one tick in 40 and
                    // otherwise show the Surprised shape.
                    int eyeRandom = LGSE.Helpers.GameHelper.Random.Next(40);
                    if (eyeRandom == 7) // Close Eyes
                    {
                        customExpression.LeftEye = AvatarEye.Blink;
                        customExpression.RightEye = AvatarEye.Blink;
                    }
                    else //Open Eyes
                    {
                        customExpression.LeftEye = AvatarEye.Surprised;
                        customExpression.RightEye = AvatarEye.Surprised;
                    }
                }
                // Next(7) gives 0 to 6, each mapped to one phonetic mouth shape; the roll is taken
                // even when not talking.
                int mouthRand = LGSE.Helpers.GameHelper.Random.Next(7);
                if (isTalking)
                {
                    if (mouthRand == 0)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticEe;
                    }
                    if (mouthRand == 1)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticAi;
                    }
                    if (mouthRand == 2)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticFv;
                    }
                    if (mouthRand == 3)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticL;
                    }
                    if (mouthRand == 4)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticW;
                    }
                    if (mouthRand == 5)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticDth;
                    }
                    if (mouthRand == 6)
                    {
                        customExpression.Mouth = AvatarMouth.PhoneticO;
                    }
                }
                else
                {
                    // Not talking sets a neutral mouth on each tick.
                    customExpression.Mouth = AvatarMouth.Neutral;
                }
            }
        }
    }
}
