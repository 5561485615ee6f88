/*
 * Flurry AppCircle offers through the Android plug-in com.valbezo.flurry.FlurryAppCirclePlugin. On
 * any other platform there is no plug-in: no offer is shown (false at once) and the coin check
 * answers no coins with an error.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class FlurryAppCircleAndroid
	{
		private const string SDK_NAME = "flurry";

		private AndroidJavaObject _javaInstance;

		public FlurryAppCircleAndroid()
		{
			if (Application.platform == RuntimePlatform.Android)
			{
				using (AndroidJavaClass pluginClass = new AndroidJavaClass("com.valbezo.flurry.FlurryAppCirclePlugin"))
				{
					_javaInstance = pluginClass.CallStatic<AndroidJavaObject>("instance");
				}
			}
			else
			{
				ValbezoDebug.Log("[FlurryAppCircle] Not available on this platform.");
			}
		}

		public void ShowOffer(Action<bool> completionAction)
		{
			bool shown = _javaInstance != null && _javaInstance.Call<bool>("showOffer");
			if (completionAction != null)
			{
				completionAction(shown);
			}
		}

		public void CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			OfferData offer = _javaInstance != null
				? new OfferData(_javaInstance.Call<int>("checkOfferwallCoins"), string.Empty, null, SDK_NAME)
				: new OfferData(0, "not available on this platform", null, SDK_NAME);
			ValbezoDebug.Log("[FlurryAppCircle] Coins: " + offer.Amount + " " + offer.ErrorString);
			if (completionAction != null)
			{
				completionAction(offer);
			}
		}
	}
}
