/*
 * Runs air strikes in the in-game scene. A group of planes flies a straight line from planesFrom
 * to planesTo and, as it passes each release point, drops a pooled crate or bomb that arcs down to
 * a target on the ground. The public LaunchAirSupport picks the drop count and zone type. The
 * private overload picks targets by weighting the registered drop zones, spreads them apart and
 * orders them along the flight line; Update then releases them in that order. Bombs end in an
 * explosion with area damage, napalm also leaves burning fires that tick damage, and crates are
 * capped by a list of active ones. Awake fills the pools, zone buckets and drop configuration, so
 * it must run before any zone registers or any strike launches.
 */
using UnityEngine;
using System.Collections.Generic;
public class AirSupportManager : MonoBehaviour
{
    /// <summary>
    /// E_DROP_TYPE_CRATE_TUTO has no pool: it uses the four tutorial instances made in Start. That
    /// is why Awake leaves it out of its missing-pool warning.
    /// </summary>
    public enum EDropType
    {
        E_DROP_TYPE_CRATE_AMMO,
        E_DROP_TYPE_CRATE_HEALTH,
        E_DROP_TYPE_CRATE_NORMAL,
        E_DROP_TYPE_BOMBS_EXPLOSIVE,
        E_DROP_TYPE_BOMBS_NAPALM,
        E_DROP_TYPE_CRATE_TUTO,
    }
    [SerializeField]
    private List<AudioClip> _pilotSound;

    /// <summary>
    /// Index of the next target to release. It is reset to 0 on launch, advanced by Update after
    /// each drop, and read by DropSomething before that increment.
    /// </summary>
    private int _nextIndexInAimedPositions;
    /// <summary>
    /// The two lists run in parallel: entry i of currentDropPositions is the release point in the
    /// air for target i of currentAimedPositions. Both are null between strikes.
    /// </summary>
    List<Vector3> currentAimedPositions;
    List<Vector3> currentDropPositions;
    Transform planesTransform;
    SimpleMover planesMover;
    /// <summary>
    /// _launched lasts from launch until the planes finish their path. _waiting is a separate
    /// cooldown of _waitingTime seconds, and a new strike is refused only while _launched is set.
    /// </summary>
    bool _launched;
    bool _waiting;
    float _currentWaitingTime;
    EDropType _eDropType;
    AirSupportDropZone.EDropZoneType _eDropZoneType;

    [SerializeField]
    private GameObject _tutoHealthCratePrefab;
    [SerializeField]
    private GameObject _tutoDollarCratePrefab;
    [SerializeField]
    private GameObject _tutoAmmoCratePrefab;
    [SerializeField]
    private GameObject _tutoGoldenCratePrefab;
    [SerializeField]
    private CratePattern _tutoHealthCratePattern;
    [SerializeField]
    private CratePattern _tutoDollarCratePattern;
    [SerializeField]
    private CratePattern _tutoAmmoCratePattern;
    [SerializeField]
    private CratePattern _tutoGoldenCratePattern;
    [HideInInspector]
    public GameObject droppedTutoHealthCrate;
    [HideInInspector]
    public GameObject droppedTutoDollarCrate;
    [HideInInspector]
    public GameObject droppedTutoAmmoCrate;
    [HideInInspector]
    public GameObject droppedTutoGoldenCrate;

    bool _registeredOnExitScene = false;
    [SerializeField]
    private List<Pool> crateAndBombPoolList = new List<Pool>();
    /// <summary>
    /// Filled in Awake from the prefab names. Dictionary.Add throws if two pools map to the same
    /// drop type.
    /// </summary>
    private Dictionary<EDropType, Pool> poolByType = new Dictionary<EDropType, Pool>();

    [SerializeField]
    private Pool _explosionBombPool = new Pool();
    [SerializeField]
    private DamageProperties _explosionBombDamage = new DamageProperties();
    [SerializeField]
    protected float _explosionBombRadius = 10f;

    [SerializeField]
    private Pool _explosionNapalmPool = new Pool();
    [SerializeField]
    private DamageProperties _explosionNapalmDamage = new DamageProperties();
    [SerializeField]
    protected float _explosionNapalmRadius = 10f;

    [SerializeField]
    private Pool _napalmPool = new Pool();
    [SerializeField]
    private DamageProperties _napalmDamage = new DamageProperties();
    [SerializeField]
    private float _napalmDuration = 10f;
    [SerializeField]
    private float _napalmTickInterval = 1f;
    [SerializeField]
    private float _napalmFlameRadius = 10f;

    [SerializeField]
    private Pool _detectionPool = new Pool();

    /// <summary>
    /// Each fire is kept until its Update returns true; Update then removes it through RemoveAll.
    /// </summary>
    private List<FireEffect> _activeFires = new List<FireEffect>();
    /// <summary>
    /// Static, so Instance reaches whichever manager last ran Awake, and it returns null after
    /// OnDestroy clears it.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    public bool LaunchedOrWaiting
    {
        get { return _launched || _waiting; }
    }

