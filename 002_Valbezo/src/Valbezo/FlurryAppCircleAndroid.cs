/*
 * Flurry AppCircle offers through the Android plug-in com.valbezo.flurry.FlurryAppCirclePlugin. On
 * any other platform there is no plug-in: no offer is shown (false at once) and the coin check
 * answers no coins with an error.
 */
using System;

namespace Valbezo
{
	public class FlurryAppCircleAndroid : AdPluginAndroid
	{
		private const string SDK_NAME = "flurry";

		public FlurryAppCircleAndroid() : base("com.valbezo.flurry.FlurryAppCirclePlugin", "FlurryAppCircle")
		{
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
