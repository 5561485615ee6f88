/*
 * Millennial Media interstitials through the Android plug-in
 * com.valbezo.millenialmedia.MillenialMediaPlugin (see AdPluginAndroid); off Android nothing is cached.
 */
using UnityEngine;

namespace Valbezo
{
	public class MillenialMediaAndroid : AdPluginAndroid
	{
		public MillenialMediaAndroid() : base("com.valbezo.millenialmedia.MillenialMediaPlugin", "MillenialMedia")
		{
		}

		public bool IsInterstitialCached(string placement)
		{
			return _javaInstance != null && _javaInstance.Call<bool>("isInterstitialCached", placement);
		}
	}
}