    public float WaitingRatio
    {
        // Falls from 1 to 0 over the cooldown and is 0 when not waiting. Example: with
        // _waitingTime 10, after 2.5 s it gives 1 - 0.25 = 0.75.
        get { return _waiting ? 1f - _currentWaitingTime / _waitingTime : 0f; }
    }

    void OnDestroy()
    {
        // The flag keeps the handlers from being removed twice if the scene-exit event already ran
        // OnStartExitScene.
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
        _accessor.DismissAccessor();
        _accessor = null;
    }

    public static AirSupportManager Instance
    {
        get { return _accessor == null ? null : _accessor.InGameSceneInstance.AirSupportManagerInstance; }
    }

    void Awake()
    {
        // Registers this component as the scene's manager so Instance resolves from here on.
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.AirSupportManagerInstance = this;

        // Only auto-disposable pools are used. Their create delegate adds a ParabolicMover to
        // every pooled object, and DropSomething relies on it to throw the object. The drop type
        // is chosen by exact prefab name.
        foreach (Pool pool in crateAndBombPoolList)
        {
            if (pool.AutoDisposablePool)
            {
                pool.Start(gameObject,
                    delegate (GameObject go)
                    {
                        go.AddComponent<ParabolicMover>();
                        Pool.DeactivateBasicFunction(go);
                    },
                    Pool.ActivateBasicFunction,
                    Pool.DeactivateBasicFunction
                );
                if (pool.Prefab != null)
                {
                    if (pool.Prefab.name == "PFB_OBJ_CrateAmmo")
                    {
                        poolByType.Add(EDropType.E_DROP_TYPE_CRATE_AMMO, pool);
                    }
                    else if (pool.Prefab.name == "PFB_OBJ_CrateHealth")
                    {
                        poolByType.Add(EDropType.E_DROP_TYPE_CRATE_HEALTH, pool);
                    }
                    else if (pool.Prefab.name == "PFB_OBJ_CrateNormal")
                    {
                        poolByType.Add(EDropType.E_DROP_TYPE_CRATE_NORMAL, pool);
                    }
                    else if (pool.Prefab.name == "PFB_PWR_AirSupport_Explosive")
                    {
                        poolByType.Add(EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE, pool);
                    }
                    else if (pool.Prefab.name == "PFB_PWR_AirSupport_Napalm")
                    {
                        poolByType.Add(EDropType.E_DROP_TYPE_BOMBS_NAPALM, pool);
                    }
                    else
                    {
                        ValbezoDebug.LogError("[AirSupport] Unknown prefab!");
                    }
                }
                else
                {
                    ValbezoDebug.LogError("[AirSupport] No prefab!");
                }
            }
            else
            {
                ValbezoDebug.LogError("[AirSupport] The pool of " + pool.Prefab + " is not auto-disposable... ignoring it.");
            }
        }
        // Warns once for each non-tutorial drop type that no pool covered. Such a type is still
        // accepted by LaunchAirSupport, but DropSomething then refuses each of its drops.
        foreach (EDropType eDropType in System.Enum.GetValues(typeof(EDropType)))
        {
            if(eDropType != EDropType.E_DROP_TYPE_CRATE_TUTO &&  !poolByType.ContainsKey(eDropType))
            {
                ValbezoDebug.LogWarning(eDropType + " has no pool associated!");
            }
        }
        // Static event; it is removed again in OnStartExitScene.
        Crate.ACrateHasBeenHitEvent += ACrateHasBeenHit;

        // Effect and detection pools get no mover; objects start deactivated.
        _explosionBombPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _explosionNapalmPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _napalmPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _detectionPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);


        // Requires a child named "Planes" that carries a SimpleMover. Its hasFinishedEvent is what
        // ends a strike.
        planesTransform = transform.FindChild("Planes");
        planesMover = planesTransform.GetComponent<SimpleMover>();
        planesMover.hasFinishedEvent += PlanesHavePassed;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        planesTransform.gameObject.SetActive(false);

        // Caches the flight direction and 1/gravity for DropPositionFromTargetPosition. Later
        // edits to planesFrom, planesTo or gravity are not picked up there until Init runs again.
        dropConfiguration.Init();

        // One bucket per zone type. RegisterDropZone and LaunchAirSupport index this dictionary
        // directly, so a zone registering before this point would find no key.
        foreach (AirSupportDropZone.EDropZoneType eDropZoneType in System.Enum.GetValues(typeof(AirSupportDropZone.EDropZoneType)))
        {
            dropZones.Add(eDropZoneType, new DropZones());
        }

