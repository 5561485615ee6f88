/*
 * Runs the enemy waves of one mission and decides how it ends. Awake registers the component with
 * the in-game scene accessor and subscribes to character, crate and spawn-point events. Start
 * picks the mission description, loads its wave patterns from Resources and queues the start
 * waves. Once the scene is judged ready, Update launches the first wave, and on every unpaused
 * frame it checks the victory conditions and updates the active waves. Each wave is placed on an
 * idle spawn point or parked until one frees up, and it chains to the next wave through its
 * trigger events. A loss runs a rescue-team timer and a camera move side by side, and the mission
 * really ends only when both are done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Valbezo;


/// <summary>
/// Start reads this component with GetComponent, and GetACharacter depends on it.
/// </summary>
[RequireComponent (typeof (CharacterPoolManager))]
public class WaveManager : MonoBehaviour {
	
	/// <summary>
	/// Assigned in Start, so GetACharacter can only be used after Start has run.
	/// </summary>
	private CharacterPoolManager _poolManager;

#region public attributes BEGIN

	/// <summary>
	/// Holds one description per EMission value, in enum order, so Start can index it directly with
	/// (int)missionType.
	/// </summary>
	[HideInInspector]
	public List<MissionDescription> missions = new List<MissionDescription>(missionEnumToMissionDescriptions());

	/// <summary>
	/// Raised once, in the same Update as LateSceneIsReadyEvent and just before it, after the first
	/// wave has been launched or the manual wait has been set.
	/// </summary>
	public static event System.Action SceneIsReadyEvent;
	public static event System.Action LateSceneIsReadyEvent;

	[System.Serializable]

	public enum EMission {
		E_MISSION_EASY			= 0,
		E_MISSION_HARD			= 1,
		E_MISSION_TUTO			= 2,
	};
	
	[System.Serializable]

	public enum EVictoryCondition {
		E_VICTORY_CONDITION_TIME				= 0,
		E_VICTORY_CONDITION_END_START_WAVE		= 1,
		E_VICTORY_CONDITION_COLLECTED_MONEY		= 2,
		E_VICTORY_CONDITION_ENDLESS				= 3
	};

#endregion public attributes END
	
#region private attributes BEGIN

	
	/// <summary>
	/// When false, characterNotSpawned returns without logging.
	/// </summary>
	[SerializeField]
	private bool showDebugLogForNoSpawnReason;

	/// <summary>
	/// Maps each character handed out by GetACharacter to the pool it came from, so
	/// ACharacterHasDied can give it back to that pool.
	/// </summary>
	private Dictionary<GameObject, Pool> activeEnemies = new Dictionary<GameObject, Pool>();
	/// <summary>
	/// The sum of AvailablePositionCount over the ShootZone destination zones. It is computed when
	/// the awaken-but-not-started counter reaches zero.
	/// </summary>
	private int _totalNumberOfShootSpots;
	private bool _sceneIsReady = false;
	
	private WaveManager.MissionDescription _currentMission;

	/// <summary>
	/// Awake creates one set for every ESpawnPointType. registerASpawnPoint and GetASpawnPoint
	/// index this dictionary by type, so both depend on Awake having run.
	/// </summary>
	private Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>> spawnPoints = new Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>>();
	private List<DestinationZone> _destinationZones = new List<DestinationZone>();
	/// <summary>
	/// -1 means the timer is idle. It is set to 0 when the awaken counter reaches zero, and it
	/// returns to -1 once Update declares the scene ready.
	/// </summary>
	private float _timeAccuBeforeSceneIsReady = -1;

	private bool _useSponsoredWaves;
	private bool _firstWaveHasBeenLaunched = false;
	private bool _lastWaveHasBeenLaunched = false;
	/// <summary>
	/// Set by HandleVictoryOrGameOver and cleared only by Continue. While it is true,
	/// CheckVictoryConditions returns true, so Update stops updating waves.
	/// </summary>
	private bool _hasAlreadyHandleVictoryOrGameOver = false;
	private bool _victory = false;
	private bool _bunkerIsAlive = true;

	/// <summary>
	/// While true, victory checks and wave updates are suspended until the _freezeAfterContinue
	/// timer ends.
	/// </summary>
	private bool _frozenAfterContinue = false;
	
	public delegate void ContinueHasBeenUsed();

	public static event ContinueHasBeenUsed MissionHasBeenSurrendered;
	public static event ContinueHasBeenUsed ContinueHasBeenUsedEvent;
	public static event ContinueHasBeenUsed ContinueHasBeenUsedAndFreezeDelayHavePassedEvent;
	
	public delegate void MissionHasFinished(bool bVictory, MissionDescription missionDescription);

	public static event MissionHasFinished MissionHasFinishedEvent;
	public static event MissionHasFinished RescueTeamHasStartedEvent;
	public static event MissionHasFinished RescueTeamHasFinishedEvent;
	public static event MissionHasFinished MissionHasReallyFinishedEarlyEvent;
	public static event MissionHasFinished MissionHasReallyFinishedEvent;
	
	/// <summary>
	/// Set by the first war-goody crate reward of this mission.
	/// </summary>
	private bool _aWarGoodyHasAlreadyBeenEarnedThisMission;
	
	/// <summary>
	/// Holds the result of stored count &lt; StaticGameData.maxNumberOfWarGoodyPerLevel, so it is
	/// true while the level is still below the cap.
	/// </summary>
	private bool _maxNumberOfWarGoodyHasAlreadyBeenEarnedThisLevel;
	
	[SerializeField]
	private GameplayTimer _freezeAfterContinue = new GameplayTimer();
	[SerializeField]
	private GameplayTimer _rescueTeamTimer = new GameplayTimer();
	
	[SerializeField]
	private List<OverridableCharacterAttributes> CharacterOverridedAttributes = new List<OverridableCharacterAttributes>();
	/// <summary>
	/// Set when a MANUAL wave or a scripted tutorial is waiting for a launch, and cleared when
	/// LaunchNextWave is called with a null sender.
	/// </summary>
	private bool _isWaitingForManualNexWave = false;

	//The stats of this mission
	private bool _continueHasBeenUsedDuringThisMission; //#QUESTS
	private bool _registeredOnExitScene;

	/// <summary>
	/// Maps each category path to its patterns, each pattern being a list of template waves. Start
	/// fills it once.
	/// </summary>
	private Dictionary<string, List<List<Wave>>> _patterns = new Dictionary<string, List<List<Wave>>>();
	/// <summary>
	/// The queue of wave copies still to be launched, consumed from the front by LaunchNextWave.
	/// </summary>
	private LinkedList<Wave> _waveList = new LinkedList<Wave>();
	
	/// <summary>
	/// Launched waves that found no idle spawn point, served first-in first-out by
	/// SpawnPointIsAvailable.
	/// </summary>
	private LinkedList<Wave> _waitingWaveList = new LinkedList<Wave>();
	
	private HashSet<Wave> _activeWaves = new HashSet<Wave>();
	/// <summary>
	/// Removals and additions are buffered here and applied after the foreach in Update.
	/// Wave.Update can raise events that call LaunchNextWave or WaveIsFinished, and changing the
	/// HashSet during the loop would break the enumeration.
	/// </summary>
	private List<Wave> _toBeRemovedWaves = new List<Wave>();
	private List<Wave> _toBeAddedWaves = new List<Wave>();
	
	/// <summary>
	/// The last wave launched. ACharacterHasDied passes it to notAnyoneLeft.
	/// </summary>
	private Wave currentWave;

	/// <summary>
	/// The rescue timer and the camera must both have finished before a loss becomes final. These
	/// two flags record each side.
	/// </summary>
	private bool _rescueTeamTimerEnd = false;
	private bool _cameraAnimationEnd = false;


	/// <summary>
	/// Starts at MaxValue so the first measured frame can never count as a fast previous frame.
	/// </summary>
	private float _previousFrameTime = float.MaxValue;
	
#endregion private attributes END
	
	
#region gizmos attributes BEGIN
	
	private static Color gizmoSpawnPointRayColor = new Color( 0.5f , 1.5f , 0.0f , 1.0f );
	private static Color gizmoDestinationZoneRayColor = new Color( 1.5f , 0.5f , 0.0f , 1.0f );
	private static float gizmoSphereSize = 1.0f;
	
#endregion gizmos attributes END

#region public implementation BEGIN


	public ICollection<GameObject> ActiveEnnemies {
		get {
			return activeEnemies.Keys;
		}
	}
	
	/// <summary>
	/// For example, 3 active enemies over 12 shoot spots gives 0.25. It returns 0 until the shoot
	/// spots have been counted, or when no ShootZone exists.
	/// </summary>
	public float RatioOfEnemies {
		get {
			
			if (_totalNumberOfShootSpots > 0) {
				return (float)activeEnemies.Count / (float)_totalNumberOfShootSpots;
				
			}
			
			return (0.0f);
		}
	}

	private static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// The counter lives on the scene instance, and the accessor is fetched lazily. WaveManager
	/// adds one in Awake and removes one at the end of Start. Writing 0 recounts the shoot spots
	/// and starts the readiness timer through Instance, which Awake sets before its increment.
	/// </summary>
	public static int NbDestinationZoneAndSpawnPointAwakenButNotStarted {
		get { 
			if (_accessor == null) {
				_accessor = InGameScene.GetInGameSceneAccessor ();
			}
			return _accessor.InGameSceneInstance.NbDestinationZoneAndSpawnPointAwakenButNotStarted; 
		}
		set { 
			if (_accessor == null) {
				_accessor = InGameScene.GetInGameSceneAccessor ();
			}

			_accessor.InGameSceneInstance.NbDestinationZoneAndSpawnPointAwakenButNotStarted = value; 
			if (value == 0)
			{ 
				Instance._totalNumberOfShootSpots = 0;
				foreach (DestinationZone dz in Instance._destinationZones) {
					// An exact type match, so subclasses of ShootZone are not counted.
					if (dz.GetType() == typeof(ShootZone)) {
						Instance._totalNumberOfShootSpots += dz.AvailablePositionCount;
					}
				}
				Instance._timeAccuBeforeSceneIsReady = 0; 
			}
		}
	}

	public bool SceneIsReady {
		get
		{ 
			return _sceneIsReady;
		}
	}
	
	
	/// <summary>
	/// Static because it runs from the field initializer of missions, before any instance exists.
	/// </summary>
	private static List<MissionDescription> missionEnumToMissionDescriptions()
	{
		var result = new List<MissionDescription>();
		
		foreach (var enumVar in System.Enum.GetValues(typeof(WaveManager.EMission)))
		{
			WaveManager.MissionDescription missDesc = new WaveManager.MissionDescription();
			missDesc.missionType = (EMission)enumVar;
			result.Add(missDesc);
		}
		
		return result;
	}
	
	/// <summary>
	/// Falls back to EASY, with an error log, when Start returned before a mission was chosen.
	/// </summary>
	public WaveManager.EMission CurrentMissionType {
		get { 
			if (_currentMission != null) {
				return _currentMission.missionType; 
			}
			ValbezoDebug.LogError("[WaveMananager] Cmission invalid !");
			return WaveManager.EMission.E_MISSION_EASY;
		}
	}

	public bool FirstWaveHasBeenLaunched {
		get { 
			return _firstWaveHasBeenLaunched; 
		}
	}
	
	/// <summary>
	/// True only when no war goody has been earned this mission and the level's stored count is
	/// below the per-level cap.
	/// </summary>
	public bool CanGiveAWarGoody {
		get { 
			return (!_aWarGoodyHasAlreadyBeenEarnedThisMission && _maxNumberOfWarGoodyHasAlreadyBeenEarnedThisLevel); 
		}
	}
	
	public float RescueTeamTimerRatio {
		get { 
			return _rescueTeamTimer.timerRatio; 
		}
	}
	
	public bool WaitingForRescueTeam {
		get { 
			return _rescueTeamTimer.inTimer; 
		}
	}

	public bool MissionIsFinished
	{
		get
		{
			return _hasAlreadyHandleVictoryOrGameOver;
		}
	}

	
#endregion public implementation END
	
	
#region MonoBehaviour BEGIN
	
	/// <summary>
	/// Unsubscribes from the spawn-point event. If the exit-scene handler has not run yet, it runs
	/// it here so the static subscriptions are removed, and any exception from it is logged.
	/// Finally the accessor is released and the static is cleared, so Instance then returns null.
	/// </summary>
	void OnDestroy() {
		SpawnPoint.spawnPointIsAvailableEvent -= this.SpawnPointIsAvailable;
		
		if (_registeredOnExitScene) {
			try
			{
				OnStartExitScene();
			} catch {
				ValbezoDebug.LogError("WaveManager: error. Should only happen when quitting the app during tutorial.");
			}
		}

		_accessor.DismissAccessor ();
		_accessor = null;
	}

	/// <summary>
	/// Returns null until an Awake has obtained the accessor, and again after OnDestroy.
	/// </summary>
	public static WaveManager Instance
	{
		get 
		{
			return _accessor == null ? null : _accessor.InGameSceneInstance.WaveManagerInstance;
		}
	}
	
	private void Awake() {

		if (_accessor == null) {
			_accessor = InGameScene.GetInGameSceneAccessor ();
		}

		// Must happen before the counter increment below, because the counter's setter reaches
		// this object through Instance.
		_accessor.InGameSceneInstance.WaveManagerInstance = this;

		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;

		_registeredOnExitScene = true;
		
		Character.SomethingHappenToAnyCharacter += ACharacterHasDied;
		Crate.RewardHasBeenEarnedEvent += ACrateRewardHasBeenEarned;

		// Matched by the decrement at the end of Start.
		NbDestinationZoneAndSpawnPointAwakenButNotStarted++;

		foreach(SpawnPoint.ESpawnPointType e in System.Enum.GetValues(typeof(SpawnPoint.ESpawnPointType)))
		{
			spawnPoints[e] = new HashSet<SpawnPoint>();
		}

		SpawnPoint.spawnPointIsAvailableEvent += this.SpawnPointIsAvailable;
		
		int nbWarGoody;
		// Reads the per-level count stored in the user save. A missing entry counts as 0.
		if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_DICT_USER, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, out nbWarGoody))
		{
			nbWarGoody = 0;
		}
		
		_maxNumberOfWarGoodyHasAlreadyBeenEarnedThisLevel = (nbWarGoody < StaticGameData.maxNumberOfWarGoodyPerLevel);
	}
	
	/// <summary>
	/// Detaches this object from the static character and crate events, from the bunker and from
	/// the scene-exit event, and resets the path search. Clearing the flag keeps OnDestroy from
	/// running this a second time.
	/// </summary>
	private void OnStartExitScene() {
		Character.SomethingHappenToAnyCharacter -= ACharacterHasDied;
		Crate.RewardHasBeenEarnedEvent -= ACrateRewardHasBeenEarned;
		Bunker.Instance.HitPointHasChanged -= BunkerHitPointsChanged;
		
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;

		ValbezoPath.ResetDijkstra ();

		_registeredOnExitScene = false;
	}
	
	private void Start()
	{
		// Bonus pattern categories are used only when the build's application type is "sponsored"
		// or "premium".
		if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type")) {
			string appType = BuildConfigVariables.Instance["valbezo.application.type"];
			_useSponsoredWaves = appType.Equals("sponsored") || appType.Equals("premium") ? true : false;
		}else{
			ValbezoDebug.LogWarning("There is no \"valbezo.application.type\" in the BuildConfigVariables. Defaulting to false.");
			_useSponsoredWaves = false;
		}
		
		EMission missionType = EMission.E_MISSION_EASY;
		
		// A tutorial takes precedence over the mission chosen in MissionVariables.
		if (TutoManager.Instance != null && TutoManager.Instance.MissionIsATuto) {
			missionType = EMission.E_MISSION_TUTO;
		}else if (MissionVariables.Instance != null) {
			missionType = MissionVariables.Instance.nextMission;
		}
		
		// For example, with two descriptions and TUTO requested (index 2), 2 < 3 holds, so the
		// type falls back to EASY.
		if (missions.Count > 0 && missions.Count < (int)missionType + 1) {
			ValbezoDebug.LogError("[WaveManager] no mission defined for " + missionType + " defaulting to " + EMission.E_MISSION_EASY);
			missionType = EMission.E_MISSION_EASY;
		}
		
		// Returning here leaves _currentMission and _poolManager unset and skips the counter
		// decrement at the end of Start.
		if (missions.Count <= 0) {
			ValbezoDebug.LogError("[WaveManager] no mission defined at all!!!");
			return;
		}
		
		_currentMission = missions[(int)missionType];
		// Keeps the stored description consistent with the type that was actually chosen.
		_currentMission.missionType = missionType;
		
		_poolManager = GetComponent<CharacterPoolManager>();
		
		_poolManager.AddOverridableCharacterAttributes(CharacterOverridedAttributes, missionType);

		// Must run before the start categories are queued, because
		// AddPatternCategoryListToTheWaveList looks each category up in _patterns.
		LoadAllPatternsNeededForTheCurrentMission();

		AddPatternCategoryListToTheWaveList(_currentMission.startWavePatternCategories);
		
		Bunker.Instance.HitPointHasChanged += BunkerHitPointsChanged;
		
		_rescueTeamTimer.Init();
		
		// Done last, so the readiness timer only starts once the wave queue and the bunker
		// subscription are in place.
		NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
	}

	// Update is called once per frame
	private void Update () {

		// The scene is declared ready after 10 seconds, or earlier once at least 2 seconds have
		// passed and both this frame and the previous one took 70 ms or less. For example, with
		// steady 50 ms frames it becomes ready at about 2 s, and with steady 100 ms frames at 10
		// s.
		if (_timeAccuBeforeSceneIsReady >= 0)
		{
			float deltaTime = UnityEngine.Time.deltaTime;
			_timeAccuBeforeSceneIsReady += deltaTime;
			//Force scene ready at 10 seconds if it is not. or if the two frames before are under 70 ms each.
			if (_timeAccuBeforeSceneIsReady >= 10 || (_timeAccuBeforeSceneIsReady >= 2 && (deltaTime <= 0.07f && _previousFrameTime <= 0.07f)))
			{
				_timeAccuBeforeSceneIsReady = -1;
				if (TutoManager.Instance != null && TutoManager.Instance.MissionIsScripted)
				{
					ValbezoDebug.Log("[WaveManager] The mission is " + CurrentMissionType + " waiting for a manual launch because of a tuto mission TutoManager.");
					_isWaitingForManualNexWave = true;
				}else{
					ValbezoDebug.Log("[WaveManager] The mission is " + CurrentMissionType + " launching the first wave right away.");
					// A null sender marks a launch that did not come from a wave trigger.
					Instance.LaunchNextWave(null);
				}
				_sceneIsReady = true;
				if (SceneIsReadyEvent != null) {
					SceneIsReadyEvent();
				}
				if (LateSceneIsReadyEvent != null) {
					LateSceneIsReadyEvent();
				}
			}

			_previousFrameTime = deltaTime;
		}
		
		// Checked after the readiness block, so the gameplay timers, victory checks and wave
		// updates below do not run while paused.
		if (InGameScene.Paused) {
			return;
		}
		
		_freezeAfterContinue.Update();
		_rescueTeamTimer.Update();
		
		// True when the mission has ended or is frozen after a continue, in which case no wave is
		// updated.
		if (CheckVictoryConditions()) {
			return;
		}
		
		foreach (Wave wave in _activeWaves) {
			wave.Update();
		}
		
		foreach (Wave wave in _toBeRemovedWaves) {
			_activeWaves.Remove(wave);
		}
		_toBeRemovedWaves.Clear();
		
		foreach (Wave wave in _toBeAddedWaves) {
			_activeWaves.Add(wave);
		}
		_toBeAddedWaves.Clear();
	}

	/// <summary>
	/// Caches the bunker's state, which the next CheckVictoryConditions call reads.
	/// </summary>
	private void BunkerHitPointsChanged(Bunker obj) {
		_bunkerIsAlive = obj.IsAlive;
	}

	#endregion MonoBehaviour END
	
	
	
	/*
	 *	BEGIN VICTORYCONDITION
	 * 
	 */
	
