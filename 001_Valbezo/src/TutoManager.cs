/*
 * Base class for tutorial missions. It registers itself as the current scene's tutorial manager
 * and answers mission questions through overridable properties and static properties backed by
 * saved mission values. For derived classes it offers one pending timer, one popup dismissal
 * callback and one narrative text on screen at a time. Unity's Awake, Start, Update and OnDestroy
 * do the shared work and call ExtraStart, ExtraUpdate and ExtraDestroy, which subclasses override.
 * Steps are chained by passing the next method as the callback of Wait or DisplayPopup.
 */
using UnityEngine;
using Valbezo;
using InGameSceneV2Lib;

public abstract class TutoManager : MonoBehaviour
{
	
	// Reference to the current InGameScene
	private static InGameScene.InGameSceneAccessor _accessor = null;
	
	[SerializeField]
	NarrativeText _narrativeTextPrefab;
	NarrativeText _localNarrativeText;
	
	#region Delegation of decisions (given the current situation)
	public virtual bool MissionIsNotLoosable{
		get{
			return true;
		}
	}
	
	public virtual bool MissionIsScripted{
		get{
			return true;
		}
	}
	
	public virtual bool MissionIsATuto{
		get{
			return true;
		}
	}
	
	/// <summary>
	/// True only when the build variable exists and its lowercased value equals "true", so "True"
	/// and "TRUE" also turn every tutorial off.
	/// </summary>
	public static bool TutoDeactivated{
		get{
			return BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.DeactivateTuto") && 
				BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.DeactivateTuto").ToLower().CompareTo("true") == 0;
		}
	}
	
