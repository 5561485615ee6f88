/*
 * Plays sounds at world positions on pooled AudioSource objects and sets each source's volume to
 * the saved sound volume, times a per-clip multiplier when the clip has one. Awake registers the
 * component with the in-game scene through a static accessor, which Instance reads and OnDestroy
 * dismisses. Start loads the volume, builds the pool under a new child object and fills the clip
 * lookup that play calls rely on. LateUpdate returns finished sources to the pool.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Built in Start from _audioConfig; a clip listed twice makes Add throw there.
    /// </summary>
    private Dictionary<AudioClip, AudioParam> _audioConfigDic = new Dictionary<AudioClip, AudioParam>();

    [SerializeField]
    private Pool audioSourcePool;

	[SerializeField]
    private List<AudioConfiguration> _audioConfig;
	
	private float _soundVolume = 1f;
	
    private static InGameScene.InGameSceneAccessor _accessor = null;

    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public static AudioManager Instance
    {
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.AudioManagerInstance; }
    }

    private void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.AudioManagerInstance = this;
    }
	
	// Use this for initialization
	void Start () 
    {
		float val = 0f;
		bool isSet = UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._CONFIG, "SoundVolume", out val);
		if (isSet) 
		{
			ValbezoDebug.Log("[AudioManager] Volume = "+val);
			// Clamp01 keeps the saved value in 0..1, so a stored 1.5 plays at 1; with no stored
			// value the default of 1 stays.
			_soundVolume = Mathf.Clamp01 (val);
			if(_soundVolume == 0f)
				ValbezoDebug.LogWarning("[AudioManager] Volume is 0!");
		}

        GameObject audioSourcePoolParent = new GameObject("Audio Sources Pool");
        audioSourcePoolParent.transform.parent = transform;
        audioSourcePoolParent.transform.position = transform.position;
        // Disposal goes through DisposeAudioSource, which parents the object back under this
        // manager before deactivating it.
        audioSourcePool.Start(audioSourcePoolParent, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, DisposeAudioSource);

	    foreach (AudioConfiguration audioConfig in _audioConfig)
	    {
            _audioConfigDic.Add(audioConfig.audioClip, audioConfig.audioParam);
	    }
	}

    public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position)
    {
        if (clipList.Count > 0)
        {
            // The int overload of Random.Range excludes its max, so every index from 0 to Count -
            // 1 can be picked; an empty list plays nothing and returns null.
            return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, false);
        }
        return null;
    }

    public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position, bool loop)
    {
        if (clipList.Count > 0)
        {
            return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, loop);
        }
        return null;
    }

    public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, bool loop)
    {
        GameObject obj = audioSourcePool.GetInstance();
        if (obj)
        {
            AudioSource source = obj.GetComponent<AudioSource>();

            obj.transform.position = position;
            source.clip = clip;
            source.loop = loop;
            // Done after the clip is assigned, because the multiplier is looked up by clip.
            RefreshVolume(source.gameObject);
            source.Play();

            return source;
        }
        return null;
    }

    public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position)
    {
        return PlaySoundAtPos(clip, position, false);
    }

    private void DisposeAudioSource(GameObject go)
    {
        go.transform.parent = gameObject.transform;
        Pool.DeactivateBasicFunction(go);
    }

    void LateUpdate()
    {
        if (!InGameScene.Paused)
        {
            // Any source that is no longer playing goes back to the pool, so a looping source
            // stays out until it is stopped. Nothing is reclaimed while the scene is paused.
            audioSourcePool.DisposeAll(p => !p.GetComponent<AudioSource>().isPlaying);
        }
    }

    public void RetrieveAllSources()
    {
        audioSourcePool.ApplyOnAll(delegate(GameObject go)
        {
            go.transform.parent = transform;
        });
    }

    /// <summary>
    /// Persists the value and forwards it to the system audio and NGUI even when no scene instance
    /// exists.
    /// </summary>
    public static void SetVolume(float newVal)
    {
        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._CONFIG, "SoundVolume", newVal);
        SystemAudio.SetSoundVolume(newVal);
        NGUITools.soundVolume = newVal;

        if (Instance != null)
        {
            Instance._soundVolume = newVal;
            Instance.SetVolumeInternal(newVal);
        }
    }

    private void SetVolumeInternal(float newVolume)
    {
        audioSourcePool.ApplyOnAll(RefreshVolume);
    }

    private void RefreshVolume(GameObject go)
    {
        AudioSource audioSource = go.audio;
        if (audioSource.clip != null && _audioConfigDic.ContainsKey(audioSource.clip))
        {
			// Example: a multiplier of 0.5 and a sound volume of 0.8 give 0.4; a clip absent from
			// the lookup plays at 0.8.
			audioSource.volume = _audioConfigDic[audioSource.clip].volumeModifier * _soundVolume;
        }
        else
        {
			audioSource.volume = _soundVolume;
        }
    }
}
