/*
 * An ad network's interstitials through its Android plug-in (a Java class with a static
 * instance()). On any other platform there is no plug-in: no ad is shown or cached and callbacks
 * get false at once. MoPubAndroid and MillenialMediaAndroid add what their networks have beside.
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
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass(javaClass))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
			else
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
