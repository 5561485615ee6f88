/*
 * Where a wave's enemies enter the map: the start of a path. A wave given to an idle spawn point
 * spawns here rank by rank: each enemy gets a destination zone of its class that a way leads to
 * from the start path (by the template's order of zone types), reserves a spot there and starts
 * walking, side by side with its rank. When the wave ends the spawn point is idle again and says
 * so.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
	public enum ESpawnPointType
	{
		E_SPAWN_POINT_TYPE_NEAR = 0,
		E_SPAWN_POINT_TYPE_MEDIUM,
		E_SPAWN_POINT_TYPE_FAR,
	}

	public enum ESpawnPointState
	{
		E_SPAWN_POINT_STATE_IDLE = 0,
		E_SPAWN_POINT_STATE_SPAWNING,
	}

	/// <summary>
	/// Raised after a wave ends, once this spawn point is idle again.
	/// </summary>
	public static event Action<SpawnPoint> spawnPointIsAvailableEvent;

	[SerializeField]
	private ESpawnPointType _spawnPointType = ESpawnPointType.E_SPAWN_POINT_TYPE_NEAR;
	[SerializeField]
	private ValbezoPath _startPath = null;

	private ESpawnPointState _spawnPointState = ESpawnPointState.E_SPAWN_POINT_STATE_IDLE;
	private Wave _wave = null;
	private List<DestinationZone> _destinationZones = new List<DestinationZone>();

	public ESpawnPointType SpawnPointType
	{
		get { return _spawnPointType; }
	}

	public ESpawnPointState SpawnPointState
	{
		get { return _spawnPointState; }
	}

	void Awake()
	{
		// Awake adds one and Start removes it after registering, so a non-zero count means some
		// object has not registered yet. The count still falls when there is no WaveManager.
		++WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
	}

	void Start()
	{
		if (WaveManager.Instance != null)
		{
			WaveManager.Instance.registerASpawnPoint(this);
		}
		--WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
	}

	void OnDestroy()
	{
		// Unsubscribes from the current wave so that its events no longer reach a destroyed spawn
		// point.
		StopSpawning();
	}

	public void registerADestinationZone(DestinationZone destinationZone)
	{
		if (!_destinationZones.Contains(destinationZone))
		{
			_destinationZones.Add(destinationZone);
		}
	}

	public void SpawnWave(Wave wave)
	{
		// Any previous wave's handlers are removed first, so a spawn point follows one wave at a
		// time. The wave is not null-checked.
		StopSpawning();
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_STATE_SPAWNING;
		_wave = wave;
		_wave.WaveSpawnEvent += SpawnCharacters;
		_wave.WaveEndEvent += WaveHasEnded;
	}

	private void StopSpawning()
	{
		if (_wave != null)
		{
			_wave.WaveSpawnEvent -= SpawnCharacters;
			_wave.WaveEndEvent -= WaveHasEnded;
			_wave = null;
		}
	}

	private void WaveHasEnded(Wave wave)
	{
		StopSpawning();
		_spawnPointState = ESpawnPointState.E_SPAWN_POINT_STATE_IDLE;
		if (spawnPointIsAvailableEvent != null)
		{
			spawnPointIsAvailableEvent(this);
		}
	}

	private void SpawnCharacters(Wave wave, int nbCharacters)
	{
		// Each failure is reported to WaveManager with its cause, and only that enemy is skipped.
		// The zone is chosen before a character is taken from the pool.
		for (int i = 0; i < nbCharacters; ++i)
		{
			DestinationZone destination = ChooseDestinationZone(wave);
			if (destination == null)
			{
				WaveManager.Instance.characterNotSpawned(this, WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE);
				continue;
			}
			GameObject go = WaveManager.Instance.GetACharacter(wave.CharacterType);
			if (go == null)
			{
				WaveManager.Instance.characterNotSpawned(this, WaveManager.ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL);
				continue;
			}
			Character character = go.GetComponent<Character>();
			// LootOverrideFor gets true only for the last enemy of this batch, and only when the
			// wave is already marked finished. A null result leaves the character's loot as it
			// was.
			LootProperties lootOverride = wave.LootOverrideFor(wave.Finished && i == nbCharacters - 1);
			if (lootOverride != null)
			{
				character.LootProperties = lootOverride;
			}

			// The spot is reserved and the zone stored as the shoot destination before the
			// character starts walking.
			destination.ReserveASpot(go);
			character.shootProperties.shootZoneDestination = destination;

			go.transform.position = transform.position;
			go.transform.rotation = transform.rotation;
			CharacterControllerWalking walking = character.controller.GetController<CharacterControllerWalking>();
			// Spreads the rank evenly over -1 to 1. For 3 enemies, i = 0, 1, 2 gives -1, 0 and 1.
			// A lone enemy gets 0, which also avoids dividing by zero.
			walking.m_WidthOffset = nbCharacters > 1 ? -1.0f + 2.0f * i / (nbCharacters - 1) : 0.0f;
			// The spline is set before the walking controller is made the next one.
			walking.Spline = _startPath;
			character.controller.SetNextController<CharacterControllerWalking>();
		}
	}

	private DestinationZone ChooseDestinationZone(Wave wave)
	{
		if (_startPath == null)
		{
			ValbezoDebug.LogError("[SpawnPoint] " + name + " has no start path.");
			return null;
		}
		List<DestinationZone.EDestinationZoneType> order = wave.DestinationZoneOrder;
		// The loop runs at least once, so an empty order accepts any zone type in a single pass.
		// With an order of FAR then NEAR, NEAR zones are tried only when no FAR zone qualifies.
		for (int o = 0; o < Mathf.Max(order.Count, 1); ++o)
		{
			// Candidates must still exist, match the wave's character class, have a free position
			// and be reachable from the start path.
			List<DestinationZone> candidates = _destinationZones.FindAll(zone => zone != null
				&& (order.Count == 0 || zone.ShootZoneType == order[o])
				&& zone.CharacterClass == wave.CharacterClass
				&& zone.AvailablePositionCount > 0
				&& _startPath.ComputeNextDestination(zone.m_DijsktraId) != null);
			if (candidates.Count > 0)
			{
				// Picks uniformly among the candidates of the first type that has any; the integer
				// Random.Range excludes its upper bound.
				return candidates[UnityEngine.Random.Range(0, candidates.Count)];
			}
		}
		return null;
	}
}
