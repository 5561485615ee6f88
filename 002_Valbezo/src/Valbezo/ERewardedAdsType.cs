/*
 * Kinds of rewarded ads, as flags: a provider's GetFeatures() may combine several, and a request
 * for a kind matches the providers whose features share a flag with it.
 */
namespace Valbezo
{
	[System.Flags]
	public enum ERewardedAdsType
	{
		E_REWARDED_ADS_TYPE_WALL = 1,
		E_REWARDED_ADS_TYPE_OFFER_VIDEO = 2,

		/// <summary>
		/// A rewarded ad that pays a free air-support drop (the air-support panel).
		/// </summary>
		E_VALBEZO_REWARDED_FREE_SUPPORT_AIRDROP = 4,

		E_REWARDED_ADS_TYPE_ANY = E_REWARDED_ADS_TYPE_WALL | E_REWARDED_ADS_TYPE_OFFER_VIDEO | E_VALBEZO_REWARDED_FREE_SUPPORT_AIRDROP,

		// The game's names.
		OfferWall = E_REWARDED_ADS_TYPE_WALL,
		Video = E_REWARDED_ADS_TYPE_OFFER_VIDEO,

		/// <summary>
		/// Coins to collect from every provider: after an ad (WatchVideo) or at start-up (WelcomeAfterStop),
		/// as the framework's debug console does with ANY.
		/// </summary>
		SpendCoins = E_REWARDED_ADS_TYPE_ANY,
		WelcomeAfterStop = E_REWARDED_ADS_TYPE_ANY
	}
}
