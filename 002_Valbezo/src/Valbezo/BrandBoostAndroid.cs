/*
 * BrandBoost sponsored items through the Android plug-in com.valbezo.brandboost.BrandBoostPlugin:
 * the offer is shown and answered with the name of the item the player earned, or "cancelled". On
 * any other platform there is no plug-in: no offer is available and the answer is "cancelled".
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class BrandBoostAndroid
	{
		public const string CANCELLED = "cancelled";

		private AndroidJavaObject _javaInstance;

		public BrandBoostAndroid()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.brandboost.BrandBoostPlugin"))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
			else
			{
				ValbezoDebug.Log("[BrandBoost] Not available on this platform.");
			}
		}

		public bool IsOfferAvailable()
		{
			return _javaInstance != null && _javaInstance.Call<bool>("isOfferAvailable");
		}

		public void ShowAndCheckOffer(Action<string> completionAction)
		{
			string item = IsOfferAvailable() ? _javaInstance.Call<string>("showAndCheckOffer") : null;
			if (completionAction != null)
			{
				completionAction(string.IsNullOrEmpty(item) ? CANCELLED : item);
			}
		}
	}
}