#region VICTORYCONDITIONS BEGIN
	
	private bool CheckVictoryConditions()
	{
		// Bunker death is checked before any win condition, so a loss takes priority over a win in
		// the same frame.
		if (_hasAlreadyHandleVictoryOrGameOver || _frozenAfterContinue) {
			return true;
		}
		
		if (!_bunkerIsAlive) {
			HandleVictoryOrGameOver(false);
			return true;
		}
		
		switch (_currentMission.victoryCondition) {
			case (EVictoryCondition.E_VICTORY_CONDITION_COLLECTED_MONEY):
				// Met once the money earned this mission reaches victoryConditionAmount; the
				// default of 100 means 100 dollars.
				if (ScoreManager.Instance.NbDollarsEarnedThisMission >= _currentMission.victoryConditionAmount) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
			case (EVictoryCondition.E_VICTORY_CONDITION_TIME):
				if (ScoreManager.Instance.MissionTime >= _currentMission.victoryConditionAmount) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
			case (EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE):
				// Needs the start waves to be exhausted (flag set by LaunchNextWave) and every
				// tracked enemy to have been returned to its pool.
				if (_lastWaveHasBeenLaunched && activeEnemies.Count == 0) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
		}

		return false;
	}
	
	/// <summary>
	/// Goes straight to the final events with a loss. It skips the rescue team and the camera and
	/// leaves the finished flag unchanged.
	/// </summary>
	public void SurrenderMission()
	{
		_victory = false;
		if (MissionHasBeenSurrendered != null) {
			MissionHasBeenSurrendered();
		}
		HandleReallyVictoryOrGameOver();
	}

	public void HandleVictoryOrGameOverDebug (bool victory) {
		HandleVictoryOrGameOver (victory);
	}
	
	/// <summary>
	/// Marks the mission finished, raises MissionHasFinishedEvent, and turns off the border icons
	/// and camera input. A loss on a losable mission starts the rescue timer and the camera move,
	/// and their two callbacks join in HandleRescueTeamEndTimerOrCameraAnimationEnd. A victory, or
	/// a loss in a non-losable tutorial, goes from the camera straight to
	/// HandleReallyVictoryOrGameOver.
	/// </summary>
	private void HandleVictoryOrGameOver(bool victory) 
	{
		_victory = victory;
		_hasAlreadyHandleVictoryOrGameOver = true;

		if (MissionHasFinishedEvent != null) {
			MissionHasFinishedEvent(victory, _currentMission);
		}
		
		HUDInGameBFFControl.Instance.GetComponent<HUDInGameOnScreenIcons> ().DisplayBorderIcons = false;
		CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(false);
		
		// if the mission is lost, then we launch the rescue team!
		var cutScene = "CutScene" + LoadingSceneManager.CurrentLevelName;
		
		if (!victory) {
			if (TutoManager.Instance == null || !TutoManager.Instance.MissionIsNotLoosable) {
				_rescueTeamTimerEnd = false;
				_cameraAnimationEnd = false;
				// This subscription is removed either in HandleRescueTeamEndTimer or in Continue.
				_rescueTeamTimer.timerEndedEvent += HandleRescueTeamEndTimer;
				_rescueTeamTimer.StartTimer();

				if (RescueTeamHasStartedEvent != null) {
					RescueTeamHasStartedEvent(victory, _currentMission);
				}
				
				// Plays the level's cutscene clip if the camera has one, and otherwise moves the
				// camera to the bunker. Either way the camera calls back when it is done.
				if (CameraController.Instance.animation [cutScene] != null) {
					CameraController.Instance.PlayCutscene (cutScene, HandleCameraAnimationEnd);
				}else{
					CameraController.Instance.MoveTo(Bunker.Instance.transform.position, HandleCameraAnimationEnd);
				}
				return;
			}
		}
		
		// Skips all the rest for victory or tuto loss.
		if (CameraController.Instance.animation [cutScene] != null) {
			CameraController.Instance.PlayCutscene(cutScene, HandleReallyVictoryOrGameOver);
		}else{
			CameraController.Instance.MoveTo(Bunker.Instance.transform.position, HandleReallyVictoryOrGameOver);
		}
	}
	
	private void HandleRescueTeamEndTimer()
	{
		_rescueTeamTimerEnd = true;
		_rescueTeamTimer.timerEndedEvent -= HandleRescueTeamEndTimer;

		if (RescueTeamHasFinishedEvent != null) {
			RescueTeamHasFinishedEvent(_victory, _currentMission);
		}
		
		HandleRescueTeamEndTimerOrCameraAnimationEnd();
	}
	
	private void HandleCameraAnimationEnd()
	{
		_cameraAnimationEnd = true;
		HandleRescueTeamEndTimerOrCameraAnimationEnd();
	}
	
	/// <summary>
	/// The finished flag is checked as well, so a camera or timer callback arriving after Continue
	/// does nothing.
	/// </summary>
	private void HandleRescueTeamEndTimerOrCameraAnimationEnd()
	{
		if (_rescueTeamTimerEnd && _cameraAnimationEnd && _hasAlreadyHandleVictoryOrGameOver) {
			HandleReallyVictoryOrGameOver();
		}
	}
	
	/// <summary>
	/// Unlocks the achievement only for a win after a continue. The early event is raised first, so
	/// its listeners run before those of MissionHasReallyFinishedEvent.
	/// </summary>
	private void HandleReallyVictoryOrGameOver() {

		if (_victory && _continueHasBeenUsedDuringThisMission) {
			Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_04);
		}


		if (MissionHasReallyFinishedEarlyEvent != null) {
			MissionHasReallyFinishedEarlyEvent(_victory, _currentMission);
		}
		
		if (MissionHasReallyFinishedEvent != null) {
			MissionHasReallyFinishedEvent(_victory, _currentMission);
		}
	}
	
	/// <summary>
	/// If the rescue timer is running, it is ended at once through its normal end handler.
	/// </summary>
	public void SkipCutscene()
	{
		CameraController.Instance.StopCutscene();
		if (_rescueTeamTimer.inTimer) {
			HandleRescueTeamEndTimer();
		}
	}
	
	/// <summary>
	/// Only valid after a loss on a losable mission. It restores the HUD and camera input, clears
	/// the finished flag, revives the bunker at full ratio, and stops the rescue timer and drops
	/// its handler so a pending end cannot finalise the loss. It then freezes victory checks until
	/// _freezeAfterContinue ends.
	/// </summary>
	public void Continue()
	{
		if (!_hasAlreadyHandleVictoryOrGameOver) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue an unfinished mission!");
			return;
		}
		
		if (_victory) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue a victorious mission!");
			return;
		}
		
		if (TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue a tutorial mission!");
			return;
		}
		
		HUDInGameBFFControl.Instance.GetComponent<HUDInGameOnScreenIcons> ().DisplayBorderIcons = true;
		CameraController.Instance.GetComponent<TouchInputController>().EnableCameraInputs(true);
		CameraController.Instance.StopCutscene();
		
		_hasAlreadyHandleVictoryOrGameOver = false;
		
		Bunker.Instance.ResurectWithRatio(1.0f);
		_rescueTeamTimer.Stop();
		_rescueTeamTimer.timerEndedEvent -= HandleRescueTeamEndTimer;
	
		CameraController.Instance.StopCutscene();
		
		_continueHasBeenUsedDuringThisMission = true; //#QUESTS
		if (ContinueHasBeenUsedEvent != null) {
			ContinueHasBeenUsedEvent();
		}
		
		_frozenAfterContinue = true;
		_freezeAfterContinue.timerEndedEvent += ContinueFreezeHasEnded;
		_freezeAfterContinue.StartTimer();
		RescueTeam.Instance.LaunchFx();
	}
	
	/// <summary>
	/// Unsubscribes itself first, so each Continue gets exactly one end notification.
	/// </summary>
	private void ContinueFreezeHasEnded()
	{
		_freezeAfterContinue.timerEndedEvent -= ContinueFreezeHasEnded;
		
		if (ContinueHasBeenUsedAndFreezeDelayHavePassedEvent != null) {
			ContinueHasBeenUsedAndFreezeDelayHavePassedEvent();
		}
		
		_frozenAfterContinue = false;
		RescueTeam.Instance.StopFx();
	}
	
