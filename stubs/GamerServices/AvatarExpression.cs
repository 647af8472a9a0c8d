// Stand-in for XNA GamerServices' avatar types (the console's avatar service): an avatar's face
// and the animation interface that the players of avatar animations share.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarEye { Blink, Happy, Surprised }

    public enum AvatarEyebrow { }

    public enum AvatarMouth { Neutral, PhoneticAi, PhoneticDth, PhoneticEe, PhoneticFv, PhoneticL, PhoneticO, PhoneticW }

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
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }
}