        // These checks only log; the launch still goes ahead with the configured values.
        if (AmmoCrateConfig.numberOfCratesPerStrike > maxNumberOfActiveCrate)
        {
            ValbezoDebug.LogError("The number of Ammo crates launched by air strike must be under the max number of crates!");
        }
        if (HealthCrateConfig.numberOfCratesPerStrike > maxNumberOfActiveCrate)
        {
            ValbezoDebug.LogError("The number of Health crates launched by air strike must be under the max number of crates!");
        }
        if (NormalCrateConfig.numberOfCratesPerStrike > maxNumberOfActiveCrate)
        {
            ValbezoDebug.LogError("The number of Normal crates launched by air strike must be under the max number of crates!");
        }
        if (AmmoCrateConfig.pattern == null)
        {
            ValbezoDebug.LogError("There is no Crate pattern for Ammo crates!");
        }
        if (HealthCrateConfig.pattern == null)
        {
            ValbezoDebug.LogError("There is no Crate pattern for Health crates!");
        }
        if (NormalCrateConfig.pattern == null)
        {
            ValbezoDebug.LogError("There is no Crate pattern for Normal crates!");
        }
    }

    void Start()
    {
        // The tutorial crates are four fixed instances, not pooled. They stay inactive with a
        // mover added until DropSomething activates them.
        if (IsInTutoMission)
        {
            droppedTutoHealthCrate = Instantiate(_tutoHealthCratePrefab) as GameObject;
            droppedTutoHealthCrate.SetActive(false);
            droppedTutoHealthCrate.AddComponent<ParabolicMover>();
            droppedTutoDollarCrate = Instantiate(_tutoDollarCratePrefab) as GameObject;
            droppedTutoDollarCrate.SetActive(false);
            droppedTutoDollarCrate.AddComponent<ParabolicMover>();
            droppedTutoAmmoCrate = Instantiate(_tutoAmmoCratePrefab) as GameObject;
            droppedTutoAmmoCrate.SetActive(false);
            droppedTutoAmmoCrate.AddComponent<ParabolicMover>();
            droppedTutoGoldenCrate = Instantiate(_tutoGoldenCratePrefab) as GameObject;
            droppedTutoGoldenCrate.SetActive(false);
            droppedTutoGoldenCrate.AddComponent<ParabolicMover>();
        }
    }

    /// <summary>
    /// Detaches every handler added in Awake and clears the flag OnDestroy checks.
    /// </summary>
    void OnStartExitScene()
    {
        planesMover.hasFinishedEvent -= PlanesHavePassed;
        Crate.ACrateHasBeenHitEvent -= ACrateHasBeenHit;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }

    #region Drop zones registration and drop request

    /// <summary>
    /// Per zone type, the registered zones plus the running sum of their surfaces. The launch guard
    /// tests that sum.
    /// </summary>
    private class DropZones
    {
        public float _totalAirDropSurface;
        public List<AirSupportDropZone> dropZones = new List<AirSupportDropZone>();
    }

    Dictionary<AirSupportDropZone.EDropZoneType, DropZones> dropZones = new Dictionary<AirSupportDropZone.EDropZoneType, DropZones>();

    /// <summary>
    /// Nothing checks for duplicates: registering the same zone twice lists it twice and counts its
    /// surface twice.
    /// </summary>
    public void RegisterDropZone(AirSupportDropZone dropZone)
    {
        dropZones[dropZone.dropZoneType].dropZones.Add(dropZone);
        dropZones[dropZone.dropZoneType]._totalAirDropSurface += dropZone.surface;
    }

    /// <summary>
    /// Launch an air support of eDropType on a DropZone of eDropType. The maximum number of drops for one air support is set in the inspector
    /// </summary>
    /// <param name="eDropType">The type of the air support to launch</param>
    public void LaunchAirSupport(EDropType eDropType)
    {
        _eDropType = eDropType;
        int numberOfDrops = 0;
                
        if (AudioManager.Instance != null)
        {
            // The pilot sound plays at the world origin, not at the planes.
            AudioManager.Instance.PlaySoundAtPos(_pilotSound, Vector3.zero);
        }
                
        // Maps the drop type to a count and a zone type. The tutorial count of 4 matches the four
        // tutorial crate instances and pattern slots.
        switch (_eDropType)
        {
            case EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE:
                numberOfDrops = numberOfExplosiveBombsPerAirStrike;
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_BOMBS;
                break;
            case EDropType.E_DROP_TYPE_BOMBS_NAPALM:
                numberOfDrops = numberOfNapalmBombsPerAirStrike;
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_BOMBS;
                break;
            case EDropType.E_DROP_TYPE_CRATE_AMMO:
                numberOfDrops = AmmoCrateConfig.numberOfCratesPerStrike;
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES;
                break;
            case EDropType.E_DROP_TYPE_CRATE_HEALTH:
                numberOfDrops = HealthCrateConfig.numberOfCratesPerStrike;
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES;
                break;
            case EDropType.E_DROP_TYPE_CRATE_NORMAL:
                numberOfDrops = NormalCrateConfig.numberOfCratesPerStrike;
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES;
                break;
            case EDropType.E_DROP_TYPE_CRATE_TUTO:
                if (IsInTutoMission)
                {
                    numberOfDrops = 4;
                    _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES;
                }
                else
                {
                    ValbezoDebug.LogError("[AirSupportManager] Attempting to launch a tuto air support not in tuto! aborting.");
                    numberOfDrops = 0;
                    _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_CRATES;
                }
                break;
            default:
                ValbezoDebug.LogError("Unknown EDropType!");
                _eDropZoneType = AirSupportDropZone.EDropZoneType.E_DROP_ZONE_TYPE_BOMBS;
                break;
        }
        // Aborts before any state changes when the zone type has no zones, a total surface of 0,
        // or a drop count of 0 or less. A tutorial strike outside the tutorial ends here through
        // its count of 0.
        if ((dropZones[_eDropZoneType]._totalAirDropSurface <= 0f) || (dropZones[_eDropZoneType].dropZones.Count <= 0) || numberOfDrops <= 0)
        {
            ValbezoDebug.LogError("There is no drop zones of type " + _eDropZoneType + " or its surface is 0 or the drop count is 0. Aborting AirSupport!");
            return;
        }

        LaunchAirSupport(numberOfDrops);
    }
    [SerializeField]
    private float _waitingTime = 10f;
    /// <summary>
    /// Starts a strike: it chooses targets, sends the planes, orders the targets along the flight
    /// line and derives the release points. It refuses to start while a previous flight is still
    /// under way.
    /// </summary>
    private void LaunchAirSupport(int nbDrops)
    {
        if (_launched)
        {
            ValbezoDebug.LogError("The previous air strike is not finished yet, aborting!");
            return;
        }
        // The cooldown restarts with every accepted launch.
        _waiting = true;
        _currentWaitingTime = 0f;
        _launched = true;
        _nextIndexInAimedPositions = 0;

        // Tutorial strikes use the first nbDrops editor points when the component has enough of
        // them. Otherwise they fall through to random zone picking.
        if (_eDropType == EDropType.E_DROP_TYPE_CRATE_TUTO && GetComponent<EditablePointArray>() != null && GetComponent<EditablePointArray>().points.Length >= nbDrops) //when running a tuto airsupport, we have 4 crate which must go at 4 specific places
        {
            currentAimedPositions = new List<Vector3>(nbDrops);
            for (int i = 0; i < nbDrops; ++i)
            {
                currentAimedPositions.Add(GetComponent<EditablePointArray>().points[i]);
            }
        }
        else
        {
            // Weights each zone by its surface divided by its distance from the camera's forward
            // line. Example: camera-to-zone vector (10,0,0) with forward (0,0,1) gives distance
            // 10, so a surface of 50 weighs 5; the same zone twice as far away weighs 2.5.
            float totalWeightedSurface = 0f;
            Vector3 directionFowerard = CameraController.Instance.transform.forward;
            foreach (AirSupportDropZone dropZone in dropZones[_eDropZoneType].dropZones)
            {
                Vector3 dropZonePosition = CameraController.Instance.transform.position - dropZone.transform.position;
                float distance = (dropZonePosition - Vector3.Dot(dropZonePosition, directionFowerard) * directionFowerard).magnitude;
                dropZone.calculatedWeightedSurface = dropZone.surface / distance;
                totalWeightedSurface += dropZone.calculatedWeightedSurface;
            }
            // Draws one uniform sample per drop in [0, total weight] and sorts them, so one
            // forward sweep over the cumulative zone weights can give each sample to the zone
            // whose interval holds it. One zone may receive several drops.
            List<float> randomWeightedSurfaces = new List<float>(nbDrops);
            for (int i = 0; i < nbDrops; ++i)
            {
                randomWeightedSurfaces.Add(Random.Range(0f, totalWeightedSurface));
            }
            randomWeightedSurfaces.Sort();
            List<Vector3> aimedPositions = new List<Vector3>(nbDrops);
            List<AirSupportDropZone> dropZoneList = dropZones[_eDropZoneType].dropZones;
            int currentDropZone = -1;
            int currentIndex = 0;
            // Starts at 0 and compares with a strict less-than, so the first pass always advances
            // to zone 0 before any position is picked. Example: weights 2 and 3 with samples 1.0
            // and 4.2 move the sum 0→2, give 1.0 to zone 0, move 2→5, then give 4.2 to zone 1.
            float currentDropZoneWeightedSum = -0f;
            while (currentIndex < randomWeightedSurfaces.Count)
            {
                if (randomWeightedSurfaces[currentIndex] < currentDropZoneWeightedSum)
                {
                    aimedPositions.Add(dropZoneList[currentDropZone].PickARandomPosition());
                    ++currentIndex;
                }
                else
                {
                    ++currentDropZone;
                    currentDropZoneWeightedSum += dropZoneList[currentDropZone].calculatedWeightedSurface;
                }
            }
            // Spreads the picks apart and snaps them onto the terrain before they are used.
            PushPositionsAwayFromEachOthers(ref aimedPositions);
            currentAimedPositions = aimedPositions;
        }

        // The planes start at planesFrom facing planesTo. The mover's finish event later calls
        // PlanesHavePassed.
        planesTransform.gameObject.SetActive(true);
        planesTransform.position = dropConfiguration.planesFrom;
        planesTransform.forward = (dropConfiguration.planesTo - dropConfiguration.planesFrom).normalized;
        planesMover.MoveTo(dropConfiguration.planesTo, dropConfiguration.speed);

        planesTransform.GetComponentInChildren<SimpleFx>().StartFx();
        // Orders targets by their projection on the flight direction, so Update only ever has to
        // test the next one. For tutorial strikes this reorders the editor points, and the crate
        // kind later follows the sorted index.
        currentAimedPositions.Sort(delegate (Vector3 x, Vector3 y)
            {
                float xValue = Vector3.Dot(planesTransform.forward, x);
                float yValue = Vector3.Dot(planesTransform.forward, y);
                if (xValue < yValue)
                {
                    return -1;
                }
                if (xValue == yValue)
                {
                    return 0;
                }
                return 1;
            });
        // Copies the sorted targets, then turns each into the point in the air where it must be
        // released.
        currentDropPositions = new List<Vector3>(currentAimedPositions);
        for(int i = 0; i < currentDropPositions.Count; ++i)
        {
            currentDropPositions[i] = dropConfiguration.DropPositionFromTargetPosition(currentDropPositions[i]);
        }
    }
    /// <summary>
    /// Each pair closer than 20 units is pushed apart along their joining line, each point by half
    /// the shortfall. Example: two points 8 apart move 6 each, ending 20 apart. All offsets come
    /// from the original positions and are applied together, so a cluster of three or more can stay
    /// under 20.
    /// </summary>
    void PushPositionsAwayFromEachOthers(ref List<Vector3> positions)
    {
        float minimumDistance = 20f;
        // The copy only sizes the list; each entry is zeroed before it accumulates.
        List<Vector3> offset = new List<Vector3>(positions);
        for (int currentIndex = 0; currentIndex < positions.Count; ++currentIndex)
        {
            offset[currentIndex] = Vector3.zero;
            Vector3 currentPosition = positions[currentIndex];
            for (int indexBefore = 0; indexBefore < currentIndex; ++indexBefore)
            {
                Vector3 betweenPositions = currentPosition - positions[indexBefore];
                float distanceBetweenPosition = betweenPositions.magnitude;
                Vector3 changeOffset = (distanceBetweenPosition >= minimumDistance) ? Vector3.zero : betweenPositions * (minimumDistance - distanceBetweenPosition) / (2f * distanceBetweenPosition);
                offset[currentIndex] += changeOffset;
            }
            for (int indexAfter = currentIndex+1; indexAfter < positions.Count; ++indexAfter)
            {
                Vector3 betweenPositions = currentPosition - positions[indexAfter];
                float distanceBetweenPosition = betweenPositions.magnitude;
                Vector3 changeOffset = (distanceBetweenPosition >= minimumDistance) ? Vector3.zero : betweenPositions * (minimumDistance - distanceBetweenPosition) / (2f * distanceBetweenPosition); 
                offset[currentIndex] += changeOffset;
            }
        }
        for (int i = 0; i < positions.Count; ++i)
        {
            Vector3 newPosition = positions[i] + offset[i];
            // After the horizontal shift each point is set 0.2 above the sampled terrain height.
            newPosition.y = TerrainManager.Instance.SampleHeight(newPosition) + 0.2f;
            positions[i] = newPosition;
        }
    }

    /// <summary>
    /// Ends the strike when the planes reach planesTo. Targets whose release point was not yet
    /// passed are dropped from the list and never released.
    /// </summary>
    void PlanesHavePassed(GameObject sender)
    {
        currentAimedPositions = null;
        currentDropPositions = null;
        sender.SetActive(false);
        _launched = false;
    }
    #endregion
    [SerializeField]
    private AirSupportManager.DropConfiguration dropConfiguration = new AirSupportManager.DropConfiguration();

    /// <summary>
    /// Holds the flight line and fall settings, and turns a ground target into the point where a
    /// drop must leave the planes.
    /// </summary>
    [System.Serializable]
    class DropConfiguration
    {
        public Vector3 planesFrom = new Vector3(-300f, 50f, -300f);
        public Vector3 planesTo = new Vector3(300f, 50f, 300f);
        public float speed = 150f;
        public float gravity = 50f;
        public float heightDrop = 100f;
        Vector3 forward = new Vector3();
        /// <summary>
        /// Default is 1/50, matching the default gravity; Init recomputes it.
        /// </summary>
        float inverseGravity = 0.02f;

        public void Init()
        {
            inverseGravity = 1f / gravity;
            forward = (planesTo - planesFrom).normalized;
        }

        public Vector3 DropPositionFromTargetPosition(Vector3 targetPosition)
        {
            Vector3 position = targetPosition;
            // Fall time from heightDrop to the target's height. Example: heightDrop 100, target y
            // 0, gravity 50 gives sqrt(100 × 0.02) ≈ 1.414, so at speed 150 the release point lies
            // about 212 units back along the flight line at height 100.
            float halfTime = Mathf.Sqrt((heightDrop - targetPosition.y) * inverseGravity);
            position.y = heightDrop;
            position -= forward * speed * halfTime;
            return position;
        }
    }

    [SerializeField]
    private System.Collections.Generic.List<AudioClip> _dropSounds = new System.Collections.Generic.List<AudioClip>();

    private void Update()
    {
        // While paused, nothing advances: not fires, the cooldown or drops.
        if (InGameScene.Paused)
        {
            return;
        }
        _activeFires.RemoveAll(delegate (FireEffect obj) { return obj.Update(); });

        if (_waiting)
        {
            _currentWaitingTime += Time.deltaTime;
            if(_currentWaitingTime >= _waitingTime)
            {
                _waiting = false;
                _currentWaitingTime = 0f;
            }
        }
        // Releases when the planes' projection on their forward axis passes that of the next
        // release point. Only one drop happens per frame, so release points closer together than
        // one frame of flight land a frame apart each.
        if (_launched && _nextIndexInAimedPositions < currentAimedPositions.Count && Vector3.Dot(planesTransform.position, planesTransform.forward) > Vector3.Dot(currentDropPositions[_nextIndexInAimedPositions], planesTransform.forward))
        {
            DropSomething(currentDropPositions[_nextIndexInAimedPositions], currentAimedPositions[_nextIndexInAimedPositions]);
            ++_nextIndexInAimedPositions;
        }
    }
    #region Drop/Explosion/Napalm

    /// <summary>
    /// Puts one object at the release point and throws it at the target. Crates get a pattern and
    /// join the active cap; bombs get the handler that explodes them on landing.
    /// </summary>
    void DropSomething(Vector3 fromPosition, Vector3 ToPosition)
    {
        GameObject poolObject = null;
        if (_eDropType == EDropType.E_DROP_TYPE_CRATE_TUTO)
        {
            // Picks the tutorial crate by the sorted target index: 0 health, 1 dollar, 2 ammo, 3
            // golden.
            switch (_nextIndexInAimedPositions)
            {
                case 0:
                    poolObject = droppedTutoHealthCrate;
                    poolObject.SetActive(true);
                    break;
                case 1:
                    poolObject = droppedTutoDollarCrate;
                    poolObject.SetActive(true);
                    break;
                case 2:
                    poolObject = droppedTutoAmmoCrate;
                    poolObject.SetActive(true);
                    break;
                case 3:
                    poolObject = droppedTutoGoldenCrate;
                    poolObject.SetActive(true);
                    break;
                default:
                    poolObject = null;
                    ValbezoDebug.LogError("[AirSupportManager] More than 4 crates in tuto air support!");
                    break;
            }
        }
        else
        {
            if (!poolByType.ContainsKey(_eDropType))
            {
                ValbezoDebug.LogError("pool has not been defined!");
                return;
            }
            // A null result from the pool skips the drop without error, through the null check
            // below.
            poolObject = poolByType[_eDropType].GetInstance();
        }
        if (poolObject != null)
        {
            poolObject.transform.position = fromPosition;
            ParabolicMover parabolicMover = poolObject.GetComponent<ParabolicMover>();
            AudioSource source = AudioManager.Instance.PlaySoundAtPos(_dropSounds, fromPosition);
            if(source != null)
            {
                // The drop sound is parented to the falling object so it travels with it.
                source.transform.parent = poolObject.transform;
            }

            Crate crateComponent = poolObject.GetComponent<Crate>();
            // A Crate component marks crates; anything else is treated as a bomb.
            if (crateComponent != null)
            {
                // Subscribed on every drop and unsubscribed in the landing handler, so a reused
                // pooled object never carries stacked handlers.
                parabolicMover.hasFinishedEvent += CrateHasHitTheGround;
                parabolicMover.ParabolaTo(ToPosition, dropConfiguration.gravity, false);

                // Enforces the cap: the newest crate goes last and, past the maximum, the oldest
                // is deactivated and removed. Example: with the default 10, the 11th crate removes
                // the first. Tutorial crates never count.
                if (!IsATutoCrate(poolObject))
                {
                    activeCrates.AddLast(crateComponent);
                    if (activeCrates.Count > maxNumberOfActiveCrate)
                    {//the node must be at index 0
                        activeCrates.First.Value.Deactivate();
                        activeCrates.RemoveFirst();
                    }
                }

                // Unknown crate types fall back to the ammo pattern after logging.
                CratePattern pattern = null;
                switch (_eDropType)
                {
                    case EDropType.E_DROP_TYPE_CRATE_AMMO:
                        pattern = AmmoCrateConfig.pattern;
                        break;
                    case EDropType.E_DROP_TYPE_CRATE_HEALTH:
                        pattern = HealthCrateConfig.pattern;
                        break;
                    case EDropType.E_DROP_TYPE_CRATE_NORMAL:
                        pattern = NormalCrateConfig.pattern;
                        break;
                    case EDropType.E_DROP_TYPE_CRATE_TUTO:
                        switch (_nextIndexInAimedPositions)
                        {
                            case 0:
                                pattern = _tutoHealthCratePattern;
                                break;
                            case 1:
                                pattern = _tutoDollarCratePattern;
                                break;
                            case 2:
                                pattern = _tutoAmmoCratePattern;
                                break;
                            case 3:
                                pattern = _tutoGoldenCratePattern;
                                break;
                            default:
                                pattern = _tutoHealthCratePattern;
                                ValbezoDebug.LogError("[AirSupportManager] More than 4 crates in tuto air support!");
                                break;
                        }
                        break;
                    default:
                        pattern = AmmoCrateConfig.pattern;
                        ValbezoDebug.LogError("Unknown Crate drop type : " + _eDropType);
                        break;
                }
                if (pattern != null)
                {
                    crateComponent.InitToIdle(pattern);
                }
                else
                {
                    ValbezoDebug.LogError("[AirSupportManager] The crate pattern is null!");
                    crateComponent.InitToIdle(null);
                }
            }
            else
            {
                // Any non-crate that is not an explosive bomb is handled as napalm.
                if(_eDropType == EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE)
                {
                    parabolicMover.hasFinishedEvent += BombHasHitTheGround;
                }
                else
                {
                    parabolicMover.hasFinishedEvent += NapalmHasHitTheGround;
                }
                parabolicMover.ParabolaTo(ToPosition, dropConfiguration.gravity, true);
            }
        }
    }

    /// <summary>
    /// Unsubscribes first so the pooled object can be reused, returns it to its pool, then explodes
    /// at the point where it landed.
    /// </summary>
    void NapalmHasHitTheGround(GameObject go)
    {
        go.GetComponent<ParabolicMover>().hasFinishedEvent -= NapalmHasHitTheGround;
        poolByType[EDropType.E_DROP_TYPE_BOMBS_NAPALM].DisposeInstance(go);
        Explosion(go.transform.position, true);
    }

    void BombHasHitTheGround(GameObject go)
    {
        go.GetComponent<ParabolicMover>().hasFinishedEvent -= BombHasHitTheGround;
        poolByType[EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE].DisposeInstance(go);
        Explosion(go.transform.position, false);
    }

    /// <summary>
    /// Shows the explosion effect and starts one area detection sized by the bomb type's radius.
    /// For napalm the fire starts once the effect ends, or at once if the effect pool gave no
    /// instance, so the burn still happens.
    /// </summary>
    void Explosion(Vector3 position, bool napalm)
    {
        Pool explosionPool = napalm ? _explosionNapalmPool : _explosionBombPool;
        GameObject explosionPoolObject = explosionPool.GetInstance();
        if (explosionPoolObject != null)
        {
            explosionPoolObject.transform.position = position;
            explosionPoolObject.GetComponent<SimpleFx>().StartFx(delegate (GameObject fx)
            {
                explosionPool.DisposeInstance(fx);
                if (napalm)
                {
                    LaunchFire(position);
                }
            });
        }
        else if(napalm)
        {
            LaunchFire(position);
        }

        GameObject detectionGO = _detectionPool.GetInstance();
        if (detectionGO != null)
        {
            detectionGO.transform.position = position;
            detectionGO.GetComponent<SphereCollider>().radius = napalm ? _explosionNapalmRadius : _explosionBombRadius;
            if (napalm)
            {
                detectionGO.GetComponent<TriggersAreaDetection>().StartTrigger(NapalmExplosionDetectionDone);
            }
            else
            {
                detectionGO.GetComponent<TriggersAreaDetection>().StartTrigger(BombExplosionDetectionDone);
            }
        }
    }

    /// <summary>
    /// Damages everything the sphere detected once, then stops the trigger and returns the object
    /// to its pool.
    /// </summary>
    void BombExplosionDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in sender.Detect())
        {
            hittable.Hit(_explosionBombDamage);
        }
        sender.StopTrigger();
        _detectionPool.DisposeInstance(sender.gameObject);
    }

    void NapalmExplosionDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in sender.Detect())
        {
            hittable.Hit(_explosionNapalmDamage);
        }
        sender.StopTrigger();
        _detectionPool.DisposeInstance(sender.gameObject);
    }

    void LaunchFire(Vector3 position)
    {
        GameObject fireObject = _napalmPool.GetInstance();
        // The fire is created even when the pool gave nothing, with a null effect; it still ticks
        // NapalmTick through _activeFires.
        FireEffect fire = new FireEffect((fireObject != null) ? fireObject.GetComponent<SimpleFx>() : null, _napalmPool, position, _napalmDuration, _napalmTickInterval, NapalmTick);
        _activeFires.Add(fire);
    }

    /// <summary>
    /// Each tick opens a fresh detection sphere of the flame radius at the fire's position.
    /// NapalmDetectionDone applies the damage and returns it.
    /// </summary>
    void NapalmTick(FireEffect fx)
    {
        GameObject detectionGO = _detectionPool.GetInstance();
        if (detectionGO != null)
        {
            detectionGO.GetComponent<SphereCollider>().radius = _napalmFlameRadius;
            detectionGO.transform.position = fx.position;
            detectionGO.GetComponent<TriggersAreaDetection>().StartTrigger(NapalmDetectionDone);
        }
    }

    void NapalmDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in sender.Detect())
        {
            hittable.Hit(_napalmDamage);
        }
        sender.StopTrigger();
        _detectionPool.DisposeInstance(sender.gameObject);
    }

    void NapalmFxHasEnded(GameObject sender)
    {
        _napalmPool.DisposeInstance(sender);
    }
    #endregion

    #region Crates
    /// <summary>
    /// Max number of active crates in the scene, if the number drops afterward exceeds
    /// the previous drops will be deleted in order of apparition.
    /// </summary>
    [SerializeField]
    private int maxNumberOfActiveCrate = 10;

    /// <summary>
    /// Configuration of ammo crates per airstrike
    /// </summary>
    [SerializeField]
    private AirSupportManager.CrateConfiguration AmmoCrateConfig = new AirSupportManager.CrateConfiguration();

    [SerializeField]
    private AirSupportManager.CrateConfiguration HealthCrateConfig = new AirSupportManager.CrateConfiguration();

    [SerializeField]
    private AirSupportManager.CrateConfiguration NormalCrateConfig = new AirSupportManager.CrateConfiguration();
    
    /// <summary>
    /// Number of explosive bombs per airstrike
    /// </summary>
    [SerializeField]
    private int numberOfExplosiveBombsPerAirStrike = 10;

    /// <summary>
    /// Number of napalm bombs per airstrike
    /// </summary>
    [SerializeField]
    private int numberOfNapalmBombsPerAirStrike = 10;
    /// <summary>
    /// Oldest crate first, so the cap in DropSomething can remove from the front.
    /// </summary>
    LinkedList<Crate> activeCrates = new LinkedList<Crate>();
    /// <summary>
    /// Raised when a tutorial crate lands; crateHasHitTheGround covers every other crate.
    /// </summary>
    public event System.Action crateTutoHasHitTheGround;
    public event System.Action crateHasHitTheGround;
    private bool IsInTutoMission
    {
        get { return TutoManager.Instance != null && TutoManager.Instance.MissionIsScripted; }
    }
    /// <summary>
    /// Reference comparison against the four tutorial instances. Outside the tutorial those fields
    /// stay null, so every pooled crate gives false.
    /// </summary>
    private bool IsATutoCrate(GameObject go)
    {
        return go == droppedTutoHealthCrate || go == droppedTutoDollarCrate || go == droppedTutoAmmoCrate || go == droppedTutoGoldenCrate;
    }

    [System.Serializable]
    class CrateConfiguration
    {
        public CratePattern pattern;
        /// <summary>
        /// Number of crates per airstrike
        /// </summary>
        public int numberOfCratesPerStrike = 5;
    }

    /// <summary>
    /// Unsubscribes, switches the crate to its popping state, and makes tutorial crates immortal
    /// before raising the tutorial event.
    /// </summary>
    void CrateHasHitTheGround(GameObject go)
    {
        go.GetComponent<ParabolicMover>().hasFinishedEvent -= CrateHasHitTheGround;
        go.GetComponent<Crate>().InitToPopping();

        if (IsATutoCrate(go)) //this is where we handle the tuto
        {
            go.GetComponent<Crate>().SetImmortal(true);
            if (this.crateTutoHasHitTheGround != null)
            {
                this.crateTutoHasHitTheGround();
            }
        }
        else
        {
            if (this.crateHasHitTheGround != null)
            {
                this.crateHasHitTheGround();
            }
        }
    }

    /// <summary>
    /// Stops a hit crate from counting toward the cap. LinkedList.Remove simply returns false for
    /// crates not in the list, such as tutorial ones.
    /// </summary>
    void ACrateHasBeenHit(Crate crate)
    {
        activeCrates.Remove(crate);
    }
    #endregion

    /// <summary>
    /// Draws the flight line and, during a strike, each target joined to its release point. It
    /// relies on both lists sharing indexes.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(dropConfiguration.planesFrom, dropConfiguration.planesTo);
        Gizmos.DrawSphere(dropConfiguration.planesFrom, 2f);
        Gizmos.DrawSphere(dropConfiguration.planesTo, 2f);
        if (currentAimedPositions != null)
        {
            Gizmos.color = Color.red;
            for (int i = 0; i < currentAimedPositions.Count; ++i)
            {
                Gizmos.DrawSphere(currentAimedPositions[i], 1f);
                Gizmos.DrawLine(currentAimedPositions[i], currentDropPositions[i]);
            }
        }
    }

    void OnDrawGizmos()
    {
        // Draws the icon from the Gizmos folder at the manager's position.
        Gizmos.DrawIcon(transform.position, "AirSupport.png", false);
    }
}
