/*
 * Age gate shown at start-up while no age answer is stored. It receives two actions, yes and then
 * no, and runs the one the player answers after closing. Its buttons send OnClickYes / OnClickNo
 * (UIButtonMessage); the back key answers no. Title and question come from localisation keys.
 */
using System;
using UnityEngine;

public class COPPAPopup : AbstractValbezoPopup
{
	[SerializeField]
	private UILabel _titleLabel = null;
	[SerializeField]
	private UILabel _descLabel = null;
	[SerializeField]
	private string _titleKeyLoc = "COPPAPopup_Title";
	[SerializeField]
	private string _descKeyLoc = "COPPAPopup_Desc";

	private Action _yesAction = null;
	private Action _noAction = null;

	public override void ShowPopup(object[] args)
	{
		_yesAction = (args != null && args.Length > 0) ? args[0] as Action : null;
		_noAction = (args != null && args.Length > 1) ? args[1] as Action : null;
		if (_yesAction == null || _noAction == null)
		{
			ValbezoDebug.LogError("[COPPAPopup] I need a yes action and a no action.");
		}

		if (_titleLabel != null)
		{
			_titleLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(_titleKeyLoc);
		}
		if (_descLabel != null)
		{
			_descLabel.text = Valbezo.ValbezoLocManager.GetLocalisation(_descKeyLoc);
		}
	}

	public void OnClickYes()
	{
		ValbezoDebug.Log("[COPPAPopup] Age criterion answered yes.");
		Answer(_yesAction);
	}

	public void OnClickNo()
	{
		ValbezoDebug.Log("[COPPAPopup] Age criterion answered no.");
		Answer(_noAction);
	}

	// Closes first, then runs the answer once: a second click before the popup is gone does nothing.
	private void Answer(Action answer)
	{
		_yesAction = null;
		_noAction = null;
		OnFinish();
		if (answer != null)
		{
			answer();
		}
	}

	public override void OnBackActionCalled()
	{
		OnClickNo();
	}
}
