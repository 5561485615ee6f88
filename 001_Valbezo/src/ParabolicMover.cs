/*
 * Moves an object to a target along a falling arc, driven by Update only after ParabolaTo enables
 * it. Horizontal motion is linear, height follows y = from.y − gravity·t², and hasFinishedEvent
 * fires once on arrival.
 */
using UnityEngine;

public class ParabolicMover : MonoBehaviour {
	
	float _totalTime;
	float _timeRatio;
	
	Vector3 _toPosition = new Vector3();
	Vector3 _fromPosition = new Vector3();
	Vector3 _oldPosition = new Vector3();
	
	bool _bForward;
	
	float _gravity = 100;
	
	public event hasFinished hasFinishedEvent;

	void Awake()
	{
		enabled = false;
	}

	public void ParabolaTo(Vector3 toPosition, float gravity, bool bForward)
	{
		enabled = true;
		_timeRatio = 0;
		_toPosition = toPosition;
		_fromPosition = transform.position;
		_oldPosition = transform.position;
		_bForward = bForward;
		_gravity = gravity;
		// Duration is the time that fall takes to reach the target height: a 10-unit drop with
		// gravity 100 takes sqrt(0.1) ≈ 0.32 s. A zero drop gives 0, so a positive frame time
		// divided by it is infinite and the object snaps to the target.
		_totalTime = Mathf.Sqrt((transform.position - _toPosition).y/_gravity);
	}
	
	void Update()
	{
		if(!InGameScene.Paused)
		{
			_timeRatio += Time.deltaTime / _totalTime;	// our 1 second timer
			
			if(_timeRatio >= 1)
			{
				transform.position = _toPosition;	// make sure there is no error up to here
				
				if(hasFinishedEvent != null)
				{
					hasFinishedEvent(gameObject);
				}
					
				enabled = false;
				return;
			}
			
			// interpolate from one position to the other
			Vector3 t = (1-_timeRatio) * _fromPosition + _timeRatio * _toPosition;
			// interpolate the height to create a parabola
			
			t.y = _fromPosition.y - _gravity * _timeRatio * _timeRatio * _totalTime * _totalTime;
	
			transform.position = t;
	
			// for projectile, we might want to look forward
			if(_bForward)
			{
				transform.forward = transform.position - _oldPosition;
			}
			
			_oldPosition = transform.position;
		}
	}
	
	public delegate void hasFinished(GameObject sender);
}
