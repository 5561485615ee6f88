/*
 * A rewarded-offer SDK (offer wall, rewarded video) that pays the player in coins.
 */
using System;

namespace Valbezo
{
	public interface IAdsOfferProvider
	{
		void Initialize();

		/// <summary>
		/// Answers once the offer wall is closed.
		/// </summary>
		void ShowOfferwall(Action<bool> completionAction);

		void ShowOffer(Action<bool> completionAction);

		/// <summary>
		/// Answers with the coins earned since the last check.
		/// </summary>
		void CheckOfferwallCoins(Action<OfferData> completionAction);

		/// <summary>
		/// Tells the SDK that coins it reported have been given to the player.
		/// </summary>
		void SpendCoins(string context, int amount);

		bool IsOfferAvailable();

		void CacheOffer(Action<bool> completionAction);

		/// <summary>
		/// The kinds of rewarded ads this provider offers.
		/// </summary>
		ERewardedAdsType GetFeatures();
	}
}
