/*
 * Start-up step that initializes all ads and then push notifications, letting the push
 * notification setup call the finish callback.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerAds : SystemInitializer {
	public override string Name{
		get{
			return "Ads";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		// InitAllAds takes no callback, so completion of this step is reported only through the
		// push notification setup.
		Valbezo.Ads.Instance.InitAllAds();
		InitializePushNotifications( finishCallback );
	}

	private void InitializePushNotifications( System.Action finishCallback )
	{
		Valbezo.SystemPushNotification.Instance.Initialize( finishCallback );
	}
	private void InitializeLocalNotifications( System.Action finishCallback )
	{
		Valbezo.LocalNotification.Instance.Initialize( finishCallback );
	}
}
