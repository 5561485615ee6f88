/*
 * Keeps a projector matching the object's world scale: scale (4, 2, 1) gives orthographic size 2
 * and aspect ratio 2.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class ProjectorScaling : MonoBehaviour
{
	private Projector _projector;

	void Start ()
	{
		_projector = GetComponent<Projector>();
	}
	
	void Update ()
	{
		_projector.orthographicSize = transform.lossyScale.y;
		_projector.aspectRatio = transform.lossyScale.x / transform.lossyScale.y;
	}
}