#endregion VICTORYCONDITIONS END
	
	
	
	/*
	 *	BEGIN WAVESMANAGEMENT
	 * 
	 */
	
	
#region WAVESMANAGEMENT BEGIN
	
	public void LaunchWave()
	{
		LaunchNextWave(null);
	}

	/// <summary>
	/// A non-null sender came through a wave's trigger or through notAnyoneLeft, and that route is
	/// unsubscribed so each wave triggers the next one only once. An empty queue either ends
	/// launching, under END_START_WAVE, or is refilled from the loop categories. The next wave is
	/// then dequeued, its next-wave route is chosen, and it is placed on a spawn point or parked
	/// before Start is called.
	/// </summary>
	private void LaunchNextWave(Wave sender) {		
		_firstWaveHasBeenLaunched = true;
		if (sender != null) {
			if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT) {
				notAnyoneLeft -= LaunchNextWave;
			}
			else if (sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL) {
				ValbezoDebug.LogError("[WaveManager] A wave is triggering a manual condition! Should not happen!");
			}
			else {
				sender.TriggerEvent -= LaunchNextWave;
			}
			
			// At this point the field still holds the previously launched wave, because it is
			// reassigned further down.
			if (this.currentWave.CanBeDisposed)
				_toBeRemovedWaves.Add(sender);
			
		}
		else if (_isWaitingForManualNexWave) {
			_isWaitingForManualNexWave = false;
		}
		
		if (_waveList.Count <= 0) {
			if (_currentMission.victoryCondition == EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE) {
				_lastWaveHasBeenLaunched = true;
				return;
			}
			
			AddPatternCategoryListToTheWaveList(_currentMission.loopWavePatternCategories);
		}
		
		// The queue can still be empty here, for example when every loop category is a bonus
		// category and sponsored waves are off.
		if (_waveList.First == null)
		{
			ValbezoDebug.LogWarning("[Wave] Something is wrong with waves, empty list");
			return;
		}
		
		// This local shadows the field, which is updated after the trigger routing below.
		Wave currentWave = _waveList.First.Value;
		_waveList.RemoveFirst();

		_toBeAddedWaves.Add(currentWave);
		currentWave.WaveEndEvent += WaveIsFinished;
		
		// A NOT_ANYONE_LEFT wave first goes through WaitForNoOneLeft. A MANUAL wave waits for
		// LaunchWave. Any other wave launches the next one directly from its trigger.
		if (currentWave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT) {
			currentWave.TriggerEvent += WaitForNoOneLeft;
		}else if (currentWave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL) {
			_isWaitingForManualNexWave = true;
		}else{
			currentWave.TriggerEvent += LaunchNextWave;
		}
		
		this.currentWave = currentWave;
		
		SpawnPoint sp = GetASpawnPoint(currentWave.preferedSpawnPointOrder);
		if (sp != null) {
			sp.SpawnWave(currentWave);
		}else{
			// Waves without a spawn point get handlers that log every character they fail to
			// spawn, until they reach a spawn point or end.
			_waitingWaveList.AddLast(currentWave);
			currentWave.WaveSpawnEvent += characterInWaitingPool;
			currentWave.WaveEndEvent += characterInWaitingPoolHasFinished;
		}
		
		currentWave.Start();
	}
	
	/// <summary>
	/// With no enemies left it launches at once. Otherwise it waits for ACharacterHasDied to raise
	/// notAnyoneLeft when the last enemy is disposed, and LaunchNextWave then removes that
	/// subscription.
	/// </summary>
	private void WaitForNoOneLeft(Wave sender) {
		if (activeEnemies.Count > 0) {
			notAnyoneLeft += LaunchNextWave;
		}else{
			LaunchNextWave(sender);
		}
	}
	
	/// <summary>
	/// Tries the types in the given order and returns the first idle point of the first type that
	/// has one, or null if none does. Within a type the choice follows HashSet order.
	/// </summary>
	private SpawnPoint GetASpawnPoint(List<SpawnPoint.ESpawnPointType> spawnPointTypeOrder)
	{
		SpawnPoint spawnPoint = null;


		foreach (SpawnPoint.ESpawnPointType sType in spawnPointTypeOrder) {
			var emptyPoints = spawnPoints[sType];
			
			foreach (SpawnPoint sp in emptyPoints) {
				if (sp.SpawnPointState == SpawnPoint.ESpawnPointState.E_SPAWN_POINT_STATE_IDLE) {
					spawnPoint = sp;
					break;
				}
			}
			
			if (spawnPoint != null) {
				break;
			}
		}
		
		return (spawnPoint);
	}
	
	private void WaveIsFinished(Wave sender)
	{
		sender.WaveEndEvent -= WaveIsFinished;

		if (sender.CanBeDisposed)
			_toBeRemovedWaves.Add(sender);
	}
	
	/// <summary>
	/// First drops finished waves from the head of the queue, then hands the oldest waiting wave to
	/// the freed spawn point and removes its logging handlers.
	/// </summary>
	private void SpawnPointIsAvailable(SpawnPoint sp)
	{
		while (_waitingWaveList.Count > 0 && _waitingWaveList.First.Value.Finished) {
			_waitingWaveList.RemoveFirst();
		}
		
		if (_waitingWaveList.Count > 0) {
			
			_waitingWaveList.First.Value.WaveSpawnEvent -= characterInWaitingPool;
			_waitingWaveList.First.Value.WaveEndEvent -= characterInWaitingPoolHasFinished;
			
			sp.SpawnWave(_waitingWaveList.First.Value);
			_waitingWaveList.RemoveFirst();
		}
	}

	
	/// <summary>
	/// Skips bonus categories unless sponsored waves are on. For each remaining category it picks
	/// one pattern at random (the int Range excludes its maximum, so with 3 patterns the index is
	/// 0, 1 or 2). It then queues a new Wave for each of the pattern's waves, carrying the
	/// category's template and character type.
	/// </summary>
	private void AddPatternCategoryListToTheWaveList(List<WavePatternCategory> patternCategoryList)
	{
		foreach (WavePatternCategory wpc in patternCategoryList) {
			if (!wpc.bonusPattern || _useSponsoredWaves) {
				//pick a category
				
				string category = wpc.category;
				
				var patternList = _patterns[category];
				
				//pick a pattern from the category
				var pattern = patternList[Random.Range(0, patternList.Count)];
				
				foreach (Wave ws in pattern) {
					_waveList.AddLast(new Wave(ws, wpc.spawnAndDestinationTemplate, wpc.characterType));
				}
			}
		}
	}
	
	
	/// <summary>
	/// Gathers the distinct categories of both lists, lists the pattern files under each from the
	/// WavePatternList asset, loads each one and stores its waves under the category key.
	/// </summary>
	private void LoadAllPatternsNeededForTheCurrentMission() {
		
		HashSet<string> patternDirectories = new HashSet<string>();
		foreach (WavePatternCategory wpc in _currentMission.startWavePatternCategories) {
			patternDirectories.Add(wpc.category);
		}
		foreach (WavePatternCategory wpc in _currentMission.loopWavePatternCategories) {
			patternDirectories.Add(wpc.category);
		}
		
		if (patternDirectories.Count == 0) {
			ValbezoDebug.LogError("[WaveManager] No patterns for this mission!");
			return;
		}
		
		string firstPatternDirectory = patternDirectories.First();
		
		// The index just past the third '/' of the first category. For "a/b/c/d/p" this is 6, so
		// the Substring below turns that string into "d/p". The same cut is applied to every file
		// name.
		int patternLevelEndIndex = firstPatternDirectory.IndexOf('/', firstPatternDirectory.IndexOf('/', firstPatternDirectory.IndexOf('/') + 1) + 1) + 1;
		
		//
		// find all patterns we have in all resources
		var res = Resources.Load("Waves/WavePatterns/WavePatternList");
		FileNameList fileNameList = (FileNameList)res;
		
		if (fileNameList == null) {
			return;
		}
		
		foreach (string sDirectoryPath in patternDirectories) {
			var foundPatterns = new List<List<Wave>>();
			
			// Files are selected by a prefix match of the raw list entry against the category
			// path.
			var waveFileNames = fileNameList.fileNameList.FindAll(s => s.StartsWith(sDirectoryPath));
			
			
			foreach (string patternFileName in waveFileNames) {
				string patternFileFiltered = patternFileName.Replace("\\", "/");
				patternFileFiltered = patternFileFiltered.Substring(patternLevelEndIndex);
				var res2 = Resources.Load(patternFileFiltered);
				WavePattern wavePattern = (WavePattern)res2;
				List<Wave> wavesLinkedList = new List<Wave>();
				
				if (wavePattern) {
					foreach (WaveConstructor waveCon in wavePattern.waveList) {
						wavesLinkedList.Add(Wave.FromWaveConstructor(waveCon));
					}
				}
				else {
					ValbezoDebug.LogWarning("[Wave] pattern undefined ");
				}
				
				// A pattern that failed to load is still added, as an empty wave list.
				foundPatterns.Add(wavesLinkedList);
			}

			_patterns.Add(sDirectoryPath, foundPatterns);
			// Frees assets no longer referenced after each category has been loaded.
			Resources.UnloadUnusedAssets ();
		}
	}

	
