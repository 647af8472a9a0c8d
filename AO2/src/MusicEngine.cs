/*
 * MusicEngine plays music through XACT sound banks and swaps songs with volume fades. PlaySong
 * records the requested cue. If music is already silent or nothing is playing, the cue starts at
 * once; otherwise the volume fades to 0. Update eases the volume from startVolume toward
 * TargetMusicVolume. Once the fade completes and the pending name differs from the playing cue,
 * Update starts the new cue. LoadContent must run before PlaySong or Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace AO2
{
    public class MusicEngine
    {
        /// <summary>
        /// Fade length in seconds, used whenever a new target volume is set.
        /// </summary>
        private const float defaultFadeTime = 3f;
        #region MusicStuff
        SoundBank soundBank;
        AudioEngine audioEngine;
        WaveBank waveBank;
        Cue CurrentSong;
        AudioCategory musicCategory = default(AudioCategory);

        /// <summary>
        /// Name of the requested cue; an empty string means nothing is pending.
        /// </summary>
        string nextSong;
        float nextSongVolume;
        float startVolume = 1f;
        float currentMusicVolume = 1f;
        public float TargetMusicVolume = 1f;

        LGSE.Helpers.FadeTimer fadeMusic = new LGSE.Helpers.FadeTimer();
        float fadeTime = defaultFadeTime;
        /// <summary>
        /// Starts the menu music right away. Because CurrentSong is still null at this point, no
        /// fade-out happens first.
        /// </summary>
        public void LoadContent(Game game)
        {
            audioEngine = new AudioEngine("Content/xMusic.xgs");
            waveBank = new WaveBank(audioEngine, "Content/Wave Bank.xwb");
            soundBank = new SoundBank(audioEngine, "Content/Sound Bank.xsb");
            musicCategory = audioEngine.GetCategory("Music");
            PlaySong("MenuMusic", 1f);
        }

        /// <summary>
        /// Requests a song. If music is off, any playing cue stops at once and the request is
        /// forgotten. Asking for the pending song again does nothing, so calling this every frame does not restart the fade.
        /// </summary>
        public void PlaySong(string songCueName, float volume)
        {
            if (!Main.gameSettings.Music)
            {
                if (CurrentSong != null)
                    if (CurrentSong.IsPlaying)
                        CurrentSong.Stop(AudioStopOptions.Immediate);
                nextSong = ""; // so the song can be asked for again once music is back on
                return;
            }

            if(nextSong == songCueName)
                return;

            nextSong = songCueName;
            nextSongVolume = volume;

            // If the music is already silent there is nothing to fade out, so the new cue starts
            // now.
            if (currentMusicVolume == 0f)
            {
                PlaySong(volume);
                return;
            }

            if (CurrentSong != null)
            {
                if (CurrentSong.IsStopped)
                {
                    PlaySong(volume);
                    return;
                }

                // Fades the current song to 0. Update starts nextSong when the fade finishes, for
                // example after 3 s with the default time.
                UpdateVolume(0f);
                return;
            }

            PlaySong(volume);
        }

        /// <summary>
        /// fadeTime is set after the call because UpdateVolume resets it to the default whenever
        /// the target changes.
        /// </summary>
        public void UpdateVolume(float newVolume, float fadeTime)
        {
            UpdateVolume(newVolume);
            this.fadeTime = fadeTime;
        }

        public void UpdateVolume(float newVolume)
        {
            // Asking for the same target again does nothing, so repeated calls do not restart a
            // fade already in progress.
            if (TargetMusicVolume != newVolume)
            {
                startVolume = currentMusicVolume;
                TargetMusicVolume = newVolume;
                fadeMusic.TransitionPosition = 0f;
                fadeTime = defaultFadeTime;
            }
        }

        private void PlaySong(float volume)
        {
            if (nextSong != "")
            {
                TargetMusicVolume = volume;

                if (CurrentSong != null)
                {
                    if (CurrentSong.IsPlaying)
                        CurrentSong.Stop(AudioStopOptions.Immediate);
                }

                CurrentSong = soundBank.GetCue(nextSong);
                startVolume = currentMusicVolume;
                CurrentSong.Play();
            }
        }

        public void Update(GameTime gameTime)
        {
            fadeMusic.UpdateTransition(gameTime, TimeSpan.FromSeconds(fadeTime), true);
            currentMusicVolume = MathHelper.SmoothStep(startVolume, TargetMusicVolume, fadeMusic.TransitionPosition);

            // When the fade has finished and the requested cue is not the one playing, the old cue
            // stops and the new one starts. This only happens while music is enabled in the
            // settings.
            if (fadeMusic.TransitionPosition == 1f)
                if (CurrentSong != null)
                    if (nextSong != CurrentSong.Name)
                        if (Main.gameSettings.Music)
                        {
                            CurrentSong.Stop(AudioStopOptions.Immediate);
                            PlaySong(nextSongVolume);
                            LGSE.Info.Write("play");
                        }

            // The category volume is applied every frame. audioEngine.Update must run every frame
            // for XACT cues to play and change.
            musicCategory.SetVolume(currentMusicVolume);
            audioEngine.Update();
        }

        /// <summary>
        /// Clearing nextSong first means a later request for the same song is not ignored as a
        /// duplicate.
        /// </summary>
        internal void Stop()
        {
            nextSong = "";
            if (CurrentSong != null)
                CurrentSong.Stop(AudioStopOptions.Immediate);
        }

        #endregion
    }
}
