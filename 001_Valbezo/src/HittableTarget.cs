/*
 * Target that plays its animation at a random speed when activated and freezes or resumes it with
 * the scene's pause events. It subscribes to those static events in Awake and unsubscribes on
 * scene exit, or on destroy if the exit never came.
 */
using UnityEngine;


public class HittableTarget : Hittable
{
    [SerializeField]
	private GameObject _objectWithAnimation = null;
    [SerializeField]
	private GameObject _shadowObject = null;
    [SerializeField]
    private SimpleFx _deathFx = null;

	private bool				_animating = false;
    private bool _registeredOnExitScene = false;
    private float               _randomAnimationSpeed = 1.0f;

    void OnDestroy()
    {
        // Without this the static events would keep delegates pointing at the destroyed target.
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    public void Awake()
    {
        hitPointProperties.ResetHitPoint();

        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;
    }

    public void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

	public void Activate()
	{
		_randomAnimationSpeed = Random.Range(0.7f, 1.3f);

		Animation animation = _objectWithAnimation.GetComponent<Animation>();
		animation.Play();
		_animating = true;

		// Applies the current pause state right away, so a target activated while paused starts
		// frozen.
		if (InGameScene.Paused)
		{
			OnPause();
		}
		else
		{
			OnResume();
		}
	}

	public override void SpecificDeath(DamageProperties info)
	{
		// With the collider disabled, the dead target is no longer hit by rays or collisions.
		collider.enabled = false;

		if(_objectWithAnimation != null)
			_objectWithAnimation.SetActive(false);

		if (_shadowObject != null)
			_shadowObject.SetActive(false);

        _deathFx.StartFx();
	}

    /// <summary>
    /// Clears the flag once the animation stops, so pause and resume no longer change the states of
    /// a finished animation.
    /// </summary>
    void Update()
    {
        //animation is not playing anymore ?
        if ( _animating && !_objectWithAnimation.GetComponent<Animation>().isPlaying)
            _animating = false;
    }

    void OnPause()
    {
        if (_animating)
        {
            foreach (AnimationState state in _objectWithAnimation.GetComponent<Animation>())
            {
                state.speed = 0;
            }
        }
    }

    void OnResume()
    {
        if (_animating)
        {
            foreach (AnimationState state in _objectWithAnimation.GetComponent<Animation>())
            {
                state.speed = _randomAnimationSpeed;
            }
        }
    }
}
