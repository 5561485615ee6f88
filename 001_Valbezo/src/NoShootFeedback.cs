/*
 * The scene's two feedbacks shown where a shot cannot be made: "no ammo" and "no visibility".
 * Each comes from an auto-disposable pool, so that the weapon that plays it lets it give itself
 * back when its effect ends (null when the pool has none left).
 */
using UnityEngine;

public class NoShootFeedback : MonoBehaviour
{
	[SerializeField]
	private Pool _noAmmoPool = new Pool();
	[SerializeField]
	private Pool _noVisibilityPool = new Pool();

	private static InGameScene.InGameSceneAccessor _accessor = null;

	public static NoShootFeedback Instance
	{
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.NoShootFeedbackInstance; }
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.NoShootFeedbackInstance = this;

		_noAmmoPool.AutoDisposablePool = true;
		_noVisibilityPool.AutoDisposablePool = true;
		foreach (Pool pool in new Pool[] { _noAmmoPool, _noVisibilityPool })
		{
			if (pool.Prefab != null)
			{
				pool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
			}
		}
	}

	void OnDestroy()
	{
		if (_accessor != null)
		{
			_accessor.DismissAccessor();
		}
		_accessor = null;
	}

	public GameObject GetNoAmmoInstance()
	{
		return _noAmmoPool.GetInstance();
	}

	public GameObject GetNoVisibiltyInstance()
	{
		return _noVisibilityPool.GetInstance();
	}
}
