/*
 * Holds the sound and music volumes for the whole game, loads them from the user options on the
 * first initialization and saves every change back there. The sound volume is also pushed to NGUI
 * so that its UI sounds follow it, while the music volume is only stored and handed out. Per-clip
 * volume ratios are kept separately in memory and default to 1 for unknown or null clips.
 */
using Valbezo;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
    public static class SystemAudio
    {
        private static bool _initialized = false;

        private static float _baseSoundVolume = 1f;
        private static float _baseMusicVolume = 1f;

        private static Dictionary<AudioClip, float> _volumesModifiersByAudioClip = new Dictionary<AudioClip, float>();

        /// <summary>
        /// Reads the saved values only on the first call but invokes the callback on every call; a
        /// missing stored value falls back to full volume, 1.
        /// </summary>
        public static void Initialize(Action callback)
        {
            if (_initialized == false)
            {
                if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "SoundVolume", out _baseSoundVolume))
                {
                    _baseSoundVolume = 1f;
                }
                
                NGUITools.soundVolume = _baseSoundVolume;
            
                if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "MusicVolume", out _baseMusicVolume))
                {
                    _baseMusicVolume = 1f;
                }
                
                _initialized = true;
            }

            callback();
        }

        public static bool IsEnable
        {
            get
            {
                return _initialized;
            }
        }

        public static void SetSoundVolume(float volume)
        {
            // Clamped to the range 0 to 1, so 1.5 is stored as 1 and -0.2 as 0.
            _baseSoundVolume = Mathf.Clamp01(volume);
            NGUITools.soundVolume = _baseSoundVolume;
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "SoundVolume", _baseSoundVolume);
        }

        public static float GetSoundVolume()
        {
            return _baseSoundVolume;
        }

        public static void SetClipVolumeRatio(AudioClip clip, float volumeRatio)
        {
            // Overwrites any earlier ratio for the same clip, and the ratio is not clamped.
            _volumesModifiersByAudioClip[clip] = volumeRatio;
        }

        public static float GetClipVolumeRatio(AudioClip clip)
        {
            if (clip != null && _volumesModifiersByAudioClip.ContainsKey(clip))
            {
                return _volumesModifiersByAudioClip[clip];
            }

            return 1f;
        }

        public static void SetMusicVolume(float volume)
        {
            _baseMusicVolume = Mathf.Clamp01(volume);
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "MusicVolume", _baseMusicVolume);
        }

        public static float GetMusicVolume()
        {
            return _baseMusicVolume;
        }
    }
}
