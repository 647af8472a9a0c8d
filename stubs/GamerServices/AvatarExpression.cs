// Stand-in for XNA GamerServices' avatar types (the console's avatar service): an avatar's face
// and the animation interface that the players of avatar animations share.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarEye { Neutral, Angry, Blink, Confused, Happy, Laughing, Sad, Surprised }

    public enum AvatarEyebrow { Neutral, Angry, Confused, Happy, Sad, Surprised }

    public enum AvatarMouth { Neutral, Angry, Confused, Happy, Laughing, Sad, Surprised, PhoneticAi, PhoneticDth, PhoneticEe, PhoneticFv, PhoneticL, PhoneticO, PhoneticW }

    public struct AvatarExpression
    {
        public AvatarEye LeftEye;
        public AvatarEyebrow LeftEyebrow;
        public AvatarMouth Mouth;
        public AvatarEye RightEye;
        public AvatarEyebrow RightEyebrow;
    }

    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        TimeSpan CurrentPosition { get; set; }
        AvatarExpression Expression { get; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }
}
