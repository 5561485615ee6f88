/*
 * BrandBoost sponsored items through the Android plug-in com.valbezo.brandboost.BrandBoostPlugin:
 * the offer is shown and answered with the name of the item the player earned, or "cancelled". On
 * any other platform there is no plug-in: no offer is available and the answer is "cancelled".
 */
using System;

namespace Valbezo
{
	public class BrandBoostAndroid : AdPluginAndroid
	{
		public const string CANCELLED = "cancelled";

		public BrandBoostAndroid() : base("com.valbezo.brandboost.BrandBoostPlugin", "BrandBoost")
		{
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
