// Stand-in for the avatar keyframe library's data and content reader (CustomAvatarAnimation): a named
// animation of bone and expression keyframes, read from .xnb files.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>One bone's transform from Time on.</summary>
    public class Keyframe
    {
        public int Bone { get; }
        public TimeSpan Time { get; }
        public Matrix Transform { get; }

        public Keyframe(int bone, TimeSpan time, Matrix transform)
        {
            Bone = bone;
            Time = time;
            Transform = transform;
        }
    }

    /// <summary>The face from Time on.</summary>
    public class ExpressionKeyframe
    {
        public TimeSpan Time { get; }
        public AvatarExpression Expression { get; }

        public ExpressionKeyframe(TimeSpan time, AvatarExpression expression)
        {
            Time = time;
            Expression = expression;
        }
    }

    public class CustomAvatarAnimationData
    {
        public string Name { get; }
        public TimeSpan Length { get; }
        public List<Keyframe> Keyframes { get; }
        public List<ExpressionKeyframe> ExpressionKeyframes { get; }

        public CustomAvatarAnimationData(string name, TimeSpan length, List<Keyframe> keyframes, List<ExpressionKeyframe> expressionKeyframes)
        {
            Name = name;
            Length = length;
            Keyframes = keyframes;
            ExpressionKeyframes = expressionKeyframes;
        }
    }

    /// <summary>
    /// Reads: string Name; Int64 Length ticks; Int32 count of {Int32 Bone; Int64 Time ticks; 16 floats};
    /// Int32 count of {Int64 Time ticks; Int32 LeftEye, LeftEyebrow, Mouth, RightEye, RightEyebrow}.
    /// </summary>
    public class CustomAvatarAnimationReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            string name = input.ReadString();
            TimeSpan length = new TimeSpan(input.ReadInt64());
            int count = input.ReadInt32();
            var keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
            {
                keyframes.Add(new Keyframe(input.ReadInt32(), new TimeSpan(input.ReadInt64()), input.ReadMatrix()));
            }
            count = input.ReadInt32();
            var expressionKeyframes = new List<ExpressionKeyframe>(count);
            for (int i = 0; i < count; i++)
            {
                TimeSpan time = new TimeSpan(input.ReadInt64());
                AvatarExpression expression = new AvatarExpression
                {
                    LeftEye = (AvatarEye)input.ReadInt32(),
                    LeftEyebrow = (AvatarEyebrow)input.ReadInt32(),
                    Mouth = (AvatarMouth)input.ReadInt32(),
                    RightEye = (AvatarEye)input.ReadInt32(),
                    RightEyebrow = (AvatarEyebrow)input.ReadInt32()
                };
                expressionKeyframes.Add(new ExpressionKeyframe(time, expression));
            }
            return new CustomAvatarAnimationData(name, length, keyframes, expressionKeyframes);
        }
    }
}
