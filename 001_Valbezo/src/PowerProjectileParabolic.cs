/*
 * Moves a projectile along a curve supplied by an Abstract2DFunction, sampled by an abscissa that
 * grows on each unpaused frame from a start value to an end value. Init asks the curve for the
 * start, hit and end abscissas and derives the speed from the requested duration. StartFx then
 * places the projectile and arms Update. Reaching the hit abscissa raises the hit event once, and
 * reaching the end abscissa raises the end event and disarms the projectile. The curve is a
 * separate instance made from the prefab and kept beside the projectile under the same parent.
 */
using UnityEngine;

public class PowerProjectileParabolic : AbstractProjectileFx
{
	#region member variables

	[SerializeField]
	private Abstract2DFunction _functionPrefab;

	private Abstract2DFunction _localFunction;

	private float _startAbscissa = 0.0f;
	private float _hitAbscissa = 1.0f;
	private float _endAbscissa = 2.0f;

	private bool _hasHit = false;

	private float _abscissaSpeed = 5.0f; //Speed at witch the shadow needs to progress trough the curve

	/// <summary>
	/// float.MinValue marks the projectile as idle, because Update only advances while the abscissa
	/// is at or above the start value.
	/// </summary>
	private float _currentAbscissa = float.MinValue;

	private Vector3 _previousPosition = Vector3.zero;

	#endregion
	#region accessors

	public Abstract2DFunction FunctionPrefab
	{
		set
		{
			// Destroys the previous curve instance, so each projectile owns at most one.
			if(_localFunction != null)
			{
				Destroy(_localFunction.gameObject);
			}
			_localFunction = null;

			_functionPrefab = value;

			if(_functionPrefab != null)
			{
				_localFunction = Instantiate(_functionPrefab) as Abstract2DFunction;
				
				// Parented to this object's parent rather than to this object, so moving the
				// projectile along the curve does not move the curve.
				_localFunction.transform.parent = transform.parent;
			}
		}
		get { return _functionPrefab; }
	}

	#endregion
	#region methods
	/// <summary>
	/// Inits the shadow. Require a duration value.
	/// </summary>
	/// <param name="duration">Duration of the shadow's path.</param>
	/// <param name="source">A Vector3 reference to the "birth"'s coordinates.</param>
	/// <param name="dest">A Vector3  reference to the "target"'s coordinates</param>
	/// <param name="argsControl">A array of float values that will be give to the function to set its desired shape.</param>
	public void Init(float duration, Vector3 source, Vector3 dest, params float[] argsControl)
	{
		// Needs a curve instance to exist; InitForProjectile returns the start, hit and end
		// abscissas in x, y and z.
		InitWithDuration(_localFunction.InitForProjectile(source, dest, argsControl), duration);
	}

	/// <summary>
	/// Initialize the abscissa of the fx using a vector3 and a speed
	/// </summary>
	/// <param name="abscissas">Contain the start, hit and end abscissa</param>
	/// <param name="abscissaSpeed">Speed at witch the graph's progression varies(don't have any units because it don't depend on gameplay).</param>
	private void InitWithSpeed(Vector3 abscissas, float abscissaSpeed)
	{
		InitWithSpeed(abscissas.x, abscissas.y, abscissas.z, abscissaSpeed);
	}

	/// <summary>
	/// Initialize the abscissa of the fx using floats and a speed
	/// </summary>
	/// <param name="abscissas">Contain the start, hit and end abscissa</param>
	/// <param name="abscissaSpeed">Speed at witch the graph's progression varies(don't have any units because it don't depend on gameplay).</param>
	private void InitWithSpeed(float startAbscissa, float hitAbscissa, float endAbscissa, float abscissaSpeed)
	{
		_startAbscissa = startAbscissa;

		_hitAbscissa = hitAbscissa;
		_endAbscissa = endAbscissa;

		_abscissaSpeed = abscissaSpeed;
	}

	/// <summary>
	/// Initialize the abscissa of the fx using a vector3 and a duration
	/// </summary>
	/// <param name="abscissas">Contain the start, hit and end abscissa</param>
	/// <param name="duration">Duration of the shadow's path.</param>
	private void InitWithDuration(Vector3 abscissas, float duration)
	{
		InitWithDuration(abscissas.x, abscissas.y, abscissas.z, duration);
	}

	/// <summary>
	/// Initialize the abscissa of the fx using floats and a duration
	/// </summary>
	/// <param name="abscissas">Contain the start, hit and end abscissa</param>
	/// <param name="duration">Duration of the shadow's path.</param>
	private void InitWithDuration(float startAbscissa, float hitAbscissa, float endAbscissa, float duration)
	{
		// The speed is chosen so that the hit abscissa, not the end, is reached after the
		// duration. For example, start 0, hit 1, end 2 and duration 0.5 give speed 2, so the hit
		// comes at 0.5 s and the end at 1 s.
		InitWithSpeed(startAbscissa, hitAbscissa, endAbscissa, (hitAbscissa - startAbscissa) / duration);
	}

	public override void StartFx()
	{
		_currentAbscissa = _startAbscissa;
		transform.position = _localFunction.GetPosition(_startAbscissa);
		// Faces along the curve by sampling a point slightly further on, since there is no
		// previous position yet.
		transform.forward = _localFunction.GetPosition(_startAbscissa + .1f) - transform.position;
		_hasHit = false;
		_previousPosition = transform.position;
	}



	private void Awake()
	{
		if(_functionPrefab != null)
		{
			_localFunction = Instantiate(_functionPrefab) as Abstract2DFunction;

			_localFunction.transform.parent = transform.parent;
		}
	}

	/// <summary>
	/// Unity callback オンフレーム
	/// </summary>
	private void Update()
	{
		if (InGameScene.Paused) return;

		if(_currentAbscissa >= _startAbscissa)
		{
			_currentAbscissa += Time.deltaTime * _abscissaSpeed;

			if(_currentAbscissa >= _endAbscissa)
			{
				if(_currentAbscissa >= _hitAbscissa && !_hasHit)
				{
					Vector3 lastPosition = transform.position;
					transform.position = _localFunction.GetPosition(_hitAbscissa);
					OnHitFxEvent();
					transform.position = lastPosition;
				}
				_hasHit = false;
				_currentAbscissa = float.MinValue;
				_previousPosition = Vector3.zero;
				OnEndFxEvent();
			}
			else
			{
				transform.position = _localFunction.GetPosition(_currentAbscissa);
				// Faces along the movement since the previous frame.
				transform.forward = transform.position - _previousPosition;
				_previousPosition = transform.position;

				if(_currentAbscissa >= _hitAbscissa && !_hasHit)
				{
					// Moves to the exact hit point while the hit event is raised, so listeners
					// reading the position see where the projectile struck rather than how far
					// this frame overshot. The frame position is restored afterwards.
					Vector3 trueEndPosition = transform.position;

					transform.position = _localFunction.GetPosition(_hitAbscissa);
					_hasHit = true;
					OnHitFxEvent();

					transform.position = trueEndPosition;
				}
			}
		}
	}

	#endregion
}
