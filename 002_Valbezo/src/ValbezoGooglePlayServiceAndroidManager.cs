/*
 * Receives the Java plugin's string results on the persistent GameObject that the Google Play
 * driver creates, and hands them to waiting C# code. Sign-in and score-submission callbacks are
 * parked in static fields, and read-ranking responses are forwarded to the driver. Each parked
 * callback is cleared before it is invoked, so it fires once and may park a new one.
 */
using UnityEngine;

public class ValbezoGooglePlayServiceAndroidManager : MonoBehaviour
{
	public static Valbezo.UserGameCenterGooglePlayServiceAndroid _driver = null; // There must never be multiple instances of UserGameCenterGooglePlayServiceAndroid.

	public static System.Action<Valbezo.EUserGameCenterResult> _callbackOnSignIn = null;
	public static System.Action<Valbezo.EUserGameCenterResult> _callbackOnSubmitRanking = null;

	public void OnSignIn(string status)
	{
		ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSignIn result: " + status);
        // Runs on every sign-in reply, whatever the status, and starts a refresh of the distant
        // user settings from the server.
        Valbezo.DistantUserSettingsSystem.Instance.RetrieveAndCacheFromServer((System.Action<Valbezo.EUserSettingsResult>)((Valbezo.EUserSettingsResult res) =>
        {
            ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] RetrieveAndCacheFromServer completed.");
        })
        );

		if (_callbackOnSignIn != null)
		{
			Valbezo.EUserGameCenterResult newStatus = Valbezo.EUserGameCenterResult.Success;

			// Any status other than "success" is reported as ErrorNotSignedIn.
			if (status != "success")
			{
				newStatus = Valbezo.EUserGameCenterResult.ErrorNotSignedIn;	
			}

			var localCopy = _callbackOnSignIn; // unhook delegate then call it, in case it hooks a new one.
			_callbackOnSignIn = null;
			localCopy(newStatus);
		}
	}

	public void OnSubmitRanking(string status)
	{
		ValbezoDebug.Log("[ValbezoGooglePlayServiceAndroidManager] OnSubmitRanking result: " + status);
		if (_callbackOnSubmitRanking != null)
		{
			Valbezo.EUserGameCenterResult newStatus = Valbezo.EUserGameCenterResult.Success;
			
			if (status != "success")
			{
				// Any failed submission is reported as ErrorBlacklisted, whatever the Java status
				// string says.
				newStatus = Valbezo.EUserGameCenterResult.ErrorBlacklisted;	
			}
			
			var localCopy = _callbackOnSubmitRanking; // unhook delegate then call it, in case it unhooks itself.
			_callbackOnSubmitRanking = null;
			localCopy(newStatus);
		}
	}
	
	public void OnReadRanking(string response)
	{
		// Without a driver, the response is dropped and no page callback fires.
		if (_driver != null)
		{
			_driver.OnReadRanking(response);
		}
	}
}
