/*
 * One wave of a mission, built from a wave pattern entry (WaveConstructor) and the category that
 * picked it (spawn/destination template, character type). Once started, it asks for its units
 * rank by rank (WaveSpawnEvent, heard by the spawn point it was given), ends when all were asked
 * for (WaveEndEvent), and triggers the next wave by its condition: after its timer, or once it
 * has spawned everyone (the WaveManager then waits for no enemy to be left); a manual wave never
 * triggers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Wave
{
	public enum ENextWaveCondition
	{
		E_NEXT_WAVE_CONDITION_TIMER = 0,
		E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT,
		E_NEXT_WAVE_CONDITION_MANUAL,
	}

	public enum ELootOverrideType
	{
		E_LOOT_OVERRIDE_NONE = 0,
		E_LOOT_OVERRIDE_ALL_UNITS,
		E_LOOT_OVERRIDE_LAST_UNIT,
	}

	public delegate void TriggerNextWaveCallback(Wave sender);

	public event TriggerNextWaveCallback TriggerEvent;
	public event Action<Wave> WaveEndEvent;
	public event Action<Wave, int> WaveSpawnEvent;

	public ENextWaveCondition nextWaveCondition = ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER;
	public List<SpawnPoint.ESpawnPointType> preferedSpawnPointOrder = new List<SpawnPoint.ESpawnPointType>();

	private WaveTemplate _template;
	private ELootOverrideType _lootOverrideType;
	private CratePattern _lootPattern;
	private float _lootChance;
	private float _waveTimer;
	private SpawnAndDestinationTemplate _spawnAndDestinationTemplate;
	private Character.ECharacterType _characterType;

	private bool _started = false;
	private bool _finished = false;
	private bool _triggered = false;
	private float _time = 0.0f;
	private float _timeBeforeNextRank = 0.0f;
	private int _nbAskedUnits = 0;

	private Wave() {}

	public Wave(Wave source, SpawnAndDestinationTemplate spawnAndDestinationTemplate, Character.ECharacterType eCharacterType)
	{
		_template = source._template;
		_lootOverrideType = source._lootOverrideType;
		_lootPattern = source._lootPattern;
		_lootChance = source._lootChance;
		_waveTimer = source._waveTimer;
		nextWaveCondition = source.nextWaveCondition;
		_spawnAndDestinationTemplate = spawnAndDestinationTemplate;
		_characterType = eCharacterType;

		if (spawnAndDestinationTemplate != null && spawnAndDestinationTemplate.spawnPointOrder.Count > 0)
		{
			preferedSpawnPointOrder.AddRange(spawnAndDestinationTemplate.spawnPointOrder);
		}
		else
		{
			foreach (SpawnPoint.ESpawnPointType e in Enum.GetValues(typeof(SpawnPoint.ESpawnPointType)))
			{
				preferedSpawnPointOrder.Add(e);
			}
		}
	}

	public static Wave FromWaveConstructor(WaveConstructor waveConstructor)
	{
		Wave wave = new Wave();
		wave._template = waveConstructor.template;
		wave._lootOverrideType = waveConstructor.OverrideLootMethod;
		wave._lootPattern = waveConstructor.OverridenLootPattern;
		wave._lootChance = waveConstructor.OverridenLootChance;
		wave._waveTimer = waveConstructor.waveTimer;
		wave.nextWaveCondition = waveConstructor.nextWaveCondition;
		return wave;
	}

	public Character.ECharacterType CharacterType
	{
		get { return _characterType; }
	}

	public Character.ECharacterClass CharacterClass
	{
		get { return _template != null ? _template.characterClass : Character.ECharacterClass.E_CHARACTER_CLASS_SOLDIER; }
	}

	public List<DestinationZone.EDestinationZoneType> DestinationZoneOrder
	{
		get { return _spawnAndDestinationTemplate != null ? _spawnAndDestinationTemplate.destinationZoneOrder : new List<DestinationZone.EDestinationZoneType>(); }
	}

	// All its units have been asked for.
	public bool Finished
	{
		get { return _finished; }
	}

	// Nothing more to do: all its units were asked for and the next wave was triggered (or never will be).
	public bool CanBeDisposed
	{
		get { return _finished && (_triggered || nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL); }
	}

	// The loot the unit gets instead of its own, or null.
	public LootProperties LootOverrideFor(bool lastUnit)
	{
		bool overrides = _lootOverrideType == ELootOverrideType.E_LOOT_OVERRIDE_ALL_UNITS
			|| (_lootOverrideType == ELootOverrideType.E_LOOT_OVERRIDE_LAST_UNIT && lastUnit);
		return overrides ? new LootProperties(_lootPattern, _lootChance) : null;
	}

	public void Start()
	{
		_started = true;
		_time = 0.0f;
		_timeBeforeNextRank = 0.0f;
		_nbAskedUnits = 0;
		if (_template == null)
		{
			ValbezoDebug.LogWarning("[Wave] A wave has no template: it spawns nobody.");
		}
	}

	public void Update()
	{
		if (!_started)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		_time += deltaTime;

		if (!_finished)
		{
			_timeBeforeNextRank -= deltaTime;
			if (_timeBeforeNextRank <= 0.0f)
			{
				int totalNumberOfUnits = _template != null ? _template.totalNumberOfUnits : 0;
				_timeBeforeNextRank += _template != null ? Mathf.Max(_template.timeBetween, 0.0f) : 0.0f;
				int nbUnits = _template != null ? Mathf.Min(Mathf.Max(_template.numberOfCharInARank, 1), totalNumberOfUnits - _nbAskedUnits) : 0;
				nbUnits = Mathf.Max(nbUnits, 0);
				_nbAskedUnits += nbUnits;
				if (_nbAskedUnits >= totalNumberOfUnits)
				{
					_finished = true;
				}
				if (WaveSpawnEvent != null)
				{
					WaveSpawnEvent(this, nbUnits);
				}
				if (_finished)
				{
					EndSpawning();
				}
			}
		}

		if (nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_TIMER && !_triggered && _time >= _waveTimer)
		{
			_triggered = true;
			RaiseTrigger();
		}
	}

	private void EndSpawning()
	{
		_finished = true;
		if (nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
		{
			_triggered = true;
		}
		if (WaveEndEvent != null)
		{
			WaveEndEvent(this);
		}
		if (nextWaveCondition == ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT)
		{
			RaiseTrigger();
		}
	}

	private void RaiseTrigger()
	{
		if (TriggerEvent != null)
		{
			TriggerEvent(this);
		}
	}
}
