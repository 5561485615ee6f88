/******************************************
 * SimpleMover is a object mover component.
 *****************************************/
using UnityEngine;

public class SimpleMover : MonoBehaviour {

	public	float speed;

	private Vector3			_toPosition		= new Vector3();
	private Vector3 		_normalizedDirection = new Vector3();
	
	/// <summary>
	/// Starts disabled, so Update does nothing until MoveTo enables it.
	/// </summary>
	void Awake() {
		enabled = false;
	}

	// Never forget to call this method to force object to move
	public void MoveTo(Vector3 toPosition, float speed) {
        enabled = true;
		_toPosition = toPosition;
		this.speed = speed;
		// The direction is taken once, from the current position, so moving the object elsewhere
		// later does not re-aim the move.
		_normalizedDirection = (_toPosition - transform.position).normalized;
	}

	public delegate void hasFinished(GameObject sender);
	public event hasFinished hasFinishedEvent;
	
	void Update() {
		if (!InGameScene.Paused) {
			float movement = Time.deltaTime * speed;
			// Squares are compared to avoid a square root. For example, speed 10 and 0.1 s give a
			// step of 1, so with 0.8 left the object snaps onto the target instead of
			// overshooting.
			if ((movement*movement) >= (_toPosition - transform.position).sqrMagnitude) {
				transform.position = _toPosition;
				if (hasFinishedEvent != null) {
					enabled = false;
					hasFinishedEvent(this.gameObject);
				}
			} else {
				transform.position += movement * _normalizedDirection;
			}
		}
	}

	
}
