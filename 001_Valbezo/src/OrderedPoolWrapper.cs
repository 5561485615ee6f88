/*
 * A pool whose copies are used by index, for things drawn anew each frame (HUD border icons,
 * aim dots): this[i] hands out copy i, taking more copies from the pool up to i (null when the
 * pool has none left), and NbInUseInstance = n gives back every copy from index n on.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OrderedPoolWrapper
{
	[SerializeField]
	private Pool _pool = new Pool();

	private List<GameObject> _inUse = new List<GameObject>();

	public GameObject Prefab
	{
		get { return _pool.Prefab; }
	}

	public void Start(GameObject parent, Pool.Initializer onCreate, Pool.Initializer onGet, Pool.Initializer onDispose)
	{
		_pool.Start(parent, onCreate, onGet, onDispose);
	}

	public GameObject this[int index]
	{
		get
		{
			while (_inUse.Count <= index)
			{
				GameObject go = _pool.GetInstance();
				if (go == null)
				{
					return null;
				}
				_inUse.Add(go);
			}
			return _inUse[index];
		}
	}

	public int NbInUseInstance
	{
		get { return _inUse.Count; }
		set
		{
			int count = Mathf.Max(0, value);
			while (_inUse.Count > count)
			{
				_pool.DisposeInstance(_inUse[_inUse.Count - 1]);
				_inUse.RemoveAt(_inUse.Count - 1);
			}
		}
	}
}
