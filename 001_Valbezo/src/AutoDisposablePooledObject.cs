/*
 * Lets a pooled effect give itself back to its pool when it is done (the no-ammo and
 * no-visibility feedbacks call AutoDispose from their end callback). The pool that hands the
 * object out sets OwnerPool; without one, the object is only deactivated.
 */
using UnityEngine;

public class AutoDisposablePooledObject : MonoBehaviour
{
	private Pool _ownerPool = null;

	public Pool OwnerPool
	{
		get { return _ownerPool; }
		set { _ownerPool = value; }
	}

	public void AutoDispose()
	{
		if(_ownerPool != null)
		{
			_ownerPool.DisposeInstance(gameObject);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
