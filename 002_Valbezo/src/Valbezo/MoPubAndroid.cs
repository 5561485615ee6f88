/*
 * MoPub interstitials and banners through the Android plug-in com.valbezo.mopub.MoPubPlugin. On
 * any other platform there is no plug-in: no ad is shown or cached, callbacks get false at once,
 * and the banner height is 0.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class MoPubAndroid
	{
		private AndroidJavaObject _javaInstance;

		public MoPubAndroid()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.mopub.MoPubPlugin"))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
			else
			{
				ValbezoDebug.Log("[MoPub] Not available on this platform.");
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

		public void ShowBanner(string placement)
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("showBanner", placement);
			}
		}

		public void HideBanner()
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("hideBanner");
			}
		}

		public int GetBannerAdsHeightInPixels()
		{
			return _javaInstance != null ? _javaInstance.Call<int>("getBannerHeight") : 0;
		}

		/// <summary>
		/// The banner height as a share of the screen height (e.g. 50 px on 720 px gives 0.069).
		/// </summary>
		public float GetBannerAdsHeightInRatio()
		{
			return (float)GetBannerAdsHeightInPixels() / Screen.height;
		}
	}
}
