using System;
using Microsoft.Xna.Framework.Audio;

namespace AlreVan.GameCommon
{
    /// <summary>
    /// Plays the game's XACT cues from the project named by Settings.AudioFile (settings, wave
    /// bank and sound bank share that base name). Without the audio files or without audio
    /// hardware nothing plays: the Play calls return null.
    /// </summary>
    public static class Sound
    {
        private static AudioEngine audioEngine;
        private static WaveBank waveBank;
        private static SoundBank soundBank;

        public static void Initialize()
        {
            Settings settings = GameBase.Settings ?? new Settings();
            string basePath = (settings.MediaPath + settings.AudioFile).Replace('\\', '/');
            try
            {
                audioEngine = new AudioEngine(basePath + ".xgs");
                waveBank = new WaveBank(audioEngine, basePath + ".xwb");
                soundBank = new SoundBank(audioEngine, basePath + ".xsb");
            }
            catch (Exception e)
            {
                // Missing files, NoAudioHardwareException or a missing OpenAL all end here.
                Logger.log(LogLevel.ERROR, "Sound is off: " + e.Message);
                Shutdown();
            }
        }

        public static void Shutdown()
        {
            if (soundBank != null) soundBank.Dispose();
            if (waveBank != null) waveBank.Dispose();
            if (audioEngine != null) audioEngine.Dispose();
            soundBank = null;
            waveBank = null;
            audioEngine = null;
        }

        /// <summary>
        /// Fire and forget.
        /// </summary>
        public static void PlayDirect(HiveSound sound)
        {
            if (soundBank != null)
                soundBank.PlayCue(sound.ToString());
        }

        public static Cue Play(HiveSound sound, bool isMusic)
        {
            return ForcePlayString_Dangerous(sound.ToString(), isMusic);
        }

        /// <summary>
        /// Dangerous because a name that is no cue of the sound bank throws. isMusic does not
        /// change how the cue is played.
        /// </summary>
        public static Cue ForcePlayString_Dangerous(string cueName, bool isMusic)
        {
            Cue cue = null;
            if (soundBank != null)
            {
                cue = soundBank.GetCue(cueName);
                cue.Play();
            }
            return cue;
        }

        public static void Stop(Cue cue)
        {
            if (cue != null)
                cue.Stop(AudioStopOptions.Immediate);
        }
    }
}
