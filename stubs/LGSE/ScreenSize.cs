// Stand-in for the studio engine's screen settings and positional sound helper (LGSE.Forms.ScreenSize,
// LGSE.SoundEngine.SFX).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace LGSE.Forms
{
    public static class ScreenSize
    {
        public static int Width = 1280;
        public static int Height = 720;
    }
}

namespace LGSE.SoundEngine
{
    public static class SFX
    {
        /// <summary>Places a sound in 3D relative to a listener.</summary>
        public static void UpdateSoundPosition(SoundEffectInstance sound, Vector3 listenerPosition, Vector3 forward, Vector3 up, Vector3 emitterPosition)
        {
            AudioListener listener = new AudioListener { Position = listenerPosition, Forward = forward, Up = up };
            AudioEmitter emitter = new AudioEmitter { Position = emitterPosition };
            sound.Apply3D(listener, emitter);
        }
    }
}
