/*
 * Start-up step that always initializes the notifications manager, then initializes user settings
 * unless the build variable disables them, in which case it finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerNotifications : SystemInitializer {
	
	public override string Name{
		get{
			return "Notifications";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		NotificationsManager.Initialize();
		
        if(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.usersettings.disabled") == true)
        {
            finishCallback.Invoke();
            return;
        }


		Valbezo.UserSettingsSystem.Instance.Initialize( finishCallback );
	}
}
