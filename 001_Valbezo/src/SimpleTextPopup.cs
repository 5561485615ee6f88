/*
 * Shows a localised title and description passed as two keys, and pauses the game while open when
 * in game. It remembers whether the game was already paused, so closing only resumes a pause this
 * popup caused.
 */
using UnityEngine;
using Valbezo;

public class SimpleTextPopup : AbstractValbezoPopup
{
	public UILabel titleLabel;
	public UILabel descLabel;

	private bool _wasPausedBeforeShowPopup;
	
	private void OnClickOK()
	{
		OnFinish();

		if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
		{
			InGameScene.Resume();
		}
	}

	public override void ShowPopup(params object[] args)
	{
		// Null or wrong-length arguments leave the labels unchanged and skip pausing.
		if (args == null)
		{
			return;
		}
		
		if (args.Length != 2)
		{
			ValbezoDebug.Log("I need a title and desc key loc");
			return;
		}

		var title = args[0] as string;

		if (title != null)
		{
			title = ValbezoLocManager.GetLocalisation(title);
		}

		titleLabel.text = title;

		var desc = args[1] as string;

		if (desc != null)
		{
			desc = ValbezoLocManager.GetLocalisation(desc);
		}

		descLabel.text = desc;
		
		_wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
		
		if (InGameScene.IsInGame)
		{
			InGameScene.Pause();
		}
	}
	
		
	public override void OnBackActionCalled()
	{
		OnClickOK();
	}
}
