/*
 * Hittable prop that may remove itself at Start depending on GraphConfigManagementBFF settings.
 * When it dies, it plays a feather particle burst where its visible part was, and it deactivates
 * itself once that burst ends. The particle system found among its children also ties it to the
 * scene's pause, resume and exit events. Those subscriptions are dropped on scene exit or on
 * destroy, whichever comes first.
 */
using UnityEngine;

public class CocotteController : Hittable
{
    [SerializeField]
    private ParticleSystem _featherExplosion = null;

    [SerializeField]
    private GameObject _objectToHide = null;

    private bool _isPlayingFx = false;
    private bool _registeredOnExitScene = false;
	
    void OnDestroy()
    {
        if (_registeredOnExitScene)
            OnStartExitScene();
    }

	// Use this for initialization
	void Start ()
    {
        if (!GraphConfigManagementBFF.CocotteActivated)
        {
            GameObject.Destroy(gameObject);
            return;
        }

        // The child particle system found here replaces any serialized value; without one, no
        // scene events are subscribed and death only hides the object.
        _featherExplosion = GetComponentInChildren<ParticleSystem>();
        if (_featherExplosion != null)
        {
            InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
            _registeredOnExitScene = true;
            InGameScene.PauseEvent += OnPause;
            InGameScene.ResumeEvent += OnResume;
        }

        var anims = GetComponentInChildren<Animation>();
        foreach (AnimationState animState in anims)
        {
            animState.time = UnityEngine.Random.Range(0.0f, animState.length);
        }

        if (!GraphConfigManagementBFF.SpriteShadowActivated)
        {
            var shadowComponents = GetComponentsInChildren<MeshRenderer>();
            foreach (var component in shadowComponents)
            {
                if (component.name.Contains("Shadow"))
                    GameObject.Destroy(component.gameObject);
            }
        }
    }
	
	// Update is called once per frame
	void Update ()
    {
	    // The death burst has finished, so the whole object is switched off.
	    if (_isPlayingFx && !_featherExplosion.isPlaying)
        {
            _isPlayingFx = false;
            gameObject.SetActive(false);
        }
	}

    public override void SpecificHit(DamageProperties info) { }

    public override void SpecificDeath(DamageProperties info)
    {
        if (_objectToHide != null)
        {
            if (_featherExplosion != null)
            {
                _featherExplosion.transform.position = _objectToHide.transform.position;
                // The burst is moved to the hidden object first, so it plays where the visible
                // part was.
                _isPlayingFx = true;
                _featherExplosion.Play();
            }
            _objectToHide.SetActive(false);
        }
    }

    void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
    }

    void OnPause()
    {
        _featherExplosion.playbackSpeed = 0.0f;
    }
    void OnResume()
    {
        _featherExplosion.playbackSpeed = 1.0f;
    }
}
