/*
 * Tells whether a live Hittable is inside the area of this object's SphereCollider, while the
 * detection is on (between StartDetection and StopDetection). MoveCollider places the area.
 */
using UnityEngine;

public class BooleanTriggerAreaDetection : MonoBehaviour
{
	private bool _detecting = false;

	public void StartDetection()
	{
		_detecting = true;
	}

	public void StopDetection()
	{
		_detecting = false;
	}

	public void MoveCollider(Vector3 position)
	{
		transform.position = position;
	}

	public bool HittableInArea()
	{
		SphereCollider area = GetComponent<SphereCollider>();
		if(!_detecting || area == null)
		{
			return false;
		}
		foreach(Hittable hittable in FindObjectsOfType<Hittable>())
		{
			if(hittable.IsAlive && TriggersAreaDetection.IsInArea(area, hittable))
			{
				return true;
			}
		}
		return false;
	}
}
