/*
 * The scene's crates dropped by killed enemies: DropCrate takes a crate from the pool, puts it on
 * the ground where the enemy fell and fills it from the enemy's loot pattern. The HUD parents its
 * reward icons under this object.
 */
using UnityEngine;

public class CrateManager : MonoBehaviour
{
	[SerializeField]
	private Pool _cratePool = new Pool();

	private static InGameScene.InGameSceneAccessor _accessor = null;

	public static CrateManager Instance
	{
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.CrateManagerInstance; }
	}

	void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CrateManagerInstance = this;

		_cratePool.AutoDisposablePool = true;
		if (_cratePool.Prefab != null)
		{
			_cratePool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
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

	public Crate DropCrate(CratePattern pattern, Vector3 position)
	{
		GameObject go = _cratePool.GetInstance();
		Crate crate = go != null ? go.GetComponent<Crate>() : null;
		if (crate == null)
		{
			return null;
		}
		go.transform.position = position;
		crate.InitToIdle(pattern);
		crate.InitToPopping();
		return crate;
	}
}
