/*
 * A building or prop that can be shot down: once its hit points are gone its intact model is
 * swapped for its ruined one.
 */
using UnityEngine;

public class DestroyableObjects : Hittable
{
	[SerializeField]
	private GameObject _intactState = null;
	[SerializeField]
	private GameObject _destroyedState = null;

	void Awake()
	{
		hitPointProperties.ResetHitPoint();
		if (_destroyedState != null)
		{
			_destroyedState.SetActive(false);
		}
	}

	public override void SpecificDeath(DamageProperties info)
	{
		ValbezoDebug.Log("[DestroyableObjects] " + name + " has been destroyed.");
		if (_intactState != null)
		{
			_intactState.SetActive(false);
		}
		if (_destroyedState != null)
		{
			_destroyedState.SetActive(true);
		}
	}
}
