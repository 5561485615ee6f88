/*
 * Runs an optional machine gun lesson once the scene is ready. After a delay it shows a first
 * popup, and when that popup is dismissed the lesson goes on only if the static flag is set;
 * otherwise control passes straight to the tutorial instantiator. The lesson locks every weapon
 * except the machine gun and refills its magazine each frame. It then cycles through three
 * narratives, driven by the gun's double long press events, until all helper targets are dead.
 * Finally it restores inputs and hands over after a delay.
 */
using UnityEngine;
using Input = InputFacadeLib;
using Valbezo;

public class TutoMachineGun : TutoManager
{
	[SerializeField]
	private PopupTutoBFF _popupBernardLaGachette;
	[SerializeField]
	private PopupTutoBFF _popupTutoMachineGun;
	
	private static bool _bernardLaGachette = false;
	private bool _infiniteMg;
	
	[SerializeField]
	private float _timeBeforePopupBernarLaGachette = 5f;
	[SerializeField]
	private float _timeBeforePopupTutoMachineGun = 5f;
	
	[SerializeField]
	NarrativeTextInfo _narrativeTextMachineGun = new NarrativeTextInfo();
	[SerializeField]
	NarrativeTextInfo _narrativeTextDragMachineGun = new NarrativeTextInfo();
	[SerializeField]
	NarrativeTextInfo _narrativeTextMachineGunStopped = new NarrativeTextInfo();
	
	[SerializeField]
	private float _timeBeforeFirstWaveOrGoodBy = 5f;
	
	public override bool MissionIsNotLoosable{
		get{
			return false;
		}
	}
	
	public override bool MissionIsATuto{
		get{
			return false;
		}
	}
	
	public static bool BernardLaGachette {
		get {
			return _bernardLaGachette;
		}
	}

	#region MonoBehaviour implementation
	
	protected override void ExtraStart ()
	{
		bool hasBernardLaGachetteTuto;
		// True when the stored value for the easy mission of that map is missing or false. It is
		// static, so other code reads it through BernardLaGachette until scene exit resets it.
		_bernardLaGachette = !UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.E_MISSION, "Map_03b"+WaveManager.EMission.E_MISSION_EASY, out hasBernardLaGachetteTuto) || !hasBernardLaGachetteTuto;
		InGameScene.StartExitInGameSceneEvent += OnlyOnStartExitScene;
		if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady) {
			Wait (_timeBeforePopupBernarLaGachette, DisplayBernardLaGachettePopup);
		} else {
			WaveManager.SceneIsReadyEvent += SceneIsReady;
		}
	}
	
	protected override void ExtraDestroy ()
	{
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
	}

	void SceneIsReady(){
		WaveManager.SceneIsReadyEvent -= SceneIsReady;
		Wait (_timeBeforePopupBernarLaGachette, DisplayBernardLaGachettePopup);
	}

	#endregion
	
	void DisplayBernardLaGachettePopup()
	{
		DisplayPopup (_popupBernardLaGachette, WaitBeforDisplayMachineGunPopup);
	}
	
	/// <summary>
	/// Runs as the first popup's dismissal callback. Without a TargetsHelper the lesson is skipped
	/// and the next step is launched at once.
	/// </summary>
	void WaitBeforDisplayMachineGunPopup ()
	{
		if (_bernardLaGachette) {
			if (TargetsHelper.Instance != null) {
				Wait (_timeBeforePopupTutoMachineGun, DisplayMachineGunPopup);
			} else {
				ValbezoDebug.LogError ("[TutoMachineGun] No TargetsHelper!!!! Machine gun tuto aborted!");
				TutoInstantiator.Instance.LaunchWaveOrNextTuto (false);
			}
		} else {
			FinishTuto();
		}
	}
	
	WeaponSlideZone TheMachineGun{
		get{
			return (WeaponSlideZone)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MACHINEGUN);
		}
	}
	
	void DisplayMachineGunPopup ()
	{
		DisplayPopup (_popupTutoMachineGun, DisplayNarrativeMachineGun);
		
		TargetsHelper.Instance.ActivateAndMoveCamera ();
		AbstractWeapon.EnableInputs(false);
		TheMachineGun.EnableInput(true);
		// Read by ExtraUpdate, which reloads the magazine every frame while this is set, so ammo
		// does not run out during the lesson.
		_infiniteMg = true;
	}
	
	protected override void ExtraUpdate ()
	{
		if (_infiniteMg) {
			TheMachineGun.Magazine.magazineProperties.Reload ();
		}
	}
	
	void DisplayNarrativeMachineGun(){
		DisplayNarrativeText(_narrativeTextMachineGun, "_narrativeTextMachineGun");
		TheMachineGun.doubleLongPressShoot += DisplayNarrativeDragMachineGun;
	}
	
	/// <summary>
	/// Each handler removes itself before adding the next one, so within a cycle one press shows
	/// one drag text and one release shows one stop text.
	/// </summary>
	void DisplayNarrativeDragMachineGun(){
		TheMachineGun.doubleLongPressShoot -= DisplayNarrativeDragMachineGun;
		DisplayNarrativeText(_narrativeTextDragMachineGun, "_narrativeTextDragMachineGun");
		TheMachineGun.doubleLongPressEnded += DisplayNarrativeMachineGunStopped;
	}
	
	void DisplayNarrativeMachineGunStopped(){
		TheMachineGun.doubleLongPressEnded -= DisplayNarrativeMachineGunStopped;
		DisplayNarrativeText(_narrativeTextMachineGunStopped, "_narrativeTextMachineGunStopped");
		
		// If targets remain, the cycle restarts from the first narrative and waits for another
		// double long press.
		if (TargetsHelper.Instance.AllDead) {
			TargetsHelper.Instance.Finish();
			AbstractWeapon.EnableInputs(true);
			_infiniteMg = false;
			
			// The flag stays false after this, so any later ExtraUpdate leaves the magazine alone
			// while the hand-over delay runs.
			Wait(_timeBeforeFirstWaveOrGoodBy, FinishTuto);
		} else {
			DisplayNarrativeMachineGun();
		}
	}
	
	void FinishTuto ()
	{
		TutoInstantiator.Instance.LaunchWaveOrNextTuto (false);
	}
	
	void OnlyOnStartExitScene ()
	{
		InGameScene.StartExitInGameSceneEvent -= OnlyOnStartExitScene;
		_bernardLaGachette = false;
	}
}
