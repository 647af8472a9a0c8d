// Stand-in for XNA GamerServices' avatars (the console's avatar service): descriptions, a skeleton
// renderer that draws nothing, and preset animations.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class AvatarDescription
    {
        const int Size = 1021;
        readonly byte[] description;

        public AvatarDescription(byte[] data)
        {
            description = (byte[])data.Clone();
        }

        public byte[] Description => (byte[])description.Clone();
        public bool IsValid => description.Length == Size;

        public static AvatarDescription CreateRandom()
        {
            byte[] data = new byte[Size];
            Random.Shared.NextBytes(data);
            return new AvatarDescription(data);
        }

        /// <summary>Fetches the gamer's avatar on a worker thread; the callback runs when it is done.</summary>
        public static IAsyncResult BeginGetFromGamer(Gamer gamer, AsyncCallback callback, object state)
        {
            string gamertag = gamer.Gamertag;
            Task<AvatarDescription> task = Task.Factory.StartNew(_ => FromGamertag(gamertag), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public static AvatarDescription EndGetFromGamer(IAsyncResult result) => ((Task<AvatarDescription>)result).Result;

        /// <summary>The same bytes for the same gamertag on every machine: SHA-256 blocks of the gamertag.</summary>
        static AvatarDescription FromGamertag(string gamertag)
        {
            byte[] data = Enumerable.Range(0, (Size + 31) / 32)
                .SelectMany(i => SHA256.HashData(Encoding.UTF8.GetBytes(gamertag + "/" + i)))
                .Take(Size).ToArray();
            return new AvatarDescription(data);
        }
    }

    public enum AvatarRendererState { Ready, Unavailable }

    /// <summary>The skeleton's named bones, by their index in it.</summary>
    public enum AvatarBone { BackUpper = 4 }

    /// <summary>A renderer stand-in: keeps the matrices and the skeleton, draws nothing.</summary>
    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        // 0-20 body (4 the upper back), 21-36 face on the head, then the hands level by level: the five
        // fingers and the special bone of the right hand, then the left (37-48), their second joints
        // and the prop bones (49-60), the fingers' third joints (61-70).
        static readonly int[] parents =
        {
            -1, 0, 1, 1, 1, 2, 3, 4, 4, 4, 5, 6, 7, 8, 9, 10, 11, 13, 14, 17, 18,
            12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12, 12,
            20, 20, 20, 20, 20, 20, 19, 19, 19, 19, 19, 19,
            37, 38, 39, 40, 41, 42, 43, 44, 45, 46, 47, 48,
            49, 50, 51, 52, 53, 55, 56, 57, 58, 59
        };

        static readonly Vector3[] body =
        {
            Vector3.Zero, new Vector3(0, 0.75f, 0), new Vector3(0.1f, -0.05f, 0), new Vector3(-0.1f, -0.05f, 0),
            new Vector3(0, 0.25f, 0), new Vector3(0, -0.35f, 0), new Vector3(0, -0.35f, 0), new Vector3(0, 0.3f, 0),
            new Vector3(0.05f, 0.25f, 0), new Vector3(-0.05f, 0.25f, 0), new Vector3(0, -0.3f, 0), new Vector3(0, -0.3f, 0),
            new Vector3(0, 0.1f, 0), new Vector3(0.12f, 0, 0), new Vector3(-0.12f, 0, 0), new Vector3(0, -0.05f, 0.1f),
            new Vector3(0, -0.05f, 0.1f), new Vector3(0, -0.25f, 0), new Vector3(0, -0.25f, 0), new Vector3(0, -0.22f, 0),
            new Vector3(0, -0.22f, 0)
        };

        static readonly ReadOnlyCollection<int> parentBones = Array.AsReadOnly(parents);
        static readonly ReadOnlyCollection<Matrix> bindPose = Array.AsReadOnly(Enumerable.Range(0, BoneCount)
            .Select(i => Matrix.CreateTranslation(i < body.Length ? body[i] : i < 37 ? new Vector3(0, 0.1f, 0.1f) : new Vector3(0, -0.04f, 0)))
            .ToArray());

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
            State = avatarDescription.IsValid ? AvatarRendererState.Ready : AvatarRendererState.Unavailable;
        }

        public Matrix World { get; set; } = Matrix.Identity;
        public Matrix View { get; set; } = Matrix.Identity;
        public Matrix Projection { get; set; } = Matrix.Identity;
        public AvatarRendererState State { get; private set; }

        /// <summary>Each bone's transform relative to its parent.</summary>
        public ReadOnlyCollection<Matrix> BindPose => bindPose;
        public ReadOnlyCollection<int> ParentBones => parentBones;

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        public void Dispose() => State = AvatarRendererState.Unavailable;
    }

    public enum AvatarAnimationPreset
    {
        Stand0, Stand1, Stand2, Stand3, Stand4, Stand5, Wave, MaleIdleLookAround, MaleIdleShiftWeight, MaleAngry,
        MaleSurprised
    }

    /// <summary>A preset played as a gentle sway of the upper back over its length.</summary>
    public class AvatarAnimation : IAvatarAnimation
    {
        readonly Matrix[] bones = Enumerable.Repeat(Matrix.Identity, AvatarRenderer.BoneCount).ToArray();
        TimeSpan position;

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
            BoneTransforms = Array.AsReadOnly(bones);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; }
        public TimeSpan Length { get; } = TimeSpan.FromSeconds(3);

        public TimeSpan CurrentPosition
        {
            get => position;
            set
            {
                position = value;
                float phase = MathHelper.TwoPi * (float)(position.Ticks / (double)Length.Ticks);
                bones[(int)AvatarBone.BackUpper] = Matrix.CreateRotationZ(0.05f * MathF.Sin(phase));
            }
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan next = position + elapsedAnimationTime;
            CurrentPosition = loop ? TimeSpan.FromTicks(next.Ticks % Length.Ticks) : (next > Length ? Length : next);
        }
    }
}
