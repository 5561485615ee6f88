/*
 * One stretch of the enemies' road network: a spline of a given width that leads to the shoot
 * zones at its end or on to its next paths. ComputeNextDestination gives the next path on the
 * shortest way to a destination zone (this path when the zone is at its end, null when no way
 * leads there). Destroying a path tells whoever walks it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BaseSpline))]
public class ValbezoPath : MonoBehaviour
{
	public enum ValbezoPathType
	{
		E_NormalPath = 0,
		E_TunnelPath,
	}

	[SerializeField]
	private ValbezoPathType _pathType = ValbezoPathType.E_NormalPath;
	[SerializeField]
	private float _splineWidth = 4.0f;
	[SerializeField]
	private ValbezoPath[] _nextPaths = new ValbezoPath[0];
	[SerializeField]
	private DestinationZone[] _shootZones = new DestinationZone[0];

	public event Action<ValbezoPath> ThisPathHasBeenDestroyed;

	private static List<ValbezoPath> _allPaths = new List<ValbezoPath>();
	private static int _nextDijkstraId = 0;
	// For each destination zone id, the length of the shortest way from each path to the zone.
	private static Dictionary<int, Dictionary<ValbezoPath, float>> _distancesToZone = new Dictionary<int, Dictionary<ValbezoPath, float>>();

	private BaseSpline _spline;

	public BaseSpline Spline
	{
		get
		{
			if (_spline == null)
			{
				_spline = GetComponent<BaseSpline>();
			}
			return _spline;
		}
	}

	public float SplineWidth
	{
		get { return _splineWidth; }
	}

	public ValbezoPath[] NextPaths
	{
		get { return _nextPaths; }
	}

	public DestinationZone[] ShootZones
	{
		get { return _shootZones; }
	}

	public ValbezoPathType PathType
	{
		get { return _pathType; }
	}

	void Awake()
	{
		_allPaths.Add(this);
		_distancesToZone.Clear();
		GiveIdsToZones();
	}

	void OnDestroy()
	{
		_allPaths.Remove(this);
		_distancesToZone.Clear();
		if (ThisPathHasBeenDestroyed != null && InGameScene.IsInGame)
		{
			ThisPathHasBeenDestroyed(this);
		}
	}

	private void GiveIdsToZones()
	{
		foreach (DestinationZone zone in _shootZones)
		{
			if (zone != null && zone.m_DijsktraId < 0)
			{
				zone.m_DijsktraId = _nextDijkstraId++;
			}
		}
	}

	private bool LeadsTo(int dijkstraId)
	{
		foreach (DestinationZone zone in _shootZones)
		{
			if (zone != null && zone.m_DijsktraId == dijkstraId)
			{
				return true;
			}
		}
		return false;
	}

	public ValbezoPath ComputeNextDestination(int dijkstraId)
	{
		if (dijkstraId < 0)
		{
			return null;
		}
		if (LeadsTo(dijkstraId))
		{
			return this;
		}
		Dictionary<ValbezoPath, float> distances = DistancesTo(dijkstraId);
		ValbezoPath best = null;
		float bestDistance = float.MaxValue;
		foreach (ValbezoPath next in _nextPaths)
		{
			float distance;
			if (next != null && distances.TryGetValue(next, out distance) && distance < bestDistance)
			{
				best = next;
				bestDistance = distance;
			}
		}
		return best;
	}

	private static Dictionary<ValbezoPath, float> DistancesTo(int dijkstraId)
	{
		Dictionary<ValbezoPath, float> distances;
		if (_distancesToZone.TryGetValue(dijkstraId, out distances))
		{
			return distances;
		}
		// Dijkstra from the zone backwards: a path's distance is its own length plus the best of
		// its next paths (its length alone when the zone is at its end).
		distances = new Dictionary<ValbezoPath, float>();
		List<ValbezoPath> open = new List<ValbezoPath>();
		Dictionary<ValbezoPath, float> tentative = new Dictionary<ValbezoPath, float>();
		foreach (ValbezoPath path in _allPaths)
		{
			if (path != null && path.LeadsTo(dijkstraId))
			{
				tentative[path] = path.Spline.Length;
				open.Add(path);
			}
		}
		while (open.Count > 0)
		{
			ValbezoPath closest = open[0];
			foreach (ValbezoPath path in open)
			{
				if (tentative[path] < tentative[closest])
				{
					closest = path;
				}
			}
			open.Remove(closest);
			distances[closest] = tentative[closest];
			foreach (ValbezoPath previous in _allPaths)
			{
				if (previous == null || distances.ContainsKey(previous) || Array.IndexOf(previous._nextPaths, closest) < 0)
				{
					continue;
				}
				float distance = distances[closest] + previous.Spline.Length;
				float known;
				if (!tentative.TryGetValue(previous, out known) || distance < known)
				{
					tentative[previous] = distance;
					if (!open.Contains(previous))
					{
						open.Add(previous);
					}
				}
			}
		}
		_distancesToZone[dijkstraId] = distances;
		return distances;
	}

	public static void ResetDijkstra()
	{
		_distancesToZone.Clear();
		_allPaths.Clear();
		_nextDijkstraId = 0;
	}
}
