/*
 * Millennial Media interstitials through the Android plug-in
 * com.valbezo.millenialmedia.MillenialMediaPlugin. On any other platform there is no plug-in: no
 * ad is shown or cached and callbacks get false at once.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class MillenialMediaAndroid
	{
		private AndroidJavaObject _javaInstance;

		public MillenialMediaAndroid()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.millenialmedia.MillenialMediaPlugin"))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
			else
			{
				ValbezoDebug.Log("[MillenialMedia] Not available on this platform.");
			}
		}

		public void ShowInterstitial(string placement, Action<bool> completionAction)
		{
			bool shown = _javaInstance != null && _javaInstance.Call<bool>("showInterstitial", placement);
			if (completionAction != null)
			{
				completionAction(shown);
			}
		}

		public void CacheInterstitial(string placement, Action<bool> completionAction)
		{
			bool cached = _javaInstance != null && _javaInstance.Call<bool>("cacheInterstitial", placement);
			if (completionAction != null)
			{
				completionAction(cached);
			}
		}

		public bool IsInterstitialCached(string placement)
		{
			return _javaInstance != null && _javaInstance.Call<bool>("isInterstitialCached", placement);
		}
	}
}
