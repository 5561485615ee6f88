/*
 * A pool of copies of one prefab, created under a parent when the pool starts. GetInstance hands
 * out a free copy (a new one while the pool may grow, else null when all are in use) and runs the
 * activation function on it; DisposeInstance gives it back and runs the deactivation function.
 * Copies of an auto-disposable pool know their pool (AutoDisposablePooledObject) to give
 * themselves back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Pool
{
	/// <summary>
	/// Run on a copy at three moments: once when it is created (onCreate), on each GetInstance
	/// (onGet) and on each accepted DisposeInstance (onDispose).
	/// </summary>
	public delegate void Initializer(GameObject go);
	public delegate GameObject Instanciator(GameObject parent);

	[SerializeField]
	private GameObject _prefab = null;
	[SerializeField]
	private int _initialSize = 5;
	[SerializeField]
	private bool _canGrow = true;
	[SerializeField]
	private bool _autoDisposablePool = false;

	private GameObject _parent;
	private Instanciator _instanciator;
	private Initializer _onCreate;
	private Initializer _onGet;
	private Initializer _onDispose;
	/// <summary>
	/// Start works only once; a second call logs a warning and keeps the first callbacks.
	/// GetInstance returns null until Start has run.
	/// </summary>
	private bool _started = false;
	/// <summary>
	/// A copy sits in at most one of these two lists. Free copies may have been destroyed elsewhere
	/// and are pruned on the next GetInstance.
	/// </summary>
	private List<GameObject> _free = new List<GameObject>();
	private List<GameObject> _inUse = new List<GameObject>();

	public GameObject Prefab
	{
		get { return _prefab; }
		set { _prefab = value; }
	}

	public bool AutoDisposablePool
	{
		get { return _autoDisposablePool; }
		set { _autoDisposablePool = value; }
	}

	public void Start(GameObject parent, Initializer onCreate, Initializer onGet, Initializer onDispose)
	{
		Start(parent, BasicInstanciatorFunction, onCreate, onGet, onDispose);
	}

	public void Start(GameObject parent, Instanciator instanciator, Initializer onCreate, Initializer onGet, Initializer onDispose)
	{
		if (_started)
		{
			ValbezoDebug.LogWarning("[Pool] The pool of " + _prefab + " has already been started.");
			return;
		}
		// Marked as started before the prefab check, so a pool without a prefab stays started but
		// empty and can never be started again.
		_started = true;
		_parent = parent;
		_instanciator = instanciator;
		_onCreate = onCreate;
		_onGet = onGet;
		_onDispose = onDispose;

		if (_prefab == null)
		{
			ValbezoDebug.LogError("[Pool] A pool has no prefab (parent " + parent + ").");
			return;
		}
		// The initial copies go straight to the free list: onCreate runs on each, onGet does not.
		// With the default size, five copies are made here.
		for (int i = 0; i < _initialSize; ++i)
		{
			_free.Add(Create());
		}
	}

	public GameObject BasicInstanciatorFunction(GameObject parent)
	{
		GameObject go = (GameObject)UnityEngine.Object.Instantiate(_prefab);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
		}
		return go;
	}

	public GameObject NGUIInstanciatorBasicFunction(GameObject parent)
	{
		return NGUITools.AddChild(parent, _prefab);
	}

	private GameObject Create()
	{
		GameObject go = _instanciator(_parent);
		// An existing AutoDisposablePooledObject on the prefab is reused rather than duplicated,
		// and either way it is pointed at this pool.
		if (_autoDisposablePool)
		{
			AutoDisposablePooledObject auto = go.GetComponent<AutoDisposablePooledObject>();
			if (auto == null)
			{
				auto = go.AddComponent<AutoDisposablePooledObject>();
			}
			auto.OwnerPool = this;
		}
		if (_onCreate != null)
		{
			_onCreate(go);
		}
		return go;
	}

	public GameObject GetInstance()
	{
		if (!_started || _prefab == null)
		{
			return null;
		}
		// Destroyed Unity objects compare equal to null, so copies destroyed outside the pool are
		// dropped here instead of being handed out.
		_free.RemoveAll(go => go == null);
		GameObject instance = null;
		if (_free.Count > 0)
		{
			// Taken from the end of the list, so the copy given back most recently is reused
			// first.
			instance = _free[_free.Count - 1];
			_free.RemoveAt(_free.Count - 1);
		}
		else if (_canGrow)
		{
			instance = Create();
		}
		else
		{
			// A pool that cannot grow and has no free copy returns null and leaves both lists
			// unchanged.
			return null;
		}
		_inUse.Add(instance);
		if (_onGet != null)
		{
			_onGet(instance);
		}
		return instance;
	}

	public void DisposeInstance(GameObject go)
	{
		// Remove fails for a copy that is not in use, so a second dispose or a foreign object is
		// ignored and onDispose runs at most once per GetInstance.
		if (go == null || !_inUse.Remove(go))
		{
			return;
		}
		_free.Add(go);
		if (_onDispose != null)
		{
			_onDispose(go);
		}
	}

	public void DisposeAll(Func<GameObject, bool> predicate)
	{
		// A snapshot is needed because DisposeInstance removes from _inUse inside the loop. A null
		// predicate disposes every copy; destroyed ones are dropped without going to the free
		// list.
		foreach (GameObject go in _inUse.ToArray())
		{
			if (go == null)
			{
				_inUse.Remove(go);
			}
			else if (predicate == null || predicate(go))
			{
				DisposeInstance(go);
			}
		}
	}

	public void ApplyOnAll(Initializer function)
	{
		// Free copies are handled first, then the ones in use, each list through a snapshot; the
		// function itself is not null-checked.
		foreach (GameObject go in _free.ToArray())
		{
			if (go != null)
			{
				function(go);
			}
		}
		foreach (GameObject go in _inUse.ToArray())
		{
			if (go != null)
			{
				function(go);
			}
		}
	}

	public static void ActivateBasicFunction(GameObject go)
	{
		go.SetActive(true);
	}

	public static void DeactivateBasicFunction(GameObject go)
	{
		go.SetActive(false);
	}
}
