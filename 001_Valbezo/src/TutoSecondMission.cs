/*
 * Scripts the second tutorial mission as a chain of steps linked by waits, popup dismissals and
 * game events. It places hidden targets and damages the bunker once the scene is ready. Next it
 * teaches the napalm double slide on highlighted targets, repeating the prompt until one slide
 * kills them all. A wave follows; when no enemy is left, air support drops four tutorial crates,
 * and the camera visits each one in turn with a popup, narrative and highlight until it is
 * destroyed. A final wave and popup close the chain, and the result screen records the tutorial as
 * finished.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Valbezo;
using Input = InputFacadeLib;
using InGameSceneV2Lib;

public class TutoSecondMission : TutoManager
{
	[SerializeField]
	private HittableTarget _targetPrefab;
	
	[SerializeField]
	private float _bunkerStartHitPointRatio = .9f;
	
	[SerializeField]
	private NarrativeTextInfo _narrativeTextNewWeapon = new NarrativeTextInfo();
	[SerializeField]
	private float _timeBeforeTutoDoubleSlide = 5f;
	[SerializeField]
	private NarrativeTextInfo _narrativeTextTutoNapalm = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextWellDoneNapalm = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextAirSupport = new NarrativeTextInfo();
	
	[SerializeField]
	private PopupTutoBFF _popupTutoDoubleSlide;

	[SerializeField]
	private Vector3 _moveToRelativeToCrate = new Vector3(0, 5, 0);
	
	[SerializeField]
	private float _crateHighlightedZoneSize = 20;
	
	[SerializeField]
	private NarrativeTextInfo _narrativeTextCrateHealth = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextCrateDollar = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextCrateAmmo = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextCrateGolden = new NarrativeTextInfo();
	[SerializeField]
	private NarrativeTextInfo _narrativeTextLastEnnemies = new NarrativeTextInfo();
	
	[SerializeField]
	private PopupTutoBFF _popupTutoCrateHealth, _popupTutoCrateDollar, _popupTutoCrateAmmo, _popupTutoCrateGolden;
	[SerializeField]
	private PopupTutoBFF _popupTutoWarGoodies;
	
	/// <summary>
	/// Pairs a dropped crate with the popup and narrative shown while the camera visits it.
	/// </summary>
	class TutoCrate {
		public GameObject crate;
		public PopupTutoBFF popup;
		public NarrativeTextInfo narrative;
		
		public TutoCrate(GameObject crate, PopupTutoBFF popup, NarrativeTextInfo narrative){
			this.crate = crate;
			this.popup = popup;
			this.narrative = narrative;
		}
	}
	
	private TutoCrate[] _tutoCrates = new TutoCrate[0];
	private SceneDownlight.Pastille _pastille, _thePastille;
	
	private bool _waitingTargetsToDie;
	private float _timer;
	
	[SerializeField]
	List<TargetInfo> _targets = new List<TargetInfo>();
	
	/// <summary>
	/// True from ExtraStart until the first narrative is shown.
	/// </summary>
	public bool DisplayFakeBrief{
		get;
		private set;
	}

	#region MonoBehaviour implementation
	protected override void ExtraStart ()
	{
		// Each handler unsubscribes itself when it fires, and ExtraDestroy drops them if this
		// object goes away first.
		WaveManager.LateSceneIsReadyEvent += SceneIsReady;
		WaveManager.MissionHasReallyFinishedEvent += HideNarrative;
		foreach (TargetInfo info in _targets) {
			// Targets are parented to this object and kept inactive until the napalm step.
			info.localTarget = Instantiate (_targetPrefab) as HittableTarget;
			info.localTarget.transform.parent = transform;
			info.localTarget.transform.position = info.location;
			info.localTarget.gameObject.SetActive (false);
		}
		
		// Without the auto repair item, the bunker's shield starts at 100 points.
		if (!Shop.Instance.GetGameItem ("ArmorAutoRepairItem").IsOwned) {
			Bunker.Instance.shieldPointProperties.hitPoint = 100;
		}
		DisplayFakeBrief = true;
		
		HUDInGameBFFControl.Instance.PauseButtonClick();
	}
	#endregion

	protected override void ExtraDestroy(){
		WaveManager.LateSceneIsReadyEvent -= SceneIsReady;
		WaveManager.MissionHasReallyFinishedEvent -= HideNarrative;
	}

	/// <summary>
	/// Clears the narrative when the mission really ends, whatever the result.
	/// </summary>
	private void HideNarrative(bool bVictory, WaveManager.MissionDescription missionDescription){
		WaveManager.MissionHasReallyFinishedEvent -= HideNarrative;
		HideNarrativeText();
	}

	/// <summary>
	/// Pauses the scene and adds the downlight effect used later to highlight the targets and
	/// crates.
	/// </summary>
	private void SceneIsReady(){
		WaveManager.LateSceneIsReadyEvent -= SceneIsReady;
		InGameScene.Pause();
		
		CameraController.Instance.camera.gameObject.AddComponent<SceneDownlight>();
		
		// hurt the bunker
		DamageProperties damageProps = new DamageProperties();
		// The damage is maxHP minus the rounded ratio share; for example, maxHP 1000 and ratio 0.9
		// give 1000 - 900 = 100.
		int maxHP = Bunker.Instance.hitPointProperties.maxHitPoint;
		int remainingHP = maxHP - Mathf.RoundToInt(_bunkerStartHitPointRatio * maxHP);
		damageProps.ammoType = AmmoType.E_BROKEN_BUILDING;
		damageProps.DamageMin = remainingHP;
		damageProps.DamageMax = remainingHP;
		
		Bunker.Instance.HitLife(damageProps);
		
		Wait(.1f, DisplayNarrativeNewWeapon);
	}
	
	void DisplayNarrativeNewWeapon ()
	{
		DisplayFakeBrief = false;
		DisplayNarrativeText(_narrativeTextNewWeapon, "_narrativeTextNewWeapon");
		Wait(_timeBeforeTutoDoubleSlide, DisplayPopupTutoDoubleSlide);
	}
	
	WeaponTrailDrop TheNapalm{
		get{
			return (WeaponTrailDrop)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_NAPALM);
		}
	}
	
	void DisplayPopupTutoDoubleSlide ()
	{
		DisplayPopup(_popupTutoDoubleSlide, DisplayNarrativeDoubleSlide);
		
		// The camera goal is the average target location; for example, targets at (0,0,0) and
		// (10,0,20) give (5,0,10).
		Vector3 meanLocation = Vector3.zero;
		foreach (TargetInfo info in _targets) {
			info.localTarget.gameObject.SetActive (true);
			info.localTarget.Activate();
			meanLocation += info.location;
		}
		meanLocation /= _targets.Count;
		CameraController.Instance.MoveTo(meanLocation, .5f, null);
		
		SceneDownlight downLight = CameraController.Instance.GetComponent<SceneDownlight>();
		downLight.Enable = true;
		foreach (TargetInfo info in _targets) {
			downLight.AddHighlighted(info.localTarget.gameObject);
		}
		_pastille = downLight.AddPastille();
		// The highlight disk sits 0.25 above that point, turned 30 degrees about Y and scaled 65
		// by 65 by 32.5.
		_pastille.transform = Matrix4x4.TRS(meanLocation + 0.25f * Vector3.up, Quaternion.Euler(0, 30, 0)
		, 65f * new Vector3(1f, 1f, .5f));
		
		// All weapons except the napalm stop taking input until every target is dead.
		AbstractWeapon.EnableInputs(false);
		TheNapalm.EnableInput(true);
	}
	
	void DisplayNarrativeDoubleSlide(){
		DisplayNarrativeText(_narrativeTextTutoNapalm, "_narrativeTextTutoNapalm");
		TheNapalm.doubleSlideHasPassed += WaitForAllTargetsToBeKilled;
	}
	
	/// <summary>
	/// Runs once per double slide, after which ExtraUpdate polls the targets.
	/// </summary>
	void WaitForAllTargetsToBeKilled ()
	{
		TheNapalm.doubleSlideHasPassed -= WaitForAllTargetsToBeKilled;
		_timer = 0;
		_waitingTargetsToDie = true;
	}
	
	protected override void ExtraUpdate ()
	{
		// If all targets die, the highlights go away and inputs come back. If any target is still
		// alive 0.5 s after the slide, the napalm prompt is shown again and the next slide starts
		// a new poll.
		if (_waitingTargetsToDie) {
			_timer += Time.deltaTime;
			if (_targets.All(info=> !info.localTarget.IsAlive)) {
				_waitingTargetsToDie = false;
				SceneDownlight downLight = CameraController.Instance.GetComponent<SceneDownlight>();
				downLight.Enable = false;
				downLight.RemovePastilleWithFade(_pastille);
				foreach (TargetInfo info in _targets) {
					downLight.RemoveHighlighted(info.localTarget.gameObject);
					info.localTarget.gameObject.SetActive (false);
				}
				
				AbstractWeapon.EnableInputs(true);
				
				DisplayWellDoneNapalm();
			} else if (_timer >= 0.5f) {
				_waitingTargetsToDie = false;
				DisplayNarrativeDoubleSlide();
			}
		}
	}
	
	void DisplayWellDoneNapalm(){
		DisplayNarrativeText(_narrativeTextWellDoneNapalm, "_narrativeTextWellDoneNapalm");
		WaveManager.Instance.LaunchWave();
		// The air support step starts when the wave manager reports that no enemy is left.
		WaveManager.Instance.notAnyoneLeft += DisplayNarrativeAirSupport;
	}
	
	void DisplayNarrativeAirSupport(Wave sender){
		WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeAirSupport;
		LaunchAirSupport();
	}
	
	void LaunchAirSupport ()
	{
		DisplayNarrativeText(_narrativeTextAirSupport, "_narrativeTextAirSupport");
		AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_CRATE_TUTO);
		AirSupportManager.Instance.crateTutoHasHitTheGround += LaunchTutoCrates;
	}
	
	int _nbTutoCrates;
	void LaunchTutoCrates ()
	{
		// Counts landing events and acts only on the fourth, one per tutorial crate; the handler
		// stays subscribed until then.
		_nbTutoCrates++;
		
		if (_nbTutoCrates == 4) {
			AirSupportManager.Instance.crateTutoHasHitTheGround -= LaunchTutoCrates;
			// Player camera control and clamping are turned off so the scripted moves can reach
			// each crate. CrateTutoHandleNextCrate restores both after the last crate.
			TouchInputController touchInputCtrl = CameraController.Instance.GetComponent<TouchInputController>();
			touchInputCtrl.EnableCameraInputs (false);
			touchInputCtrl.ToggleZoom();
			CameraController.Instance.ClampInLimits = false;
			
			AirSupportManager.Instance.droppedTutoHealthCrate.GetComponent<Crate>().shouldShake = false;
			AirSupportManager.Instance.droppedTutoDollarCrate.GetComponent<Crate>().shouldShake = false;
			AirSupportManager.Instance.droppedTutoAmmoCrate.GetComponent<Crate>().shouldShake = false;
			AirSupportManager.Instance.droppedTutoGoldenCrate.GetComponent<Crate>().shouldShake = false;
			
			// Crates are visited in this fixed order, starting at index 0.
			_tutoCrates = new TutoCrate[4];
			_tutoCrates[0] = new TutoCrate(AirSupportManager.Instance.droppedTutoHealthCrate, _popupTutoCrateHealth, _narrativeTextCrateHealth);
			_tutoCrates[1] = new TutoCrate(AirSupportManager.Instance.droppedTutoDollarCrate, _popupTutoCrateDollar, _narrativeTextCrateDollar);
			_tutoCrates[2] = new TutoCrate(AirSupportManager.Instance.droppedTutoAmmoCrate, _popupTutoCrateAmmo, _narrativeTextCrateAmmo);
			_tutoCrates[3] = new TutoCrate(AirSupportManager.Instance.droppedTutoGoldenCrate, _popupTutoCrateGolden, _narrativeTextCrateGolden);
			
			CameraController.Instance.GetComponent<SceneDownlight>().Enable = true;
			_indexInTutoCrates = 0;
			CrateMoveTo();
		}
	}
	
	int _indexInTutoCrates;
	
	void CrateMoveTo ()
	{
		// Moves over 0.5 s to the crate plus the offset, then shows that crate's popup.
		CameraController.Instance.MoveTo(_tutoCrates[_indexInTutoCrates].crate.transform.position + _moveToRelativeToCrate, .5f, CrateTutoDisplayPopup);
	}
	
	void CrateTutoDisplayPopup ()
	{
		SceneDownlight downLight = CameraController.Instance.GetComponent<SceneDownlight>();
		downLight.AddHighlighted(_tutoCrates[_indexInTutoCrates].crate.GetComponent<Crate>().CrateObject);
		_thePastille = downLight.AddPastille();
		Matrix4x4 preRotationTransforms = Matrix4x4.TRS(0.25f*Vector3.up, Quaternion.Euler(0, 0, 0), Vector3.one);
		Matrix4x4 localToWorld = _tutoCrates[_indexInTutoCrates].crate.transform.localToWorldMatrix;
		// Matrices apply right to left: the disk is scaled by the zone size (20 by default),
		// lifted 0.25, then placed with the crate's own transform.
		_thePastille.transform = localToWorld*preRotationTransforms * Matrix4x4.Scale(_crateHighlightedZoneSize*Vector3.one);
		// The crate can now be destroyed, which ends its step through onHittableDiedEvent.
		_tutoCrates[_indexInTutoCrates].crate.GetComponent<Crate>().SetImmortal(false);
		_tutoCrates[_indexInTutoCrates].crate.GetComponent<Crate>().shouldShake = true;
		DisplayPopup(_tutoCrates[_indexInTutoCrates].popup, CrateTutoDisplayNarrative);
	}
	
	void CrateTutoDisplayNarrative ()
	{
		DisplayNarrativeText(_tutoCrates[_indexInTutoCrates].narrative, "_narrativeTutoCrate" + _tutoCrates[_indexInTutoCrates].crate.name);
		_tutoCrates[_indexInTutoCrates].crate.GetComponent<Hittable>().onHittableDiedEvent += CrateTutoTheCrateDied;
	}
	
	void CrateTutoTheCrateDied (Hittable obj)
	{
		obj.onHittableDiedEvent -= CrateTutoTheCrateDied;
		SceneDownlight downLight = CameraController.Instance.GetComponent<SceneDownlight>();
		downLight.RemoveHighlighted(((Crate)obj).CrateObject);
		downLight.RemovePastilleWithFade(_thePastille);
		// A one second pause before the camera moves to the next crate.
		Wait(1f, CrateTutoHandleNextCrate);
	}
	
	void CrateTutoHandleNextCrate ()
	{
		_indexInTutoCrates++;
		// After the fourth crate, the camera state set in LaunchTutoCrates is restored, zoom is
		// toggled back and the last wave begins.
		if (_indexInTutoCrates >= _tutoCrates.Length) {
			TouchInputController touchInputCtrl = CameraController.Instance.GetComponent<TouchInputController>();
			touchInputCtrl.EnableCameraInputs (true);
			touchInputCtrl.ToggleZoom();
			CameraController.Instance.ClampInLimits = true;
			CameraController.Instance.GetComponent<SceneDownlight>().Enable = false;
			
			WaveManager.Instance.LaunchWave();
			Wait(.1f, DisplayPopupTutoWarGoodies);
		} else {
			CrateMoveTo();
		}
	}
	
	/// <summary>
	/// Its dismissal shows the last enemies narrative, which ends the chain.
	/// </summary>
	void DisplayPopupTutoWarGoodies ()
	{
		DisplayPopup(_popupTutoWarGoodies, DisplayNarrativeLastEnnemies);
	}
	
	void DisplayNarrativeLastEnnemies ()
	{
		DisplayNarrativeText(_narrativeTextLastEnnemies, "_narrativeTextLastEnnemies");
	}
	
	[System.Serializable]
	class TargetInfo {
		public Vector3 location = Vector3.zero;
		
		[HideInInspector]
		public HittableTarget localTarget;
	}
	
	public override void ResultScreenAction() {
		// Stores hasFinishTuto2 as true before the save below writes it out.
		ShouldLaunchTutoMission2 = false; // just to be sure
		Analytics.instance.LogEvent ("tutorialSecondMissionComplete", new Dictionary<string, string>());
		UserSettingsSystem.Instance.Save ();
		LoadingSceneManager.StartLoadingLevel ("MainMenu");
	}
}
