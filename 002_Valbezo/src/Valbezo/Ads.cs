/*
 * The game's ads: the banner and interstitials (MoPub), BrandBoost sponsored items and rewarded
 * offers (the Tapjoy and TokenAds offer walls). All are Android plug-ins, created when the build
 * lists them (valbezo.plugins); on any other platform there is no ad network: nothing is shown,
 * callbacks get false and coin checks an empty list. DisableAds (the no-ads purchase) stops the
 * banner and interstitials; rewarded offers the player asks for stay available.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class Ads
	{
		private static Ads _instance;

		private MoPubAndroid _mopub;
		private BrandBoostAndroid _brandBoost;
		private List<IAdsOfferProvider> _offerProviders = new List<IAdsOfferProvider>();

		private bool _initialized;
		private bool _adsDisabled;

		public static Ads Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Ads();
				}
				return _instance;
			}
		}

		private Ads()
		{
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub"))
			{
				_mopub = new MoPubAndroid();
			}
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost"))
			{
				_brandBoost = new BrandBoostAndroid();
			}
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.tapjoy"))
			{
				_offerProviders.Add(new TapjoyAndroid());
			}
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.tokenads"))
			{
				_offerProviders.Add(new TokenAdsAndroid());
			}
		}

		public void InitAllAds()
		{
			if (_initialized)
			{
				return;
			}
			_initialized = true;

			foreach (IAdsOfferProvider provider in _offerProviders)
			{
				provider.Initialize();
			}
			ValbezoDebug.Log("[Ads] Initialized: " + (_mopub != null ? "banner and interstitials" : "no banner nor interstitial")
				+ ", " + (_brandBoost != null ? "BrandBoost" : "no BrandBoost") + ", " + _offerProviders.Count + " offer provider(s).");
		}

		public void DisableAds()
		{
			if (_adsDisabled)
			{
				return;
			}
			ValbezoDebug.Log("[Ads] Banner and interstitials disabled.");
			HideBanner();
			_adsDisabled = true;
		}

		public void ShowBanner(string placement)
		{
			if (_mopub != null && !_adsDisabled)
			{
				_mopub.ShowBanner(placement);
			}
		}

		public void HideBanner()
		{
			if (_mopub != null)
			{
				_mopub.HideBanner();
			}
		}

		public void ShowInterstitial(string placement, Action<bool> completionAction)
		{
			if (_mopub != null && !_adsDisabled)
			{
				_mopub.ShowInterstitial(placement, completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(false);
			}
		}

		public void CacheInterstitial(string placement, Action<bool> completionAction)
		{
			if (_mopub != null && !_adsDisabled)
			{
				_mopub.CacheInterstitial(placement, completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(false);
			}
		}

		public bool IsBrandBoostOfferAvailable()
		{
			return _brandBoost != null && _brandBoost.IsOfferAvailable();
		}

		/// <summary>
		/// Answers the name of the item the player earned, or "cancelled".
		/// </summary>
		public void ShowBrandBoostOffer(Action<string> completionAction)
		{
			if (_brandBoost != null)
			{
				_brandBoost.ShowAndCheckOffer(completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(BrandBoostAndroid.CANCELLED);
			}
		}

		public bool IsRewardedAdsAvailable(ERewardedAdsType type)
		{
			return _offerProviders.Exists(provider => Serves(provider, type) && provider.IsOfferAvailable());
		}

		/// <summary>
		/// Shows an offer of that type; evenIfAdsDisabled lets the player watch one after buying
		/// no ads. Answers whether an offer was shown.
		/// </summary>
		public void ShowRewardedAds(ERewardedAdsType type, bool evenIfAdsDisabled, Action<bool> completionAction)
		{
			IAdsOfferProvider provider = _offerProviders.Find(p => Serves(p, type) && p.IsOfferAvailable());
			if (provider == null || (_adsDisabled && !evenIfAdsDisabled))
			{
				ValbezoDebug.Log("[Ads] No rewarded offer to show for " + type);
				if (completionAction != null)
				{
					completionAction(false);
				}
			}
			// A request the provider serves only with its offer wall opens the wall.
			else if ((provider.GetFeatures() & type) == ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL)
			{
				provider.ShowOfferwall(completionAction);
			}
			else
			{
				provider.ShowOffer(completionAction);
			}
		}

		public void CacheOffer(ERewardedAdsType type, Action<bool> completionAction)
		{
			IAdsOfferProvider provider = _offerProviders.Find(p => Serves(p, type));
			if (provider != null)
			{
				provider.CacheOffer(completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(false);
			}
		}

		/// <summary>
		/// Asks every provider of that type for the coins the player earned; answers once all have
		/// answered (at once, with an empty list, when there is none).
		/// </summary>
		public void CheckRewardedCoinsOnAds(ERewardedAdsType type, Action<List<OfferData>> completionAction)
		{
			List<IAdsOfferProvider> providers = _offerProviders.FindAll(p => Serves(p, type));
			List<OfferData> offers = new List<OfferData>();
			if (providers.Count == 0)
			{
				if (completionAction != null)
				{
					completionAction(offers);
				}
				return;
			}

			foreach (IAdsOfferProvider provider in providers)
			{
				provider.CheckOfferwallCoins((OfferData offer) =>
				{
					offers.Add(offer);
					if (offers.Count == providers.Count && completionAction != null)
					{
						completionAction(offers);
					}
				});
			}
		}

		/// <summary>
		/// Tells each provider that the coins of its offers were given to the player.
		/// </summary>
		public void SpendRewardCoins(List<OfferData> offers)
		{
			foreach (OfferData offer in offers)
			{
				if (offer.Amount > 0 && offer.Provider != null)
				{
					offer.Provider.SpendCoins(offer.Sdk, offer.Amount);
				}
			}
		}

		private static bool Serves(IAdsOfferProvider provider, ERewardedAdsType type)
		{
			return (provider.GetFeatures() & type) != 0;
		}
	}
}
