/*
 * Base class for character movement components. On Awake it caches the Character component and the
 * walk animation state named by the current walk animation, then subscribes to the scene's pause,
 * resume and exit events. Those subscriptions are removed on scene exit or, if still present, on
 * destroy. Subclasses call ProcessWalkAnimation after moving, so the walk clip's playback speed
 * follows the distance actually covered. Pause and resume are forwarded to the abstract hooks.
 */
using UnityEngine;

/// <summary>
/// Gère les mouvement des persos (ie Raider et Joc)
/// </summary>
public abstract class AbstractCharacterController : MonoBehaviour {

	private Character _character;
	public Character character {
		get {
			return _character;
		}
	}

	protected AbstractCharacterController() {}
	
	/// <summary>
	/// The flag lets scene exit and destruction share one unsubscribe path, so whichever runs first
	/// does the work.
	/// </summary>
	void OnDestroy() {
		if (_registeredOnExitScene) {
			OnStartExitScene();
		}
	}

	void Awake () {
		_character = GetComponent<Character>();
		InGameScene.PauseEvent += new InGameScene.func(OnPause);
		InGameScene.ResumeEvent += new InGameScene.func(OnResume);
		InGameScene.StartExitInGameSceneEvent += new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = true;
		// Looked up once by name. Later changes to the current walk animation name do not change
		// which state gets its speed set below.
		_walkAnimCache = character.Child.animation[character.walkProperties.CurrentAnimationName];
	}
	
	bool _registeredOnExitScene = false;
	void OnStartExitScene() {
		InGameScene.PauseEvent -= new InGameScene.func(OnPause);
		InGameScene.ResumeEvent -= new InGameScene.func(OnResume);
		InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = false;
	}
	private AnimationState _walkAnimCache;
	protected void ProcessWalkAnimation(Vector3 oldPosition) {
		if (_walkAnimCache != null) {
			float speedFactor = Time.deltaTime;
			Vector3 newPosition = transform.position;
			//Calcul de la vitesse du perso pour adapter le temps des animation durant la marche.
			Vector3 diff = newPosition - oldPosition;
			// Units per second over this frame: moving 0.5 in a 0.02 s frame gives 25. Multiplied
			// by timePerMeterFrame, this becomes the clip's playback speed.
			float speed = diff.magnitude / speedFactor;
			float cycleTime = character.walkProperties.timePerMeterFrame * speed;
			// When the walk clip has stopped, HasFinishWalkCycle picks the next random walk name,
			// the cached state is rewound and the chosen clip is played.
			if (!character.Child.animation.IsPlaying(character.walkProperties.CurrentAnimationName)) 
			{
				string animToPlay = character.walkProperties.HasFinishWalkCycle();
				_walkAnimCache.time = 0;
				character.Child.animation.Play(animToPlay);
			}
			_walkAnimCache.speed = cycleTime;
		}
	}

	public void OnPause() {
		SpecificOnPause();
	}
	
	public void OnResume() {
		SpecificOnResume();
	}
	
	public abstract void SpecificOnPause();
	
	public abstract void SpecificOnResume();
}
