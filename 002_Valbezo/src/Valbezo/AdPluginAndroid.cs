/*
 * An ad network's Android plug-in (a Java class with a static instance()) and its interstitials.
 * On any other platform there is no plug-in: no ad is shown or cached and callbacks get false at
 * once. MoPubAndroid, MillenialMediaAndroid, BrandBoostAndroid and FlurryAppCircleAndroid add what
 * their networks have beside.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public abstract class AdPluginAndroid
	{
		protected AndroidJavaObject _javaInstance;

		protected AdPluginAndroid(string javaClass, string networkName)
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance(javaClass);
			if (_javaInstance == null)
			{
				ValbezoDebug.Log("[" + networkName + "] Not available on this platform.");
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
	}
}
