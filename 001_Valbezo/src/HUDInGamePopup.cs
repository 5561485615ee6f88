/*
 * Hides the popup's own object through NavigationManager when OnExit runs.
 */
using UnityEngine;

public class HUDInGamePopup : MonoBehaviour 
{
	
	private void OnExit()
	{
		NavigationManager.SetActiveState( transform, false );
	}
}
