/*
 * Turns the object each frame to face CameraController's camera, when one exists.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour 
{	
	void Update()
	{
		if(CameraController.Instance != null)
			transform.LookAt(CameraController.Instance.transform.position);
	}
}
