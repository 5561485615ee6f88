/*
 * Groups particle systems, animations, sounds, camera shakes, static objects and UI tweens into
 * one effect that starts, pauses and stops as a unit. In Awake, elements that are null or fail
 * IsGood (quality range or missing references) are dropped, possibly destroying their objects, and
 * the rest go into one list. StartFx calls Play on each element, and Update then polls every
 * element each unpaused frame. When no element still reports playing, it calls Finish on all of
 * them and raises OnEndFxEvent. Pause, resume and scene-exit notifications come from
 * InGameStageHelper events, which are subscribed in Awake and dropped on scene exit or destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using UnityEngine;

public class SimpleFx : AbstractStoppableFx
{
    #region Serialize classes
    /// <summary>
    /// Base of every effect part; by default its playback methods do nothing, and its Update
    /// returns false, so it never keeps the effect running.
    /// </summary>
    [Serializable]
    private abstract class SimpleFxElement
    {
        /// <summary>
        /// Picks what IsGood destroys when the current quality config falls outside the element's
        /// allowed range.
        /// </summary>
        [Serializable]
        private enum ERequirementTooHighBehavior
        {
            NONE = 0,
            DESTROY_COMPONENT = 1,
            DESTROY_GAME_OBJECT = 2,
            DESTROY_CHILDREN = 3,
            DESTROY_CHILDREN_AND_COMPONENT = 4,
        }

        [SerializeField]
        private QualityConfig _minimumConfigRequirement;
        [SerializeField]
        private ERequirementTooHighBehavior _notGoodBehavior;
        /// <summary>
        /// Defaults to the top config, so unless it is changed only the minimum restricts the
        /// element.
        /// </summary>
        [SerializeField]
        private QualityConfig _maximumConfigRequirement = QualityConfig.UltraHighConfig;

        /// <summary>
        /// When the current config is outside the inclusive range, it applies _notGoodBehavior to
        /// GetInternalComponent and returns false, so Awake drops the element. Sound, camera shake
        /// and tween elements keep the base GetInternalComponent, which returns null, so for them
        /// nothing is destroyed. Inside the range, the subclass check decides.
        /// </summary>
        public bool IsGood(string sGameObjectName)
        {
            QualityConfig currentConfig = QualityConfigSystem.Instance.CurrentConfig;

            if (currentConfig < _minimumConfigRequirement || currentConfig > _maximumConfigRequirement)
            {
                Component component = GetInternalComponent();

                if (component != null)
                {
                    switch (_notGoodBehavior)
                    {
                        case ERequirementTooHighBehavior.DESTROY_COMPONENT:
                            UnityEngine.Object.Destroy(component);
                            break;
                        case ERequirementTooHighBehavior.DESTROY_GAME_OBJECT:
                            UnityEngine.Object.Destroy(component.gameObject);
                            break;
                        case ERequirementTooHighBehavior.DESTROY_CHILDREN:
                        case ERequirementTooHighBehavior.DESTROY_CHILDREN_AND_COMPONENT:
                            // Unity defers Destroy to the end of the frame, so the children can be
                            // walked while they are marked for destruction.
                            foreach (Transform child in component.transform)
                            {
                                UnityEngine.Object.Destroy(child.gameObject);
                            }
                            if (_notGoodBehavior == ERequirementTooHighBehavior.DESTROY_CHILDREN_AND_COMPONENT)
                            {
                                UnityEngine.Object.Destroy(component);
                            }
                            break;
                        case ERequirementTooHighBehavior.NONE:
                        default:
                            break;
                    }
                }
                return false;
            }

            return IsGoodInternal(sGameObjectName);
        }
        protected abstract bool IsGoodInternal(string sGameObjectName);
        protected virtual Component GetInternalComponent()
        {
            return null;
        }
        public virtual void Play(Transform t, bool loop)
        {
        }
        public virtual void Stop()
        {
        }
        public virtual void StopImmediate()
        {
            Stop();
        }
        /// <summary>
        /// True means the element still needs frames; the effect ends only when every element
        /// returns false in the same frame.
        /// </summary>
        public virtual bool Update()
        {
            return false;
        }
        public virtual void Pause()
        {
        }
        public virtual void Resume()
        {
        }
        public virtual void Finish()
        {
        }
    }
    [Serializable]
    private class ParticleSystemInfo : SimpleFxElement
    {
        [SerializeField]
        private ParticleSystem _particleSytem;
        [SerializeField]
        private bool _inheritLooping;

        private float _maxDuration;
        private float _currentDuration;
        private bool _loop;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _particleSytem != null;
        }
        protected override Component GetInternalComponent()
        {
            return _particleSytem;
        }
        /// <summary>
        /// Reactivates the object and clears leftover particles, excluding child systems, before
        /// restarting. It loops only when both the effect and this element ask for looping.
        /// </summary>
        public override void Play(Transform t, bool loop)
        {
            _particleSytem.gameObject.SetActive(true);
            _particleSytem.Clear(false);
            _particleSytem.time = 0.0f;

            _loop = loop && _inheritLooping;
            _particleSytem.loop = _loop;

            // The 5 seconds are just security
            _maxDuration = _particleSytem.duration + _particleSytem.startLifetime + 5.0f;
            _currentDuration = 0.0f;

            _particleSytem.enableEmission = true;
            _particleSytem.Play(false);
        }
        public override void Stop()
        {
            _particleSytem.Stop(false);
            _particleSytem.enableEmission = false;
        }
        public override void StopImmediate()
        {
            _particleSytem.Stop(false);
            _particleSytem.enableEmission = false;
            _particleSytem.Clear(false);
        }
        /// <summary>
        /// A non-looping system ends when no particles are alive or the time cap is passed. A
        /// looping system ignores the cap and ends only after Stop has disabled emission and its
        /// last particles have died. The timer advances only on frames when SimpleFx calls Update,
        /// which it does not do while the game is paused.
        /// </summary>
        public override bool Update()
        {
            bool bIsAlive = _particleSytem.IsAlive(false);
            
            // Security to not keep particle forever
            _currentDuration += Time.deltaTime;
            bool bPastMaxDuration = !_loop && _currentDuration > _maxDuration;
            bool bLoopingParticleDone = _loop && !_particleSytem.enableEmission && !bIsAlive;
            bPastMaxDuration = bPastMaxDuration || bLoopingParticleDone;

            bool bPlaying = bIsAlive && !bPastMaxDuration;
            return bPlaying;
        }
        public override void Pause()
        {
            // Freezes the system through playback speed; Resume sets the speed back to 1, not to
            // any earlier value.
            _particleSytem.playbackSpeed = 0.0f;
        }
        public override void Resume()
        {
            _particleSytem.playbackSpeed = 1.0f;
        }
        /// <summary>
        /// Hides the whole object; Awake calls this so particle objects start hidden until Play.
        /// </summary>
        public override void Finish()
        {
            _particleSytem.gameObject.SetActive(false);
        }
    }
    [Serializable]
    private class RandomAnimation : SimpleFxElement
    {
        [SerializeField]
        private List<string> _randomAnimationToPlay = new List<string>();
        [SerializeField]
        private Animation _animationObject;
        [SerializeField]
        private bool _inheritLooping;


        private string _chosenClip;
        private float _oldAnimationSpeed;
        
        /// <summary>
        /// Needs an Animation component plus either a candidate clip list or a default clip to fall
        /// back on.
        /// </summary>
        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _animationObject != null && (_randomAnimationToPlay.Count > 0 || _animationObject.clip != null);
        }
        protected override Component GetInternalComponent()
        {
            return _animationObject;
        }
        public override void Play(Transform t, bool loop)
        {
            if (_randomAnimationToPlay.Count == 0)
            {
                _chosenClip = _animationObject.clip.name;
            }
            else
            {
                // The integer Range excludes its upper bound, so any index from 0 to Count - 1 can
                // be picked.
                _chosenClip = _randomAnimationToPlay[UnityEngine.Random.Range(0, _randomAnimationToPlay.Count)];
            }

            _animationObject.wrapMode = (loop && _inheritLooping) ? WrapMode.Loop : WrapMode.Once;
            _animationObject.Play(_chosenClip);
        }
        public override void Stop()
        {
            _animationObject.Stop(_chosenClip);
        }
        public override bool Update()
        {
            return _animationObject.isPlaying;
        }
        public override void Pause()
        {
            // Saves the clip's speed before freezing it, so Resume can restore it.
            _oldAnimationSpeed = _animationObject[_chosenClip].speed;
            _animationObject[_chosenClip].speed = 0.0f;
        }
        public override void Resume()
        {
            _animationObject[_chosenClip].speed = _oldAnimationSpeed;
        }
        public override void Finish()
        {
            // Samples the clip at time 0 with full weight, then disables the state, leaving the
            // object in the clip's first pose.
            AnimationState state = _animationObject[_chosenClip];
            state.enabled = true;
            state.time = 0;
            state.weight = 1;
            _animationObject.Sample();
            state.enabled = false;
        }
    }
    [Serializable]
    private class RandomSound : SimpleFxElement
    {
        [SerializeField]
        private List<AudioClip> _randomSoundToPlay = new List<AudioClip>();
        [SerializeField]
        private float _fadeOutTime = 1.0f;
        [SerializeField]
        private bool _inheritLooping;
        [SerializeField]
        private bool _fadeOut;
        [SerializeField]
        private float _fadeInTime = 1.0f;
        [SerializeField]
        private bool _fadeIn;
        [SerializeField]
        private AudioSource _audioSource;

        /// <summary>
        /// Reciprocals of the fade times, set in Play, so Update multiplies instead of divides.
        /// </summary>
        private float _inverseFadeOutTime;
        private bool _fadingOut;
        private float _inverseFadeInTime;
        private bool _fadingIn;
        private float _baseVolume = 1.0f;
        private float _timeAccu;
        private bool _paused;
        private float _baseVolumeRatioForClip = 1.0f;


        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _randomSoundToPlay.Count > 0 && _audioSource != null;
        }
        /// <summary>
        /// Picks a random clip and reads the global sound volume and this clip's volume ratio. The
        /// volume starts at 0 when fading in; otherwise Update sets it to base volume times ratio
        /// on the next frame.
        /// </summary>
        public override void Play(Transform t, bool loop)
        {
            if (_audioSource != null)
            {
                AudioClip clipToPlay = _randomSoundToPlay[UnityEngine.Random.Range(0, _randomSoundToPlay.Count)];

                _baseVolume = SystemAudio.GetSoundVolume();

                _baseVolumeRatioForClip = SystemAudio.GetClipVolumeRatio(clipToPlay);
                _audioSource.volume = _fadeIn ? 0.0f : _baseVolume;

                _audioSource.clip = clipToPlay;
                _audioSource.loop = loop && _inheritLooping;
                _audioSource.Play();
            }

            // Fade times of zero or less become 0.01 s, an inverse of 100, so the fade finishes
            // within about a frame.
            _inverseFadeOutTime = 1.0f / ((_fadeOutTime <= 0.0f) ? 0.01f : _fadeOutTime); // Safety
            _inverseFadeInTime = 1.0f / ((_fadeInTime <= 0.0f) ? 0.01f : _fadeInTime); // Safety
            _timeAccu = 0.0f;
            _fadingIn = _fadeIn;
            _fadingOut = false;
            _paused = false;
        }
        public override void Stop()
        {
            if (_audioSource != null)
            {
                // Restarts the timer so a fade-out always runs its full length, even if it starts
                // in the middle of a fade-in.
                _timeAccu = 0.0f;

                if (_fadeOut)
                {
                    _fadingOut = true;
                    _fadingIn = false;
                }
                else
                {
                    _fadingIn = false;
                    _audioSource.Stop();
                }
            }
        }
        public override void StopImmediate()
        {
            _audioSource.Stop();
        }
        public override bool Update()
        {
            // Reads the sound setting each frame so volume changes apply at once, and ties the
            // pitch to Time.timeScale so the sound follows game speed.
            _baseVolume = SystemAudio.GetSoundVolume();
            _audioSource.pitch = Time.timeScale;

            if (_fadingIn)
            {
                _timeAccu += Time.deltaTime;
                // Example: with a 0.5 s fade-in the inverse is 2, so after 0.2 s the ratio is 0.4
                // and the volume is 40 % of base times clip ratio.
                float fRatio = _timeAccu * _inverseFadeInTime;

                if (fRatio >= 1.0f)
                {
                    _fadingIn = false;
                    _audioSource.volume = _baseVolume * _baseVolumeRatioForClip;
                }
                else
                {
                    _audioSource.volume = _baseVolume * _baseVolumeRatioForClip * fRatio;
                }
            }
            else if (_fadingOut)
            {
                _timeAccu += Time.deltaTime;
                // A fade-out runs the other way, 1 - ratio, and stops the source once the ratio
                // reaches 1.
                float fRatio = _timeAccu * _inverseFadeOutTime;

                if (fRatio >= 1.0f)
                {
                    _audioSource.volume = _baseVolume * _baseVolumeRatioForClip;
                    _audioSource.Stop();
                }
                else
                {
                    _audioSource.volume = _baseVolume * _baseVolumeRatioForClip * (1.0f - fRatio);
                }
            }
            else
            {
                _audioSource.volume = _baseVolume * _baseVolumeRatioForClip;
            }

            // A paused AudioSource reports isPlaying as false, so _paused keeps the effect from
            // ending during a pause.
            return _audioSource.isPlaying || _paused;
        }
        public override void Pause()
        {
            if (_audioSource != null)
            {
                _audioSource.Pause();
                _paused = true;
            }
        }
        public override void Resume()
        {
            if (_audioSource != null)
            {
                _audioSource.Play();
                _paused = false;
            }
        }
    }
    /// <summary>
    /// Passes its settings to ShackableCameraController. Only looping shakes are kept in _shake, so
    /// a one-shot shake never keeps the effect alive, while a looping one keeps it playing until
    /// Stop clears it.
    /// </summary>
    [Serializable]
    private class CameraShakeInfo : SimpleFxElement
    {
        [SerializeField]
        private float _scale = 1.0f;
        [SerializeField]
        private float _frequency = 32.0f;
        [SerializeField]
        private float _duration = 1.0f;
        [SerializeField]
        private float _amortizement = 2.0f;
        [SerializeField]
        private float _startDuration = 0.05f;
        [SerializeField]
        private bool _inheritLooping;

        [SerializeField]
        private bool _fadeWithDistance;
        [SerializeField]
        private float _fadeDistance = 100.0f;

        private AmortizedRandomShake _shake;
        /// <summary>
        /// Rejects shakes whose durations are not positive.
        /// </summary>
        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _startDuration > 0.0f && _duration > 0.0f;
        }
        public override void Play(Transform t, bool loop)
        {
            // The overloads taking _fadeDistance and this effect's transform are used only when
            // _fadeWithDistance is set.
            if (_inheritLooping && loop)
            {
                if (_fadeWithDistance)
                {
                    _shake = ShackableCameraController.AddLoopingRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration, _fadeDistance, t);
                }
                else
                {
                    _shake = ShackableCameraController.AddLoopingRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration);
                }
            }
            else
            {
                if (_fadeWithDistance)
                {
                    ShackableCameraController.AddAmortizedRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration, _fadeDistance, t);
                }
                else
                {
                    ShackableCameraController.AddAmortizedRandomShake(_scale, _frequency, _duration, _amortizement, _startDuration);
                }
            }
        }
        public override void Stop()
        {
            if (_shake != null)
            {
                _shake.StopFx();
                _shake = null;
            }
        }
        public override bool Update()
        {
            return _shake != null;
        }
        public override void Pause()
        {
            
        }
        public override void Resume()
        {
            
        }
    }
    /// <summary>
    /// Has no playback of its own; it only takes part in the quality filter. GetInternalComponent
    /// returns the transform so that the destroy options act on _go.
    /// </summary>
    [Serializable]
    private class StaticFxElement : SimpleFxElement
    {
        [SerializeField]
        private GameObject _go;

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _go != null;
        }
        protected override Component GetInternalComponent()
        {
            return _go.transform;
        }
    }
    /// <summary>
    /// Plays every UITweener on the _tweens object and counts each one as playing until its
    /// onFinished callback removes it.
    /// </summary>
    [Serializable]
    private class TweenFxElement : SimpleFxElement
    {
        public UITweener _tweens = null;
        private List<UITweener> _tweensPlaying = new List<UITweener>();

        protected override bool IsGoodInternal(string sGameObjectName)
        {
            return _tweens.GetComponents<UITweener>().Length > 0;
        }

        public override void Play(Transform t, bool loop)
        {
            foreach (UITweener tween in _tweens.gameObject.GetComponents<UITweener>())
            {
                tween.ResetToBeginning();
                // Registers OnFinishedTween on each tween so that finished tweens leave
                // _tweensPlaying.
                EventDelegate.Add(tween.onFinished, new EventDelegate.Callback(OnFinishedTween), true);
                tween.Play(true);
                _tweensPlaying.Add(tween);
            }
        }

        public override void Stop()
        { 
        }

        public override bool Update()
        {
            if (_tweensPlaying.Count > 0)
            {
                return true;
            }
            return false;
        }

        public override void Pause()
        {
           
        }

        public override void Resume()
        {
            
        }

        public override void Finish()
        {
           
        }
        private void OnFinishedTween()
        {
            // UITweener.current tells which tween just finished, since one callback serves all of
            // them.
            if (!_tweensPlaying.Remove(UITweener.current))
                ValbezoDebug.Log("A tween was playing and wasn't in _tweensPlaying list. ");
        }
    }
    #endregion
    #region Attributes
    /// <summary>
    /// The element lists below are set in the inspector per type; Awake filters them and merges
    /// them into _elementsAtStart.
    /// </summary>
    [SerializeField]
    private List<ParticleSystemInfo>            _particleSystemsAtStart = new List<ParticleSystemInfo>();
    [SerializeField]
    private List<RandomAnimation>               _animationsAtStart      = new List<RandomAnimation>();
    [SerializeField]
    private List<RandomSound>                   _soundsAtStart          = new List<RandomSound>();
    [SerializeField]
    private List<CameraShakeInfo>               _cameraShakeAtStart     = new List<CameraShakeInfo>();
    [SerializeField]
    private List<StaticFxElement>               _staticElementAtStart    = new List<StaticFxElement>();
    [SerializeField]
    private List<TweenFxElement>                _tweenElementAtStart    = new List<TweenFxElement>();

    /// <summary>
    /// Merged list used for every Play, Update, Pause, Resume, Stop and Finish call, in type order:
    /// particles, animations, sounds, shakes, statics, tweens.
    /// </summary>
    private List<SimpleFxElement>               _elementsAtStart = new List<SimpleFxElement>();

    [SerializeField]
    private bool _loop;
    /// <summary>
    /// True from StartFx until Update sees no element playing or StopImmediate runs; StopFx alone
    /// does not clear it.
    /// </summary>
    private bool _playing;
    /// <summary>
    /// Tells OnDestroy whether the InGameStageHelper handlers are still subscribed, so they are
    /// removed only once.
    /// </summary>
    private bool _registeredOnExitScene;
    #endregion

    /// <summary>
    /// Destroying the effect before a scene exit still unsubscribes it and runs the exit handling.
    /// </summary>
    private void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }
    /// <summary>
    /// Subscribes before filtering. IsGood may destroy components or objects as a side effect of
    /// dropping an element.
    /// </summary>
    private void Awake()
    {
        InGameStageHelper.PauseEvent += OnPause;
        InGameStageHelper.ResumeEvent += OnResume;
        InGameStageHelper.StartExitEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        // Remove the invalid elements
        int iRemovedCount = 0;
        iRemovedCount += _particleSystemsAtStart.RemoveAll(p => p == null  || !p.IsGood(gameObject.name));
        iRemovedCount += _animationsAtStart.RemoveAll(a => a == null || !a.IsGood(gameObject.name));
        iRemovedCount += _soundsAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));
        iRemovedCount += _cameraShakeAtStart.RemoveAll(c => c == null || !c.IsGood(gameObject.name));
        iRemovedCount += _staticElementAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));
        iRemovedCount += _tweenElementAtStart.RemoveAll(s => s == null || !s.IsGood(gameObject.name));

        _elementsAtStart.AddRange(_particleSystemsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_animationsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_soundsAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_cameraShakeAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_staticElementAtStart.Cast<SimpleFxElement>());
        _elementsAtStart.AddRange(_tweenElementAtStart.Cast<SimpleFxElement>());

        // Initilize all particles.
        // Do it on Awake instead of in Play()
        // Just in case something want to access particle systems without calling Play()
        foreach (ParticleSystemInfo psInfo in _particleSystemsAtStart)
        {
            psInfo.Finish();
        }
    }

    /// <summary>
    /// Skipped while paused, so element timers and fades do not advance. Update is called before
    /// the OR, so every element is polled each frame rather than stopping at the first one still
    /// playing.
    /// </summary>
    private void Update()
    {
        if (_playing && !InGameStageHelper.Paused)
        {
            bool bOneElementPlaying = false;

            foreach (SimpleFxElement element in _elementsAtStart)
            {
                bOneElementPlaying = element.Update() || bOneElementPlaying;
            }

            // The first frame with no element playing finishes every element once, clears
            // _playing, and raises the end event.
            if(!bOneElementPlaying)
            {
                _playing = false;

                foreach (SimpleFxElement element in _elementsAtStart)
                {
                    element.Finish();
                }

                OnEndFxEvent();
            }
        }
    }

    /// <summary>
    /// Pause and resume reach the elements only while the effect is playing.
    /// </summary>
    private void OnPause()
    {
        if (_playing)
        {
            foreach (SimpleFxElement element in _elementsAtStart)
            {
                element.Pause();
            }
        }
    }
    private void OnResume()
    {
        if (_playing)
        {
            foreach (SimpleFxElement element in _elementsAtStart)
            {
                element.Resume();
            }
        }
    }

    /// <summary>
    /// Removes all three handlers and clears the flag before OnSceneWillExit runs, so a later
    /// OnDestroy does not repeat this.
    /// </summary>
    private void OnStartExitScene()
    {
        InGameStageHelper.PauseEvent -= OnPause;
        InGameStageHelper.ResumeEvent -= OnResume;
        InGameStageHelper.StartExitEvent -= OnStartExitScene;
        _registeredOnExitScene = false;

        OnSceneWillExit();
    }

    #region IFxContainer
    public override void StartFx()
    {
        // A second StartFx while playing is ignored with a warning, not restarted.
        if (_playing)
        {
            ValbezoDebug.LogWarning("[SimpleFx] " + gameObject.name +" Already playing!");
            return;
        }

        _playing = true;
        foreach (SimpleFxElement element in _elementsAtStart)
        {
            // Every element gets this object's transform and the current _loop value.
            element.Play(transform, _loop);
        }

        // If the game is already paused, the new playback is frozen at once.
        if (InGameStageHelper.Paused)
        {
            OnPause();
        }

    }
    /// <summary>
    /// Only asks each element to stop, so fade-outs and remaining particles can play out. Update
    /// then ends the effect once nothing reports playing.
    /// </summary>
    public override void StopFx()
    {
        foreach (SimpleFxElement element in _elementsAtStart)
        {
            element.Stop();
        }
    }
    /// <summary>
    /// Stops and finishes every element in the same call and raises the end event; it does nothing
    /// when the effect is not playing.
    /// </summary>
    public void StopImmediate()
    {
        if (_playing)
        {
            foreach (SimpleFxElement element in _elementsAtStart)
            {
                element.StopImmediate();
                element.Finish();
            }

            _playing = false;
            OnEndFxEvent();
        }
    }

    /// <summary>
    /// Elements read the loop flag only in Play, so a change takes effect at the next StartFx.
    /// </summary>
    public bool Loop
    {
        set
        {
            _loop = value;
        }
    }
    public bool Playing
    {
        get
        {
            return _playing;
        }
    }
    #endregion
}
