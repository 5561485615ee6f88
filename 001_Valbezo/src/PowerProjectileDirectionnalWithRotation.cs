/*
 * Moves a projectile in a straight line from a source point to a target at a fixed speed while
 * spinning it around an axis, then raises the end event. Callers set the source, target, direction
 * and rotation through the setters before StartFx. StartFx turns the distance into a per-second
 * progress ratio, and Update adds to that ratio on every unpaused frame. The object subscribes to
 * the scene-exit event in Awake and unsubscribes either when that event fires or on destroy,
 * whichever comes first.
 */
using UnityEngine;

public class PowerProjectileDirectionnalWithRotation : AbstractProjectileFx
{
	#region member variables

	[SerializeField]
	private float _speed = 5.0f;
	
	private Vector3 _sourcePos = Vector3.zero;
	private Vector3 _destPos = Vector3.zero;
	private Vector3 _direction = Vector3.forward;

	private bool _moving = false;

	private Vector3 _rotationAxis = Vector3.right;
	private float _rotationSpeed = 360.0f; //n = 360.0f -> 1 rotation per second
	
	private bool _registeredOnExitScene = false;

	private float _currentRatio = 0.0f;
	private float _speedRatio = 0.0f;

	#endregion
	#region accessors

	public float Speed
	{
		get { return _speed; }
		set { _speed = value; }
	}

	#endregion
	#region methods

	private void OnDestroy()
	{
		if(_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	private void Awake()
	{
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}
	
	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		OnSceneWillExit();
	}

	public void SetSource(Vector3 source)
	{
		_sourcePos = source;
	}

	public void SetTarget(Vector3 target)
	{
		_destPos = target;
	}

	public void SetDirection(Vector3 direction)
	{
		_direction = direction;
	}

	public void SetRotationParam(Vector3 axis, float rotationSpeed)
	{
		_rotationAxis = axis;
		_rotationSpeed = rotationSpeed;
	}

	/// <summary>
	/// Example: a source 10 units from the target at speed 5 gives a duration of 2 and a ratio of
	/// 0.5 per second. The object is first turned back by 720 degrees, so the spin built up over
	/// the flight brings it close to its LookAt orientation on arrival.
	/// </summary>
	public override void StartFx()
	{
		Vector3 distVect = _destPos - _sourcePos;
		float duration = distVect.magnitude / Speed;

		_speedRatio = Speed / distVect.magnitude;

		transform.position = _sourcePos;
		
		transform.LookAt(transform.position + _direction, Vector3.up);
		transform.Rotate(_rotationAxis, -_rotationSpeed * duration, Space.World);

		_currentRatio = 0.0f;
		_moving = true;
	}

	private void SetPosition(float ratio)
	{
		transform.position = Vector3.Lerp(_sourcePos, _destPos, ratio);
	}

	private void Rotate(float deltaTime)
	{
		transform.Rotate(_rotationAxis, _rotationSpeed * deltaTime, Space.World);
	}

	private void Update()
	{
		if (InGameScene.Paused) return;

		if(_moving)
		{
			_currentRatio += Time.deltaTime * _speedRatio;
			
			// Tested before clamping, so the last frame lands exactly on the target and still
			// triggers the end.
			bool isAtEnd = _currentRatio > 1.0f;
			_currentRatio = Mathf.Clamp01(_currentRatio);
			
			SetPosition(_currentRatio);
			Rotate(Time.deltaTime);

			if(isAtEnd)
			{
				_moving = false;
				// LookAt is applied again to remove the spin left over because the frame times do
				// not add up exactly to the duration.
				transform.LookAt(transform.position + _direction, Vector3.up);
				OnEndFxEvent();
			}
		}
	}

	#endregion
}