	public static bool ShouldLaunchTutoMission1 {
		get{
			// The getter is true when tutorials are on and the stored flag is missing or false.
			// The setter stores the inverse, so setting this to false records the tutorial as
			// finished.
			bool hasFinishTuto1;
			return !TutoDeactivated && // if tuto is not deactivated and we don't have yet finish this first tuto
				(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto1", out hasFinishTuto1) || !hasFinishTuto1); 
		}
		protected set{
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto1", !value);
		}
	}
	
	public static bool ShouldLaunchTutoMission2 {
		get{
			bool hasFinishTuto2;
			return !TutoDeactivated && // if tuto is not deactivated and we don't have yet finish this second tuto
				(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto2", out hasFinishTuto2) || !hasFinishTuto2); 
		}
		protected set{
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto2", !value);
		}
	}
	
	public static bool ShouldDisplayTutoMap {
		get{
			bool hasFinishTuto3;
			return !TutoDeactivated && // if tuto is not deactivated and we don't have yet finish this tuto map
				(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "hasFinishTuto3", out hasFinishTuto3) || !hasFinishTuto3); 
		}
	}
	
	public static bool ShouldDisplayTutoUpgrade {
		get{
			bool hasFinishTutoUpgrade;
			return !ValbezoGame.IsInGame() && !TutoDeactivated && // if tuto is not deactivated...
				(!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) || !hasFinishTutoUpgrade) && // ... we don't have yet finish this tuto Upgrade ...
					!HasUpgradedRifle; // ... and the upgraded rifle is not owned yet
		}
		set{
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.E_MISSION, "hasFinishTutoUpgrade", !value);	
		}
	}
	
	/// <summary>
	/// Shares the upgrade flag with ShouldDisplayTutoUpgrade but requires the upgraded rifle, while
	/// that one requires its absence, so both are never true together.
	/// </summary>
	public static bool ShouldDisplayTutoDoWhateverYouWant {
		get{
			bool hasFinishTutoUpgrade;
			return !ValbezoGame.IsInGame() && !TutoDeactivated && (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) || !hasFinishTutoUpgrade) && HasUpgradedRifle;
		}
	}
	
	public static bool HasUpgradedRifle {
		get{
			return Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[2][0].name).IsOwned;
		}
	}
	#endregion
	
	public static TutoManager Instance{
		get{
			return _accessor==null?null:_accessor.InGameSceneInstance.TutoManagerInstance;
		}

	}

	#region MonoBehaviour implementation
	protected void OnDestroy(){
		ExtraDestroy();
		// Scene events are dropped here only if the scene exit has not already dropped them.
		if(_registeredOnExitScene){
			OnStartExitInGameScene();
		}
		_accessor.DismissAccessor();
		_accessor = null;
	}
	
	protected void Awake()
	{
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.TutoManagerInstance = this;
		
		// While the scene isn't ready, this object is counted as awake but not started. Start
		// decrements the count under the same test, after ExtraStart has run.
		if (WaveManager.Instance == null || !WaveManager.Instance.SceneIsReady) {
			WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++;
		}
		
		InGameScene.PauseEvent += OnPause;
		InGameScene.ResumeEvent += OnResume;
		InGameScene.StartExitInGameSceneEvent += OnStartExitInGameScene;
		_registeredOnExitScene = true;
	}
	
	protected void Start ()
	{
		ExtraStart ();
		if (WaveManager.Instance == null || !WaveManager.Instance.SceneIsReady) {
			WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
		}
	}
	
	protected void Update()
	{
		// Time accrues only while the scene is not paused; for example, Wait(5, f) at 50 frames
		// per second calls f after about 250 unpaused frames. The wait state is cleared before the
		// callback runs, so the callback can call Wait again to chain the next step.
		if (_waiting && !InGameScene.Paused) {
			_waitingTimeAccu+=Time.deltaTime;
			if(_waitingTimeAccu >= _waitingTime){
				_waiting = false;
				_waitingTimeAccu = 0;
				_waitingCallback();
			}
		}
		ExtraUpdate();
	}
	#endregion
	
	protected virtual void ExtraUpdate ()
	{
	
	}

	private void OnPause ()
	{
		// Only the narrative shown through DisplayNarrativeText is hidden and shown again.
		// HideNarrativeText clears the flag, so a hidden narrative does not come back on resume.
		if (shouldHideNarrativeAtPause && _wasDisplayingNarrative) {
			_localNarrativeText.Hide();
		}
	}
	
	private void OnResume ()
	{
		if (shouldHideNarrativeAtPause && _wasDisplayingNarrative) {
			_localNarrativeText.DisplayText();
		}
	}
	
	void OnStartExitInGameScene ()
	{
		InGameScene.PauseEvent -= OnPause;
		InGameScene.ResumeEvent -= OnResume;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitInGameScene;
		_registeredOnExitScene = false;
	}
	
	protected virtual void ExtraStart ()
	{

	}
	
	protected virtual void ExtraDestroy(){

	}
	
	public virtual void ResultScreenAction(){
		LoadingSceneManager.StartLoadingLevel("MainMenu");
	}
	

	
	/// <summary>
	/// Inspector-set description of one narrative. locId is the default text id, and the
	/// input-specific ids replace it for mouse or pad. duration selects the timed display that
	/// lasts displayDuration.
	/// </summary>
	[System.Serializable]
	protected class NarrativeTextInfo {
		public string locId;
		public bool useSpecificLocAccordingToInput;
		public string specificMouseLocId;
		public string specificPadLocId;
		public bool duration;
		public float displayDuration;
	}
	
	#region Temporality and Popup management for tuto missions
	private bool _waiting;
	
	private float _waitingTimeAccu = 0;
	private float _waitingTime;
	private System.Action _waitingCallback;
	
	[HideInInspector]
	public bool shouldHideNarrativeAtPause = true;
	
	private System.Action _popupDismissedCallback;
	
	private bool _wasDisplayingNarrative;
	private bool _registeredOnExitScene;

	/// <summary>
	/// Only one wait can be pending: a new call replaces the time and callback of any earlier one
	/// and restarts the count from zero.
	/// </summary>
	protected void Wait(float time, System.Action waitingCallback){
		_waiting = true;
		_waitingTimeAccu = 0;
		_waitingTime = time;
		_waitingCallback = waitingCallback;
	}
	
	protected void StopWaiting(){
		_waiting = false;
		_waitingTimeAccu = 0;
	}
	
	/// <summary>
	/// Keeps one dismissal callback, which PopupHasDisapeared runs later. A null popup logs a
	/// warning and runs the callback at once, so the step chain still goes on.
	/// </summary>
	protected void DisplayPopup(AbstractValbezoPopup popup, System.Action popupDismissedCallback){
		if (popup != null) {
			_popupDismissedCallback = popupDismissedCallback;
			NotificationsManager.AskForPopup(popup);
		} else {
			ValbezoDebug.LogWarning("[TutoManager] Null Popup!");
			if(popupDismissedCallback != null)
				popupDismissedCallback ();
		}
	}
	
	protected void DisplayNarrativeText(NarrativeTextInfo info, string debugLogMessage)
	{
		if (info != null) {
			if (_wasDisplayingNarrative && _localNarrativeText != null) {
				Destroy (_localNarrativeText.gameObject);
				_localNarrativeText = null;
			}
			_wasDisplayingNarrative = true;
			_localNarrativeText = Instantiate (_narrativeTextPrefab) as NarrativeText;
			string locTextToDisplay = info.locId;
			if (info.useSpecificLocAccordingToInput) {
				if (InputStateMachine.CurrentInputType == InputStateMachine.EInputType.MOUSE) {
					locTextToDisplay = info.specificMouseLocId;
				} else if (InputStateMachine.CurrentInputType == InputStateMachine.EInputType.PAD) {
					// A missing pad id is built from the mouse id, for example "Intro_Mouse"
					// becomes "Intro_Controller". It is written back into info so later calls
					// reuse it. Other input types keep locId.
					if(string.IsNullOrEmpty(info.specificPadLocId)){
						info.specificPadLocId = info.specificMouseLocId.Replace("_Mouse", "_Controller");
					}
					locTextToDisplay = info.specificPadLocId;
				}
			}
			if (info.duration) {
				_localNarrativeText.DisplayWithText (locTextToDisplay, info.displayDuration);
			} else {
				_localNarrativeText.DisplayWithText (locTextToDisplay);
			}
			NGUITools.SetActive(_localNarrativeText.gameObject, true);
		} else {
			ValbezoDebug.LogWarning("[TutoManager] No narrative text!");
		}
	}
	
	protected void HideNarrativeText(){
		if (_localNarrativeText != null) {
			Destroy (_localNarrativeText.gameObject);
		}
		_wasDisplayingNarrative = false;
		_localNarrativeText = null;
	}
	
	public void PopupHasDisapeared(){
		if (_popupDismissedCallback != null) {
			// The field is cleared before the call, so the callback may open another popup and
			// register its own callback.
			System.Action callback = _popupDismissedCallback;
			_popupDismissedCallback = null;
			callback();
		}
	}
	#endregion
}