#endregion WAVESMANAGEMENT END
	
	
	
	/*
	 *	BEGIN ANCHORPOINTS
	 * 
	 */

#region ANCHORPOINTS BEGIN
	
	public void registerADestinationZone(DestinationZone dz) {
		_destinationZones.Add(dz);
		
		// we must tell any spawn point that we have a new destination zone to deal with
		foreach (var dictSP in spawnPoints.Values) {
			foreach (SpawnPoint sp in dictSP) {
				sp.registerADestinationZone(dz);
			}
		}
	}

	public void registerASpawnPoint(SpawnPoint sp)
	{
		spawnPoints[sp.SpawnPointType].Add(sp);
		
		// we must tell this spawn point about any destination zone already registered
		foreach (DestinationZone dz in _destinationZones) {
			sp.registerADestinationZone(dz);
		}
	}

	/// <summary>
	/// Raised by ACharacterHasDied when the last tracked enemy is disposed.
	/// </summary>
	public event Wave.TriggerNextWaveCallback notAnyoneLeft;

	#endregion ANCHORPOINTS END
	
	
	
	/*
	 *	BEGIN CHARBUILDER
	 * 
	 */
	
#region CHARBUILDER BEGIN

	public GameObject GetACharacter(Character.ECharacterType eCharacterType) {

		// A null instance from the pool is returned as is and is not tracked.
		var cPool = _poolManager.GetPool(eCharacterType);
		
		GameObject c = cPool.GetInstance();
		
		
		if (c != null) {
			activeEnemies.Add(c, cPool);
		}
		
		return (c);

	}

	private void ACharacterHasDied(GameObject character, Character.ECharacterEventType eEventType) {

		// Only the final death returns the character to its pool. The controller chain is cleared
		// before the character is disposed.
		if (eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED) {

			character.GetComponent<Character>().controller.SetNextController(null);
			var pool = activeEnemies[character];
			pool.DisposeInstance(character);
			activeEnemies.Remove(character);

			if (activeEnemies.Count == 0 && notAnyoneLeft != null) {
				notAnyoneLeft(currentWave);
			}
		}
	}

