/*
 * Moves a bullet or a bomb in a straight line from a source to a target at a fixed speed, facing
 * its way. The target is a point, or a transform followed while it stays active (a homing shot on
 * a moving enemy). On arrival the hit event is raised, then the end event. Target gives the
 * transform aimed at, if any, so the shooter can tell what was hit.
 */
using UnityEngine;

public class PowerProjectileDirectionnal : AbstractProjectileFx
{
	[SerializeField]
	private float _speed = 100.0f;

	private Vector3 _sourcePos = Vector3.zero;
	private Vector3 _destPos = Vector3.zero;
	private Transform _target = null;
	private bool _moving = false;
	private bool _registeredOnExitScene = false;

	public float Speed
	{
		get { return _speed; }
		set { _speed = value; }
	}

	public Transform Target
	{
		get { return _target; }
	}

	private void Awake()
	{
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}

	private void OnDestroy()
	{
		if(_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		_moving = false;
		OnSceneWillExit();
	}

	public void SetSource(Vector3 source)
	{
		_sourcePos = source;
	}

	public void SetTarget(Vector3 target)
	{
		_destPos = target;
		_target = null;
	}

	public void SetTarget(Transform target)
	{
		_target = target;
		if(target != null)
		{
			_destPos = target.position;
		}
	}

	public override void StartFx()
	{
		transform.position = _sourcePos;
		if(_destPos != _sourcePos)
		{
			transform.forward = _destPos - _sourcePos;
		}
		_moving = true;
	}

	private void Update()
	{
		if(InGameScene.Paused || !_moving)
		{
			return;
		}
		if(_target != null && _target.gameObject.activeInHierarchy)
		{
			_destPos = _target.position;
		}

		Vector3 toDest = _destPos - transform.position;
		float step = _speed * Time.deltaTime;
		if(step * step >= toDest.sqrMagnitude)
		{
			transform.position = _destPos;
			_moving = false;
			OnHitFxEvent();
			OnEndFxEvent();
		}
		else
		{
			transform.forward = toDest;
			transform.position += toDest.normalized * step;
		}
	}
}
