/*
 * Keeps a registry of game-scene contexts keyed by increasing integer ids. Each context holds
 * references to its scene's managers and feedback objects, while pause and exit state is static
 * and shared by all of them. Callers get an InGameSceneAccessor from GetInGameSceneAccessor, which
 * reuses the most recent context unless that context is exiting, and release it with
 * DismissAccessor. A context leaves the registry once its accessor count reaches zero. The static
 * properties and WillExitInGameScene act only on the most recent context, and Pause and Resume
 * toggle one static flag, forward to InGameStageHelper and raise the matching events.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public class InGameScene
{
    /// <summary>
    /// Signature shared by the three static events below: no arguments and no return value.
    /// </summary>
    public delegate void func();

    /// <summary>
    /// Static, so handlers stay subscribed across every context; WillExitInGameScene raises it
    /// while the current context's _firingStartExitInGameSceneEvent flag is set.
    /// </summary>
    public static event func StartExitInGameSceneEvent;
    public static event func PauseEvent;
    public static event func ResumeEvent;

    /// <summary>
    /// Resolves to the context with the highest id created so far, or to null once that context has
    /// been removed by its last dismissal; older contexts still in the registry are never returned
    /// here.
    /// </summary>
    private static InGameScene CurrentSceneInstance
    {
        get
        {
            if (_instances.ContainsKey(_lastAccessorId))
                return _instances[_lastAccessorId];
            else
                return null;
        }
    }

    /// <summary>
    /// Private, so contexts come only from CreateNewInGameScene, which also registers them under a
    /// fresh id.
    /// </summary>
    private InGameScene()
    {

    }

    /// <summary>
    /// Live accessors for this context; AccessorIsDismissed removes the context when this drops to
    /// zero or below.
    /// </summary>
    int _numberOfAccessors = 0;
    /// <summary>
    /// Set by WillExitInGameScene and never cleared, so an exiting context is not handed to new
    /// accessors again.
    /// </summary>
    bool _exitingInGameScene = false;
    /// <summary>
    /// True only while StartExitInGameSceneEvent handlers run, so an accessor requested from inside
    /// a handler gets a fresh context.
    /// </summary>
    bool _firingStartExitInGameSceneEvent = false;

    // SceneInstances
    private ScoreManager _scoreManagerInstance;
    private AudioManager _audioManagerInstance;
    private TargetsHelper _targetsHelperInstance;
    private FXManager _fxManagerInstance;
    private List<DetourShootZone> _detourShootZoneList = new List<DetourShootZone>();
    private CrateManager _crateManagerInstance;
    private AirSupportManager _airSupportManagerInstance;
    private Dictionary<AbstractWeapon.EWeapon, AbstractWeapon> _abstractWeaponDictionary = new Dictionary<AbstractWeapon.EWeapon, AbstractWeapon>();
    private NoShootFeedback _noShootFeedbackInstance;
    /// <summary>
    /// Public, so code can assign it directly and skip the uniqueness log in
    /// CoverFeedbackManagerInstance.
    /// </summary>
    public CoverFeedbackManager _coverFeedbackManagerInstance;
    private Bunker _bunkerInstance;
    private Dictionary<RangeData.ERange, RangeFeedback> _ranges = new Dictionary<RangeData.ERange, RangeFeedback>();
    private WaveManager _waveManagerInstance;
    /// <summary>
    /// Plain counter, read and written through NbDestinationZoneAndSpawnPointAwakenButNotStarted
    /// with no range check.
    /// </summary>
    private int _nbShootZoneAndSpawnPointAwakenButNotStarted;
    private InGameInputController _inGameInputControllerInstance;
    private CameraController _cameraControllerInstance;
    private RescueTeam _rescueTeamInstance;
    private MainLight _mainLightInstance;
    private TutoManager _tutoManagerInstance;
    private TutoInstantiator _tutoInstantiatorInstance;
    private HUDInGameBFFControl _hudInGameInstance;
    private MusicManager _musicManagerInstance;


    /// <summary>
    /// Starts at -1 so the first context gets id 0; it only increments, so ids are never reused.
    /// </summary>
    private static int _lastAccessorId = -1;
    /// <summary>
    /// Contexts still referenced by at least one accessor, keyed by id.
    /// </summary>
    private static Dictionary<int, InGameScene> _instances = new Dictionary<int, InGameScene>();
    /// <summary>
    /// Handle that stores only an id. The context is looked up on each read, so reading
    /// InGameSceneInstance after the context was removed throws KeyNotFoundException from the
    /// dictionary.
    /// </summary>
    public class InGameSceneAccessor
    {
        public InGameSceneAccessor(int id) { _id = id; }
        int _id;
        public int Id{get{ return _id;}}

        public InGameScene InGameSceneInstance { get { return InGameScene.GetInstance(_id); } }

        /// <summary>
        /// Call once per accessor: each call lowers the count again, so repeated calls can remove a
        /// context that other accessors still use.
        /// </summary>
        public void DismissAccessor()
        {
            InGameScene.AccessorIsDismissed(_id);
        }
    }

    /// <summary>
    /// One flag for all contexts; Paused reports it only while a current context exists.
    /// </summary>
    private static bool _paused = false;
    /// <summary>
    /// Frame in which WillExitInGameScene last ran; accessors requested later in that same frame
    /// get a fresh context.
    /// </summary>
    private static int _willExitInGameSceneFrame = 0;

    public static InGameSceneAccessor GetInGameSceneAccessor()
    {
        if (_instances.ContainsKey(_lastAccessorId))
        {
            // Example: with context 3 current, a request made during the exit event, after the
            // exit, or in the exit frame creates context 4 and returns an accessor for it. Context
            // 3 stays registered until its own accessors are dismissed.
            if (_instances[_lastAccessorId]._firingStartExitInGameSceneEvent || _instances[_lastAccessorId]._exitingInGameScene || _willExitInGameSceneFrame == Time.frameCount)
                CreateNewInGameScene();
        }
        else
        {
            CreateNewInGameScene();
        }
        // Both branches leave _lastAccessorId pointing at a registered entry, so
        // CurrentSceneInstance is non-null here.
        CurrentSceneInstance._numberOfAccessors++;
        return new InGameSceneAccessor(_lastAccessorId);
    }

    public static void AccessorIsDismissed(int id)
    {
        if (_instances.ContainsKey(id))
        {
            _instances[id]._numberOfAccessors--;

            // Removing an older id leaves the current context untouched. Removing the current id
            // makes CurrentSceneInstance null, so IsInGame turns false and the next
            // GetInGameSceneAccessor starts a new context.
            if (_instances[id]._numberOfAccessors <= 0)
            {
                _instances.Remove(id);
                ValbezoDebug.Log("[InGameScene] Destroying InGameScene with id " + id);
            }
        }
        else
        {
            ValbezoDebug.LogError("[InGameScene] Accessor is dismissed, but its scene does not exist!");
        }
    }

    private static void CreateNewInGameScene()
    {
        // The id is incremented before Add, so the new id never collides with one still
        // registered.
        _lastAccessorId++;
        InGameScene toSet = new InGameScene();
        _instances.Add(_lastAccessorId, toSet);
        ValbezoDebug.Log("[InGameScene] Creating new InGameScene with id " + _lastAccessorId);
    }

    public static InGameScene GetInstance(int id)
    {
        // Indexes directly, so an unknown or already removed id throws instead of returning null.
        return _instances[id];
    }

    public static Boolean Paused {
        get {
            // With no current context this reads false even if the static flag is still set.
            return CurrentSceneInstance!=null && _paused;
        }
        set {
            // Assignments are ignored when no current context exists.
            if(CurrentSceneInstance!=null)
            {
                if(value == true)
                    Pause();
                else
                    Resume();
            }
        }
    }

    public static void Pause()
    {
        // The early return makes repeated calls harmless: the helper and PauseEvent run only on a
        // change from false to true.
        if (_paused)
            return;
        _paused = true;

        Valbezo.InGameStageHelper.Pause();

        if (PauseEvent != null)
            PauseEvent();
    }

    public static void Resume()
    {
        // Same guard as Pause: the helper and ResumeEvent run only on a change from true to false.
        if (!_paused)
            return;
        _paused = false;

        Valbezo.InGameStageHelper.Resume();

        if (ResumeEvent != null)
            ResumeEvent();

    }

    public static Boolean IsInGame
    {
        get
        {
            // True only when a current context exists and WillExitInGameScene has not yet been
            // called on it.
            return CurrentSceneInstance!=null && !CurrentSceneInstance._exitingInGameScene;
        }
    }

    public static Boolean IsExitingInGame
    {
        get
        {
            return CurrentSceneInstance != null && CurrentSceneInstance._exitingInGameScene;
        }
    }


    /// <summary>
    /// Only logs; it changes no state.
    /// </summary>
    public static void HasExitedInGameScene()
    {
        ValbezoDebug.Log("[Scene] Has exit In-Game!");
    }

    /// <summary>
    /// Requires a current context, because CurrentSceneInstance is dereferenced without a null
    /// check.
    /// </summary>
    public static void WillExitInGameScene()
    {
        ValbezoDebug.Log("[Scene] Exiting In-Game!");

        Pause();

        // Order matters: the flags and the frame are set before the helper and the event run, so
        // any accessor requested from a handler, or later in this frame, lands in a new context.
        CurrentSceneInstance._firingStartExitInGameSceneEvent = true;
        CurrentSceneInstance._exitingInGameScene = true;
        _willExitInGameSceneFrame = Time.frameCount;

        Valbezo.InGameStageHelper.StartExit();

        if (StartExitInGameSceneEvent != null)
            StartExitInGameSceneEvent();

        // Cleared once the handlers return; _exitingInGameScene stays true, so the context still
        // counts as exiting.
        CurrentSceneInstance._firingStartExitInGameSceneEvent = false;
    }

    /// <summary>
    /// The setter replaces the whole list, and the getter returns the live list for in-place edits.
    /// </summary>
    public List<DetourShootZone> DetourShootZoneList
    {
        get { return _detourShootZoneList; }
        set { _detourShootZoneList = value; }
    }


    /// <summary>
    /// Unlike most setters here, assigning null logs nothing, and a later non-null assignment onto
    /// a null field logs nothing either.
    /// </summary>
    public ScoreManager ScoreManagerInstance
    {
        get { return _scoreManagerInstance; }
        set
        {
            if (_scoreManagerInstance != null && value != null)
                ValbezoDebug.LogError("[InGameScene] The Score Manager should be unique!");
            _scoreManagerInstance = value;
        }
    }

    public AudioManager AudioManagerInstance
    {
        get { return _audioManagerInstance; }
        set
        {
            // Logs whenever a value is already set, even when the new value is null, and assigns
            // anyway; most setters below follow this pattern.
            if (_audioManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Audio Manager should be unique!");
            _audioManagerInstance = value;
        }
    }

    public TargetsHelper TargetsHelperInstance
    {
        get { return _targetsHelperInstance; }
        set
        {
            if (_targetsHelperInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Audio Manager should be unique!");
            _targetsHelperInstance = value;
        }
    }

    public FXManager FXManagerInstance
    {
        get { return _fxManagerInstance; }
        set
        {
            if (_fxManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The FX Manager should be unique!");
            _fxManagerInstance = value;
        }
    }

    public CrateManager CrateManagerInstance
    {
        get { return _crateManagerInstance; }
        set
        {
            if (_crateManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Crate Manager should be unique!");
            _crateManagerInstance = value;
        }
    }

    public AirSupportManager AirSupportManagerInstance
    {
        get { return _airSupportManagerInstance; }
        set
        {
            if (_airSupportManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Air Support Manager should be unique!");
            _airSupportManagerInstance = value;
        }
    }

    public NoShootFeedback NoShootFeedbackInstance
    {
        get { return _noShootFeedbackInstance; }
        set
        {
            if (_noShootFeedbackInstance != null)
                ValbezoDebug.LogError("[InGameScene] The No Shoot Feedback should be unique!");
            _noShootFeedbackInstance = value;
        }
    }

    public CoverFeedbackManager CoverFeedbackManagerInstance
    {
        get { return _coverFeedbackManagerInstance; }
        set
        {
            if (_coverFeedbackManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Cover Feedback Manager should be unique!");
            _coverFeedbackManagerInstance = value;
        }
    }

    public Bunker BunkerInstance
    {
        get { return _bunkerInstance; }
        set
        {
            if (_bunkerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The Bunker should be unique!");
            _bunkerInstance = value;
        }
    }

    public WaveManager WaveManagerInstance
    {
        get { return _waveManagerInstance; }
        set
        {
            // Like ScoreManagerInstance, null assignments skip the uniqueness log.
            if (_waveManagerInstance != null && value != null)
                ValbezoDebug.LogError("[InGameScene] The Wave Manager should be unique!");
            _waveManagerInstance = value;
        }
    }

    public int NbDestinationZoneAndSpawnPointAwakenButNotStarted
    {
        get { return _nbShootZoneAndSpawnPointAwakenButNotStarted; }
        set
        {
            _nbShootZoneAndSpawnPointAwakenButNotStarted = value;
        }
    }

    /// <summary>
    /// Read-only reference: callers add and look up weapons on this same dictionary.
    /// </summary>
    public Dictionary<AbstractWeapon.EWeapon, AbstractWeapon> AbstractWeaponDictionary
    {
        get { return _abstractWeaponDictionary; }
    }

    public InGameInputController InGameInputControllerInstance
    {
        get { return _inGameInputControllerInstance; }
        set
        {
            if (_inGameInputControllerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The InGameInputController should be unique!");
            _inGameInputControllerInstance = value;
        }
    }

    public CameraController CameraControllerInstance
    {
        get { return _cameraControllerInstance; }
        set
        {
            if (_cameraControllerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The CameraController should be unique!");
            _cameraControllerInstance = value;
        }
    }

    public RescueTeam RescueTeamInstance
    {
        get { return _rescueTeamInstance; }
        set
        {
            if (_rescueTeamInstance != null)
                ValbezoDebug.LogError("[InGameScene] The RescueTeam should be unique!");
            _rescueTeamInstance = value;
        }
    }

    public MainLight MainLightInstance
    {
        get { return _mainLightInstance; }
        set
        {
            if (_mainLightInstance != null)
                ValbezoDebug.LogError("[InGameScene] The MainLight should be unique!");
            _mainLightInstance = value;
        }
    }

    /// <summary>
    /// Returns null, with an error log, for a range that was never registered, so callers must
    /// handle null.
    /// </summary>
    public RangeFeedback GetRange(RangeData.ERange eRange)
    {
        if (!_ranges.ContainsKey(eRange))
        {
            ValbezoDebug.LogError("RangeFeedback " + eRange + " is not registered! Did you forget to add a \"RangeFeedback\" to the Bunker?");
            return null;
        }

        return _ranges[eRange];
    }

    /// <summary>
    /// A duplicate key logs an error but still overwrites, so the last registration for a range
    /// wins.
    /// </summary>
    public void RegisterRange(RangeData.ERange eRange, RangeFeedback rangefeedback)
    {
        if (_ranges.ContainsKey(eRange))
        {
            ValbezoDebug.LogError("Multiple RangesFeedbacks with the same semantic " + eRange);
        }

        _ranges[eRange] = rangefeedback;
    }

    public TutoManager TutoManagerInstance
    {
        get { return _tutoManagerInstance; }
        // No uniqueness check here, unlike the neighbouring setters.
        set {  _tutoManagerInstance = value; }
    }

    public TutoInstantiator TutoInstantiatorInstance
    {
        get { return _tutoInstantiatorInstance; }
        set
        {
            if (_tutoInstantiatorInstance != null)
                ValbezoDebug.LogError("[InGameScene] The TutoManager should be unique!");
            _tutoInstantiatorInstance = value;
        }
    }

    public HUDInGameBFFControl HudInGameInstance
    {
        get { return _hudInGameInstance; }
        set
        {
            if (_hudInGameInstance != null)
                ValbezoDebug.LogError("[InGameScene] The HudInGame Instance should be unique!");
            _hudInGameInstance = value;
        }
    }

    public MusicManager MusicManagerInstance
    {
        get { return _musicManagerInstance; }
        set
        {
            if (_musicManagerInstance != null)
                ValbezoDebug.LogError("[InGameScene] The MusicManager Instance should be unique!");
            _musicManagerInstance = value;
        }
    }
}
