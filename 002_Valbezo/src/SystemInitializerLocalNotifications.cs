/*
 * Start-up step that passes its finish callback straight to the initialization of the local
 * notification system.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerLocalNotifications : SystemInitializer {
	public override string Name{
		get{
			return "LocalNotifications";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.LocalNotification.Instance.Initialize( finishCallback );
	}
}
