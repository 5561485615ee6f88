/*
 * Base of the game's popups. NotificationsManager instantiates the popup prefab, calls ShowPopup
 * with the arguments it was asked with, calls UpdateSpecific every frame while the popup is
 * displayed and OnBackActionCalled when the back key is pressed with this popup on top. The popup
 * calls OnFinish when it is done: it is then destroyed and the next popup is shown.
 */
using UnityEngine;

public abstract class AbstractValbezoPopup : MonoBehaviour
{
	public abstract void ShowPopup(object[] args);

	public virtual void OnBackActionCalled()
	{
		OnFinish();
	}

	public virtual void UpdateSpecific()
	{
	}

	protected void OnFinish()
	{
		NotificationsManager.PopupHasFinished(this);
	}
}
