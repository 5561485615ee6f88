/*
 * Plays the music on this object's AudioSource at the saved volume, but only once the system audio
 * is enabled. Awake registers the instance and tries at once; until the system audio is ready,
 * Update retries every frame. SetVolume saves the value and applies it immediately while an
 * instance is registered.
 */
using UnityEngine;
using Valbezo;

public class MusicManager : MonoBehaviour
{
    private static MusicManager _instance = null;
    public static MusicManager Instance
    {
        get { return _instance; }
    }

    void OnDisable()
    {
        _instance = null;
    }

    void OnEnable()
    {
        _instance = this;
    }

    private bool _waitSystemAudioInitialization;

    void Awake()
    {
        _instance = this;
        PlayMusic();
    }

    public void PlayMusic()
    {
        if (!SystemAudio.IsEnable)
        {
            _waitSystemAudioInitialization = true;
            return;
        }
        _waitSystemAudioInitialization = false;

        float volume;
        bool isSet = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._CONFIG, "MusicVolume", out volume);

        if (!isSet)
        {
            // Falls back to full volume; the game singleton's music check stores 0.5 when nothing
            // is saved.
            volume = 1f;
        }

        audio.Stop();
        audio.volume = volume;
        audio.Play();
    }

    void Update()
    {
        if (_waitSystemAudioInitialization)
        {
            PlayMusic();
        }
    }

    public static void SetVolume(float newVolume)
    {
        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._CONFIG, "MusicVolume", newVolume);

        if (Instance != null)
        {
            Instance.SetVolumeInternal(newVolume);
        }
    }

    private void SetVolumeInternal(float newVolume)
    {
        audio.volume = newVolume;
    }
}
