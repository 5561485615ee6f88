/*
 * A navigation button: a tap switches from _Source to _Destination with _TransitionType through the
 * NavigationManager. A null _Source, or one not shown (a tab of the navigation bar pointed at the map
 * while another screen is shown), means the screen shown last; a null _Destination goes back in
 * the navigation historic. The screens rewrite these fields as the player moves around (the back
 * button of the map leads to the title screen, the option button leaves from the current screen).
 * The back key taps the active exit button (_isExitButton) whose collider is enabled.
 */
using UnityEngine;

public class UINavigation : MonoBehaviour
{
	public UIPanel _Source;
	public UIPanel _Destination;
	public ETransitionType _TransitionType = ETransitionType.None;
	public bool _isExitButton = false;

	void OnClick()
	{
		UIPanel source = (_Source != null && _Source.gameObject.activeInHierarchy) ? _Source : null;
		ValbezoDebug.Log("[UINavigation] " + name + ": " + (source != null ? source.name : "current screen") + " -> " + (_Destination != null ? _Destination.name : "back"));
		NavigationManager.LaunchSwitchStatic(source, _Destination, _TransitionType);
	}
}
