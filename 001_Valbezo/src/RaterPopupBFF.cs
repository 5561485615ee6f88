/*
 * Rating prompt: No or back just closes it; Yes closes it, opens the app rating flow and stores
 * RateDone as true.
 */
using UnityEngine;
using Valbezo;

public class RaterPopupBFF : AbstractValbezoPopup
{
	private void OnClickNo()
	{
		OnFinish();
	}

	private void OnClickYes()
	{
		OnFinish();
		RateThisApp.Instance.LaunchRateThisApp();
		UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Static, "RateDone", true);
	}
	
	public override void ShowPopup(params object[] args)
	{
		// Nothing to do here.
	}
	
	public override void OnBackActionCalled()
	{
		OnClickNo();
	}
}
