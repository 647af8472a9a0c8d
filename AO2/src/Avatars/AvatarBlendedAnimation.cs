using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace AO2.Avatars
{
    /// <summary>
    /// Plays one avatar animation; Play switches to another, blending from the pose shown at that
    /// moment into the new animation over the first quarter of a second of its own clock.
    /// </summary>
    class AvatarBlendedAnimation
    {
        static readonly TimeSpan BlendTime = TimeSpan.FromSeconds(0.25);

        IAvatarAnimation current;
        Matrix[] from = new Matrix[AvatarRenderer.BoneCount];
        Matrix[] blended = new Matrix[AvatarRenderer.BoneCount];
        ReadOnlyCollection<Matrix> boneTransforms;
        TimeSpan blendElapsed = BlendTime;

        public AvatarBlendedAnimation(IAvatarAnimation animation)
        {
            current = animation;
            boneTransforms = new ReadOnlyCollection<Matrix>(blended);
        }

        /// <summary>
        /// Starts the animation from its beginning, blending into it; playing the current one again
        /// changes nothing.
        /// </summary>
        public void Play(IAvatarAnimation animation)
        {
            if (animation == current)
                return;

            BoneTransforms.CopyTo(from, 0);
            current = animation;
            current.CurrentPosition = TimeSpan.Zero;
            blendElapsed = TimeSpan.Zero;
        }

        /// <summary>
        /// Advances the playing animation, and with its clock the blend.
        /// </summary>
        public void Update(TimeSpan elapsedTime, bool loop)
        {
            current.Update(elapsedTime, loop);
        }

        /// <summary>
        /// The bones' local transforms: the playing animation's, lerped from the earlier pose while
        /// the blend lasts. Once done the blend stays done, though a looping clock wraps.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms
        {
            get
            {
                if (blendElapsed < BlendTime && current.CurrentPosition > blendElapsed)
                    blendElapsed = current.CurrentPosition;
                ReadOnlyCollection<Matrix> to = current.BoneTransforms;
                float amount = Math.Min(1f, (float)(blendElapsed.TotalSeconds / BlendTime.TotalSeconds));
                for (int i = 0; i < blended.Length; i++)
                    blended[i] = Matrix.Lerp(from[i], to[i], amount);
                return boneTransforms;
            }
        }
    }
}
