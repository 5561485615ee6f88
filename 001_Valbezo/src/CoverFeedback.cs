/*
 * A cover object (wall, sandbags) of a shoot zone: enemies shooting from that zone are covered.
 * Its outline object is what the cover tutorial leaves out of the downlight.
 */
using UnityEngine;

public class CoverFeedback : MonoBehaviour
{
	[SerializeField]
	private ShootZone _shootZone = null;
	[SerializeField]
	private GameObject _localOutlineObject = null;

	public ShootZone ShootZone
	{
		get { return _shootZone; }
	}

	public GameObject LocalOutlineObject
	{
		get { return _localOutlineObject; }
	}

	void Start()
	{
		if (CoverFeedbackManager.Instance != null)
		{
			CoverFeedbackManager.Instance.Register(this);
		}
	}

	void OnDestroy()
	{
		if (CoverFeedbackManager.Instance != null)
		{
			CoverFeedbackManager.Instance.Unregister(this);
		}
	}

	public static ShootZone FindClosestShootZone(Vector3 position)
	{
		ShootZone closest = null;
		float closestSqrDistance = float.MaxValue;
		foreach (ShootZone zone in FindObjectsOfType<ShootZone>())
		{
			float sqrDistance = (zone.transform.position - position).sqrMagnitude;
			if (sqrDistance < closestSqrDistance)
			{
				closest = zone;
				closestSqrDistance = sqrDistance;
			}
		}
		return closest;
	}
}
