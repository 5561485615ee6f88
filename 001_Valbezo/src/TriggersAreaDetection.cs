/*
 * Finds the Hittables inside the area of this object's trigger collider (a SphereCollider or a
 * BoxCollider). StartTrigger arms the area and calls back on a later frame, once the physics has
 * had a pass to report what overlaps it; from then until StopTrigger, Detect returns the live
 * Hittables with a collider overlapping the area, except those added with AddRejected. StopTrigger
 * (or deactivating the object, as pools do) forgets the callback and the rejected ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggersAreaDetection : MonoBehaviour
{
	public delegate void CanDetectCallback(TriggersAreaDetection sender);

	private CanDetectCallback _canDetectCallback = null;
	private int _startFrame = 0;
	private List<Hittable> _rejected = new List<Hittable>();

	public void StartTrigger(CanDetectCallback callback)
	{
		_canDetectCallback = callback;
		_startFrame = Time.frameCount;
	}

	public void StopTrigger()
	{
		_canDetectCallback = null;
		_rejected.Clear();
	}

	public void AddRejected(Hittable hittable)
	{
		if(hittable != null && !_rejected.Contains(hittable))
		{
			_rejected.Add(hittable);
		}
	}

	public Hittable[] Detect()
	{
		List<Hittable> detected = new List<Hittable>();
		Collider area = GetComponent<Collider>();
		if(area == null)
		{
			ValbezoDebug.LogError("[TriggersAreaDetection] " + name + " has no collider!");
			return detected.ToArray();
		}
		foreach(Hittable hittable in FindObjectsOfType<Hittable>())
		{
			if(hittable.IsAlive && !_rejected.Contains(hittable) && IsInArea(area, hittable))
			{
				detected.Add(hittable);
			}
		}
		return detected.ToArray();
	}

	private void Update()
	{
		if(_canDetectCallback != null && Time.frameCount > _startFrame && !InGameScene.Paused)
		{
			CanDetectCallback callback = _canDetectCallback;
			_canDetectCallback = null;
			callback(this);
		}
	}

	private void OnDisable()
	{
		StopTrigger();
	}

	/// <summary>
	/// True when one of the enabled colliders of the hittable overlaps the area.
	/// </summary>
	internal static bool IsInArea(Collider area, Hittable hittable)
	{
		Bounds areaBounds = area.bounds;
		foreach(Collider other in hittable.GetComponentsInChildren<Collider>())
		{
			if(!other.enabled || other == area)
			{
				continue;
			}
			Bounds otherBounds = other.bounds;
			if(area is SphereCollider)
			{
				Vector3 closest = Vector3.Min(Vector3.Max(areaBounds.center, otherBounds.min), otherBounds.max);
				if((closest - areaBounds.center).sqrMagnitude <= areaBounds.extents.x * areaBounds.extents.x)
				{
					return true;
				}
			}
			else if(areaBounds.Intersects(otherBounds))
			{
				return true;
			}
		}
		return false;
	}
}