#endregion CHARBUILDER END
	
	
	/*
	 *	BEGIN CRATES MANAGEMENT
	 * 
	 */

#region CRATES BEGIN
	
	private void ACrateRewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		// Increments the stored per-level count and recomputes the cap flag. For example, with a
		// cap of 3 and 2 stored, the count becomes 3 and the flag false, so CanGiveAWarGoody stays
		// false for the rest of the level.
		if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES) {
			
			_aWarGoodyHasAlreadyBeenEarnedThisMission = true;
			
			int nbWarGoody;
			if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_DICT_USER, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, out nbWarGoody))
			{
				nbWarGoody = 0;
			}
			
			nbWarGoody ++;

			Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_DICT_USER, "NumberOfEarnedWarGoodyIn" + LoadingSceneManager.CurrentLevelName, nbWarGoody);
			
			_maxNumberOfWarGoodyHasAlreadyBeenEarnedThisLevel = (nbWarGoody < StaticGameData.maxNumberOfWarGoodyPerLevel);
		}
		
	}
	
#endregion CRATES END

	private void OnDrawGizmosSelected() {
		foreach (var val in spawnPoints) {
			foreach (SpawnPoint sp in val.Value) {
				Gizmos.color = gizmoSpawnPointRayColor;
				Vector3 p = sp.transform.position;
				Gizmos.DrawWireSphere(p, gizmoSphereSize);
				Gizmos.DrawLine(this.transform.position, p);
			}
		}
		
		foreach (DestinationZone dz in _destinationZones) {
			Gizmos.color = gizmoDestinationZoneRayColor;
			Vector3 p = dz.transform.position;
			Gizmos.DrawWireSphere(p, gizmoSphereSize);
			Gizmos.DrawLine(this.transform.position, p);
		}
	}
	
	private void OnDrawGizmos () {
		Gizmos.DrawIcon(transform.position, "WaveManager.png", false);
	}
	
	private void characterInWaitingPoolHasFinished(Wave sender)
	{
		sender.WaveSpawnEvent -= characterInWaitingPool;
		sender.WaveEndEvent -= characterInWaitingPoolHasFinished;
	}


	/// <summary>
	/// Logs once for each character the waiting wave reported, so a report of 4 characters gives 4
	/// log lines.
	/// </summary>
	private void characterInWaitingPool(Wave sender, int nbChar) {
		for (int i = 0; i < nbChar; ++i) {
			characterNotSpawned(sender, ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT);
		}
	}
	
	public enum ENotSpawnedCause {
		E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE = 0,
		E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT,
		E_NOT_SPAWNED_CAUSE_EMPTY_POOL
	}
	
	public void characterNotSpawned(object sender, ENotSpawnedCause because) {
		if (!showDebugLogForNoSpawnReason) {
			return;
		}
		
		switch (because) {
		case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL:
			ValbezoDebug.Log("A character has not been spawned because its pool is empty ( from " + sender + " ).");
			break;
		case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE:
			ValbezoDebug.Log("A character has not been spawned because no shoot zone has been found for him ( from " + sender + " ).");
			break;
		case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT:
			ValbezoDebug.Log("A character has not been spawned because its wave has not been assign a spawn point.");
			break;
		}
		
	}
	
	[System.Serializable]
	public class OverridableCharacterAttributes
	{
		public WaveManager.EMission overrideForMission;
		public Character.ECharacterType eCharacterType;
		public bool useLootOverride;
		public bool useSpeedOverride;
		public bool useStartHpOverride;
		public bool useShootCooldownOverride;
		
		public LootProperties lootPropertiesOverride = new LootProperties();
		public SpeedProperties speedPropertiesOverride = new SpeedProperties();
		public int startHpOverride = 10;
		public float shootCooldownOverride = 5.0f;
		
		/// <summary>
		/// Applies the speed and shoot-cooldown overrides to a new instance and leaves it inactive.
		/// </summary>
		public void PoolInitializerFunction(GameObject go)
		{
			var ch = go.GetComponent<Character>();
			if (ch != null){
				
				if (useSpeedOverride){
					ch.speedProperties = speedPropertiesOverride;
				}
				if (useShootCooldownOverride){
					ch.shootProperties.ShootCooldown = shootCooldownOverride;
				}
				
			}else{
				ValbezoDebug.LogError("Unable to find the Character component of this instance!!!");
			}
			go.SetActive(false);
		}
		
		/// <summary>
		/// Activates the instance, then applies the loot override or resets its loot. The hit-point
		/// override is used only when it is above 0 and below the maximum; for example, 10 against
		/// a maximum of 10 still gives full hit points.
		/// </summary>
		public void PoolGetterFunction(GameObject go)
		{
			Pool.ActivateBasicFunction(go);
			var ch = go.GetComponent<Character>();
			if (ch != null){
				
				if (useLootOverride){
					ch.LootProperties = lootPropertiesOverride;
				}else{
					ch.ResetLootProperties();
				}
				if (useStartHpOverride && startHpOverride < ch.hitPointProperties.maxHitPoint && startHpOverride > 0) {
					ch.hitPointProperties.hitPoint = startHpOverride;
					ch.hitProperties.MatchState(ch.hitPointProperties.HitPointRatio);
				}else{
					ch.hitPointProperties.hitPoint = ch.hitPointProperties.maxHitPoint;
				}
				
			}else{
				ValbezoDebug.LogError("Unable to find the Character component of this instance!!!");
			}
		}
	}
	
	/// <summary>
	/// The category is a path prefix into the pattern file list and the key into _patterns.
	/// </summary>
	[System.Serializable]
	public class WavePatternCategory
	{
		public string category;
		public bool bonusPattern;
		public Character.ECharacterType characterType;
		public SpawnAndDestinationTemplate spawnAndDestinationTemplate;
			
		public WavePatternCategory(string category, bool bonusPattern)
		{
			this.category = category;
			this.bonusPattern = bonusPattern;
		}
	}
	
	/// <summary>
	/// A mission with no configured condition is endless, and the default amount is 100.
	/// </summary>
	[System.Serializable]
	public class MissionDescription
	{
		[HideInInspector]
		public EMission missionType;
		[HideInInspector]
		public List<WavePatternCategory> startWavePatternCategories = new List<WavePatternCategory>();
		[HideInInspector]
		public List<WavePatternCategory> loopWavePatternCategories = new List<WavePatternCategory>();
		
		[HideInInspector]
		public EVictoryCondition victoryCondition = EVictoryCondition.E_VICTORY_CONDITION_ENDLESS;
		[HideInInspector]
		public int victoryConditionAmount = 100;
	}
	
}
