/*
 * MoPub interstitials and banners through the Android plug-in com.valbezo.mopub.MoPubPlugin (see
 * AdPluginAndroid). On any other platform no banner is shown and its height is 0.
 */
using UnityEngine;

namespace Valbezo
{
	public class MoPubAndroid : AdPluginAndroid
	{
		public MoPubAndroid() : base("com.valbezo.mopub.MoPubPlugin", "MoPub")
		{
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
