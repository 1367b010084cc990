/*
 * Wraps one XACT audio engine, its two wave banks and one sound bank in static state that the
 * static constructor builds once, so every caller shares the same engine. Callers either fetch a
 * Cue to control themselves, or start a cue by name or by SoundEffect value, which is resolved
 * through a fixed lookup table. Update has to keep being called so the engine can advance its
 * cues.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace HeadBanger
{
    public static class AudioHelper
    {
        private static AudioEngine _audioEngine;
        private static WaveBank _soundFxWaveBank;
        private static WaveBank _musicWaveBank;
        private static SoundBank _soundBank;

        static AudioHelper()
        {
            // _soundMap is declared further down with no initializer, so it is created here,
            // before the Add calls below.
            _soundMap = new Dictionary<SoundEffect, string>();

            _audioEngine = new AudioEngine(@"Content/Audio/HeadBanger.xgs");
            _soundFxWaveBank = new WaveBank(_audioEngine, @"Content/Audio/SoundFxWaveBank.xwb");
            // MonoGame's DesktopGL plays no streaming XACT bank, so music is held in memory too.
            _musicWaveBank = new WaveBank(_audioEngine, @"Content/Audio/MusicWaveBank.xwb");
            _soundBank = new SoundBank(_audioEngine, @"Content/Audio/SoundBank.xsb");

            // Only these three values get entries; passing any other SoundEffect to
            // PlayCue(SoundEffect) makes the dictionary lookup throw KeyNotFoundException.
            _soundMap.Add(SoundEffect.MenuBack, "MenuBack");
            _soundMap.Add(SoundEffect.MenuEnter, "MenuEnter");
            _soundMap.Add(SoundEffect.MenuUpDown, "MenuUpDown");

            Update();
        }
        private static Dictionary<SoundEffect, string> _soundMap;
        

        public static void Update()
        {
            _audioEngine.Update();
        }

        /// <summary>
        /// Returns a Cue that the caller plays and stops itself, unlike PlayCue, which gives back
        /// no handle.
        /// </summary>
        public static Cue GetCue(string cue)
        {
            return _soundBank.GetCue(cue);
        }

        public static void PlayCue(SoundEffect effect)
        {
            PlayCue(_soundMap[effect]);
        }

        public static void PlayCue(string cue)
        {
            _soundBank.PlayCue(cue);
        }
    }
}
