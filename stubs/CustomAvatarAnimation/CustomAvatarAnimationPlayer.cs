// Stand-in for the avatar keyframe library's player (CustomAvatarAnimation): plays bone and expression
// keyframes as an IAvatarAnimation over the avatar's 71 bones.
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
        readonly List<ExpressionKeyframe> expressionKeyframes;
        readonly Matrix[] boneTransforms = new Matrix[BoneCount];
        TimeSpan currentPosition;
        int nextKeyframe, nextExpressionKeyframe;
        AvatarExpression expression;

        public string Name { get; }
        public TimeSpan Length { get; }
        public ReadOnlyCollection<Matrix> BoneTransforms { get; }
        public AvatarExpression Expression => expression;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            Name = name;
            Length = length;
            this.keyframes = keyframes;
            this.expressionKeyframes = expressionKeyframes;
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
            expression = new AvatarExpression();
            nextKeyframe = nextExpressionKeyframe = 0;
        }

        void Apply()
        {
            for (; nextKeyframe < keyframes.Count && keyframes[nextKeyframe].Time <= currentPosition; nextKeyframe++)
            {
                boneTransforms[keyframes[nextKeyframe].Bone] = keyframes[nextKeyframe].Transform;
            }
            for (; nextExpressionKeyframe < expressionKeyframes.Count && expressionKeyframes[nextExpressionKeyframe].Time <= currentPosition; nextExpressionKeyframe++)
            {
                expression = expressionKeyframes[nextExpressionKeyframe].Expression;
            }
        }
    }
}
