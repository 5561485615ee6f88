/*
 * Start-up step that passes its finish callback straight to the initialization of the push
 * notification system.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerPushNotifications : SystemInitializer {
	public override string Name{
		get{
			return "PushNotifications";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.SystemPushNotification.Instance.Initialize( finishCallback );
	}
}
