/*
 * Builds a lookup from character type to object pool out of the pools set in the Inspector, then
 * starts those pools once Unity's Start has run and mission attributes have been supplied,
 * whichever comes last. Each type read from a pool prefab's Character maps to that pool. Every
 * enum type with no pool maps to the last valid pool and is flagged, so GetPool logs an error when
 * it is used. Started pools call DeactivateCharacter when they release a character.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharacterPoolManager : MonoBehaviour
{
    [SerializeField]
    List<Pool> _characterPools = new List<Pool>();

    bool _started = false;
    bool _attribSet = false;

    /// <summary>
    /// Types to start, in Inspector order; a type appears twice when two pools share it, so
    /// StartThePools filters with Distinct.
    /// </summary>
    List<Character.ECharacterType> _poolsToStart = new List<Character.ECharacterType>();

    [System.Serializable]
    class CharacterPool
    {
        public WaveManager.OverridableCharacterAttributes overridableAttributes = new WaveManager.OverridableCharacterAttributes();
        /// <summary>
        /// False only for the fallback entries created in Awake; GetPool checks it.
        /// </summary>
        [HideInInspector]
        public bool isGood = true;

        public Pool characterPool = new Pool();
    }

    Dictionary<Character.ECharacterType, CharacterPool> Pools = new Dictionary<Character.ECharacterType, CharacterPool>();

    // Use this for initialization
    void Awake()
    {
        // Index of the last pool with a prefab; fallback entries all reuse that pool and share its
        // objects rather than being started on their own.
        int anExistingPool = -1;
        int index = 0;

        foreach (var characterPool in _characterPools)
        {
            if (characterPool == null || characterPool.Prefab == null)
            {
                ValbezoDebug.LogError("[WaveManager] One of the character pool does not define a prefab.");

                ++index;
                continue;
            }

            anExistingPool = index;
            Character.ECharacterType eKey = characterPool.Prefab.GetComponent<Character>().characterType;

            ValbezoDebug.Log("[WaveManager] found a pool of " + eKey);

            if (Pools.ContainsKey(eKey))
            {
                ValbezoDebug.LogError("[WaveManager] There is multiple character pool with the type " + eKey + ". The prefabs are : " + characterPool.Prefab.name +
                    " and " + Pools[eKey].characterPool.Prefab.name + ". Ignoring the last one.");
            }

            CharacterPool pool = new CharacterPool();
            pool.characterPool = characterPool;
            // Assignment rather than Add, so a later pool of the same type replaces the earlier
            // entry instead of throwing.
            Pools[eKey] = pool;

            _poolsToStart.Add(eKey);

            ++index;
        }

        foreach (Character.ECharacterType pool in System.Enum.GetValues(typeof(Character.ECharacterType)))
        {
            if (!Pools.ContainsKey(pool))
            {
                ValbezoDebug.LogWarning("[WaveManager] There is no pool associated with the character type " + pool + ". defaulting to an existing pool.");

                CharacterPool dummyPool = new CharacterPool();
                dummyPool.characterPool = _characterPools[anExistingPool];
                dummyPool.isGood = false;
                Pools[pool] = dummyPool;
            }
        }
    }

    void Start()
    {
        _started = true;

        // Pools only start after AddOverridableCharacterAttributes; if it already ran, this call
        // is the second of the two and starts them.
        if (_attribSet)
        {
            StartThePools();
        }
    }

    void StartThePools()
    {
        foreach (var pool in _poolsToStart.Distinct())
        {
            CharacterPool characterPool = Pools[pool];

            characterPool.characterPool.Start(gameObject, characterPool.overridableAttributes.PoolInitializerFunction,
                characterPool.overridableAttributes.PoolGetterFunction,
                DeactivateCharacter);
        }
    }

    void DeactivateCharacter(GameObject go)
    {
        // Hit points are reset before the generic deactivation, so a character taken from the pool
        // again starts with reset hit points.
        go.GetComponent<Character>().hitPointProperties.ResetHitPoint();

        Pool.DeactivateBasicFunction(go);
    }

    public void AddOverridableCharacterAttributes(List<WaveManager.OverridableCharacterAttributes> overridenAttributes, WaveManager.EMission eMission)
    {
        foreach (var item in overridenAttributes)
        {
            // Attributes for another mission are skipped; several items of the same type leave the
            // last one in place.
            if (item == null || item.overrideForMission != eMission)
                continue;

            Pools[item.eCharacterType].overridableAttributes = item;
        }

        _attribSet = true;

        if (_started)
        {
            StartThePools();
        }
    }

    public Pool GetPool(Character.ECharacterType eType)
    {
        var pool = Pools[eType];

        // A fallback entry still returns the shared pool, so the caller gets a pool of another
        // type after the error is logged.
        if (!pool.isGood)
        {
            ValbezoDebug.LogError("[WaveManager] You are trying to access a missing pool!!! " + eType);
        }

        return pool.characterPool;
    }
}
