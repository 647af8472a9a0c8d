// Stand-in for the avatar keyframe library's player (CustomAvatarAnimation): plays the bone keyframes
// as an IAvatarAnimation over the avatar's 71 bones.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>Each bone holds its latest keyframe at or before the position (identity before any); keyframes in time order.</summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        const int BoneCount = 71;

        readonly List<Keyframe> keyframes;
        readonly Matrix[] boneTransforms = new Matrix[BoneCount];
        TimeSpan currentPosition;
        int nextKeyframe;

        public TimeSpan Length { get; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; }

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            Length = length;
            this.keyframes = keyframes;
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
            Restart();
            Apply();
        }

        /// <summary>Moving back replays the keyframes from the start.</summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                if (value < currentPosition) { Restart(); }
                currentPosition = value;
                Apply();
            }
        }

        /// <summary>Advances; past the end it wraps when looping, else holds at the end.</summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = currentPosition + elapsedAnimationTime;
            if (position >= Length)
            {
                position = loop && Length > TimeSpan.Zero ? TimeSpan.FromTicks(position.Ticks % Length.Ticks) : Length;
            }
            CurrentPosition = position;
        }

        void Restart()
        {
            for (int i = 0; i < BoneCount; i++) { boneTransforms[i] = Matrix.Identity; }
            nextKeyframe = 0;
        }

        void Apply()
        {
            for (; nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= currentPosition; nextKeyframe++)
            {
                boneTransforms[keyframes[nextKeyframe].Bone] = keyframes[nextKeyframe].Transform;
            }
        }
    }
}
