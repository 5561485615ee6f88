/*
 * Debug console command handlers for the ad, analytics, notification and social services. Each
 * public method takes the console's argument array, reads args[0] as a sub-command name, forwards
 * it to a Valbezo service singleton or an Android wrapper, and logs what comes back through
 * ValbezoDebug. Names are compared with case-sensitive ==, and a name that matches no branch does
 * nothing. The four wrapper fields are static and built lazily by the first command that needs
 * them, so all instances of the component share one wrapper per service. Asynchronous results
 * arrive in lambdas that only log them.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class DebugConsoleBusiness : MonoBehaviour
{
	/// <summary>
	/// Created on the first BrandBoost call that passes its plugin check and never reset
	/// afterwards.
	/// </summary>
	private static BrandBoostAndroid _bb;

	/// <summary>
	/// Built only by MoPubAds after its plugin check passes, so it stays null while that plugin is
	/// disabled.
	/// </summary>
	private static MoPubAndroid _mopub;

	/// <summary>
	/// Built on the first MillenialMediaAds call with no plugin check, unlike the two fields above.
	/// </summary>
	private static MillenialMediaAndroid _milleniaMedia;

	/// <summary>
	/// Built on the first FlurryAds call, also without a plugin check.
	/// </summary>
	private static FlurryAppCircleAndroid _flurryAds;


	#region IAPs single platform
	public void DoPayment(object[] args)
	{
	}
	#endregion

	#region GetMoreGames
	/// <summary>
	/// Shows the more-games screen and logs the bool that DisplayGMG returns; args is ignored.
	/// </summary>
	public void GetMoreGames(object[] args)
	{
		bool result = Valbezo.GetMoreGames.instance.DisplayGMG();
		ValbezoDebug.Log("GetMoreGames.displayGMG returned: " + result);
	}

	#endregion

	#region Flurry
	/// <summary>
	/// Sends a test analytics event. "LogFakeEventParams" logs fakeEvent with two fixed parameters,
	/// and any other name logs fakeEventEmpty with the empty dictionary, so one event is sent per
	/// call. args needs at least one element; an empty array throws IndexOutOfRangeException before
	/// anything is logged.
	/// </summary>
	public void Flurry(object[] args)
	{
		string name = args[0].ToString();

		Dictionary<string, string> eventParams = new Dictionary<string, string>();

		if (name == "LogFakeEventParams")
		{
			eventParams.Add("fakeparam1", "42");
			eventParams.Add("fakeparam2", "hello");

			Analytics.instance.LogEvent("fakeEvent", eventParams);
		}
		else
			Analytics.instance.LogEvent("fakeEventEmpty", eventParams);
	}
	#endregion

	#region BrandBoost
	/// <summary>
	/// Returns before touching _bb when the com.valbezo.brandboost plugin is not enabled, so no
	/// wrapper is constructed in that case.
	/// </summary>
	public void BrandBoost(object[] args)
	{
		if (!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.brandboost"))
			return;

		if (_bb == null) 
		{
			_bb = new BrandBoostAndroid();
		}

		string name = args[0].ToString();
		
		if (name == "ShowAndCheckOffer")
		{
			// The callback logs the reported item and stores it in the static _bbItem, overwriting
			// any earlier value.
			_bb.ShowAndCheckOffer((item) => 
			                      {
									ValbezoDebug.Log("BrandBoost.CheckCoins: item is '" + item + "'");
									_bbItem = item;
			                      });
		}
		else if (name == "IsOfferAvailable")
		{
			ValbezoDebug.Log("BrandBoost.IsOfferAvailable: " + _bb.IsOfferAvailable().ToString());
		}
	}
	
	/// <summary>
	/// Holds the last item reported by the ShowAndCheckOffer callback; it starts empty and is
	/// static, so it is shared by every instance.
	/// </summary>
	private static string _bbItem = string.Empty;
	#endregion

	#region MoPubAds
	/// <summary>
	/// Uses the same plugin gate and lazy construction as BrandBoost. The interstitial and banner
	/// calls pass string.Empty as their first argument, and the two height queries log whatever
	/// number the wrapper returns synchronously.
	/// </summary>
	public void MoPubAds(object[] args)
	{
		if (!PlatformBridge.Instance.IsPluginEnabled("com.valbezo.mopub"))
			return;

		if (_mopub == null) 
		{
			_mopub = new MoPubAndroid();
		}

		string name = args[0].ToString();
		
		if (name == "ShowInterstitial")
		{
			_mopub.ShowInterstitial (string.Empty, 
			                                (result) => 
											{
												ValbezoDebug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.ShowInterstitial returned: " + result.ToString());
											});
		}
		else if (name == "CacheInterstitial")
		{
			_mopub.CacheInterstitial (string.Empty, 
			                                 (result) => 
											 {
												ValbezoDebug.Log("[DebugConsole] Valbezo.MoPubAndroid.Instance.CacheInterstitial returned: " + result.ToString());
											 });
		}
		else if (name == "ShowBanner")
		{
			ValbezoDebug.Log("[DebugConsole] MoPubAds.ShowBanner");

			_mopub.ShowBanner(string.Empty);
		}
		else if (name == "HideBanner")
		{
			ValbezoDebug.Log("[DebugConsole] MoPubAds.HideBanner");

			_mopub.HideBanner();
		}
		else if (name == "GetBannerAdsHeightInPixels")
		{
			int bannerHeight = _mopub.GetBannerAdsHeightInPixels();
			
			ValbezoDebug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInPixels: " + bannerHeight);
		}
		else if (name == "GetBannerAdsHeightInRatio")
		{
			float bannerHeight = _mopub.GetBannerAdsHeightInRatio();
			
			ValbezoDebug.Log("[DebugConsole] MoPubAds.GetBannerAdsHeightInRatio: " + bannerHeight);
		}

	}
	#endregion

	#region MillenialMedia
	/// <summary>
	/// Dispatches interstitial caching and showing the same way MoPubAds does. IsInterstitialCached
	/// logs the synchronous cache state for string.Empty.
	/// </summary>
	public void MillenialMediaAds(object[] args)
	{
		if (_milleniaMedia == null) 
		{
			_milleniaMedia = new MillenialMediaAndroid();
		}

		string name = args[0].ToString();
		
		if (name == "ShowInterstitial")
		{
			_milleniaMedia.ShowInterstitial (string.Empty, 
			                                (result) => 
											{
												ValbezoDebug.Log("[DebugConsole] _milleniaMedia.ShowInterstitial returned: " + result.ToString());
											});
		}
		else if (name == "CacheInterstitial")
		{
			_milleniaMedia.CacheInterstitial (string.Empty, 
			                                 (result) => 
											 {
												ValbezoDebug.Log("[DebugConsole] _milleniaMedia.CacheInterstitial returned: " + result.ToString());
											 });
		}
		else if (name == "IsInterstitialCached")
		{
			bool isCached = _milleniaMedia.IsInterstitialCached(string.Empty);
			
			ValbezoDebug.Log("[DebugConsole] MillenialMediaAds.IsInterstitialCached returned: " + isCached.ToString());
		}
	}
	#endregion

	#region FlurryAppCircle
	/// <summary>
	/// Both sub-commands pass null to the wrapper and log only before the call, so nothing here
	/// reports their outcome.
	/// </summary>
	public void FlurryAds(object[] args)
	{
		if (_flurryAds == null) 
		{
			_flurryAds = new FlurryAppCircleAndroid();
		}

		string name = args[0].ToString();

		if (name == "ShowOffer")
		{
			ValbezoDebug.Log("[DebugConsole] FlurryAds.ShowOffer");
			
			_flurryAds.ShowOffer  (null);
		}
		else if (name == "CheckOfferwallCoins")
		{
			ValbezoDebug.Log("[DebugConsole] FlurryAds.CheckOfferwallCoins");
			
			_flurryAds.CheckOfferwallCoins(null);
		} 
	}

	void OnCoinsGetByOfferWall(int n, string str) 
	{
		ValbezoDebug.Log("[DebugConsole] [FlurryAds] OnCoinsGetByOfferWall" + n + " " + str);
	}
	#endregion

	#region PocketChange
	/// <summary>
	/// Init, OpenShop, DisplayReward and RewardTokens log before calling the singleton, while
	/// HasReward logs the bool it gets back. Nothing here requires Init to run before the others.
	/// </summary>
	public void PocketChange(object[] args)
	{
		string name = args[0].ToString();
		
		if (name == "Init")
		{
			ValbezoDebug.Log("[DebugConsole] PocketChange.Initialize");

			Valbezo.PocketChange.instance.Initialize();
		}
		else if (name == "OpenShop")
		{
			ValbezoDebug.Log("[DebugConsole] PocketChange.OpenShop");
			
			Valbezo.PocketChange.instance.OpenShop();
		}
		else if (name == "HasReward")
		{
			bool hasReward = Valbezo.PocketChange.instance.HasReward();
			
			ValbezoDebug.Log("[DebugConsole] PocketChange.HasReward: " + hasReward);
		}
		else if (name == "DisplayReward")
		{
			ValbezoDebug.Log("[DebugConsole] PocketChange.DisplayReward");
			
			Valbezo.PocketChange.instance.DisplayReward();
		}
		else if (name == "RewardTokens")
		{
			ValbezoDebug.Log("[DebugConsole] PocketChange.RewardTokens");
			
			Valbezo.PocketChange.instance.RewardTokens();
		}
	}
	#endregion

	#region AdsBanners

	/// <summary>
	/// Show requests a banner with the fixed "Menu" argument, and Hide removes it with no argument.
	/// </summary>
	public void AdsBanners(object[] args)
	{
		string name = args[0].ToString();
		
		if (name == "Show")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowBanner.");
			Ads.Instance.ShowBanner("Menu");
		}
		else if (name == "Hide")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.HideBanner.");
			Ads.Instance.HideBanner();
		}
	}
	#endregion

	#region AdsInterstitials

	/// <summary>
	/// Cache and Show both pass string.Empty and log the result they receive in their callbacks.
	/// </summary>
	public void AdsInterstitials(object[] args)
	{
		string name = args[0].ToString();
		
		if (name == "Cache")
		{
			Ads.Instance.CacheInterstitial(string.Empty, (result) => 
			{
				ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheInterstitia returned: " + result.ToString());			
			});
		}
		else if (name == "Show")
		{
			Ads.Instance.ShowInterstitial(string.Empty, (result) => 
			{
				ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheInterstitia returned: " + result.ToString());			
			});
		}
	}
	#endregion

	#region AdsOffer

	/// <summary>
	/// Handles the list returned by CheckRewardedCoinsOnAds. For each OfferData it logs a positive
	/// Amount and a non-empty ErrorString independently, so one entry can produce both lines, and
	/// an entry with Amount 0 and an empty error logs nothing. A null list or a null ErrorString
	/// throws NullReferenceException.
	/// </summary>
	void offerwallCompletionHandler(List<OfferData> list)
	{
		ValbezoDebug.Log("[DebugConsole] offerwallCompletionHandler");

		foreach (OfferData offer in list)
		{
			if (offer.Amount > 0)
				ValbezoDebug.Log("[DebugConsole] AdsOfferwall received " + offer.Amount + " from provider " + offer.Provider.ToString());
			
			if (offer.ErrorString.Length > 0)
				ValbezoDebug.Log("[DebugConsole] AdsOfferwall error= " + offer.ErrorString + " from provider " + offer.Provider.ToString());
		}
	}

	/// <summary>
	/// On true it starts a coin check across any rewarded type and routes the list to
	/// offerwallCompletionHandler; on false it only logs a warning.
	/// </summary>
	void CallbackToCheckCoins(bool result)
	{
		if (result == true)
		{
			ValbezoDebug.LogWarning("[DebugConsole][CallbackToCheckCoins] Returned from offer, will check my coins");
			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, offerwallCompletionHandler);
		}
		else
		{
			ValbezoDebug.LogWarning("[DebugConsole][CallbackToCheckCoins] Problem to check coins");
		}
	}

	/// <summary>
	/// Show and ShowOfferwall both pass false as the second argument. Show logs its callback
	/// result, while ShowOfferwall passes null. CheckCoins uses the ANY type with
	/// offerwallCompletionHandler, as CallbackToCheckCoins does, and the two availability checks
	/// log their value inline.
	/// </summary>
	public void AdsOffer(object[] args)
	{
		string name = args[0].ToString();
		
		if (name == "Show")
		{
			Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, false, (res) => 
			{
				ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds returned: " + res.ToString());			
			});
		}
		else if (name == "ShowOfferwall")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.ShowRewardedAds");

			Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, false, null);
		}
		else if (name == "CheckCoins")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CheckRewardedCoinsOnAds");

			Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, offerwallCompletionHandler);
		}
		else if (name == "IsVideoAvailable")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: VIDEO=" + 
			                                      Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO));
		}
		else if (name == "IsWallAvailable")
		{
			ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.IsRewardedAdsAvailable returned: WALL=" + 
			                                      Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL));
		}
		else if (name == "CacheOffer")
		{
			Ads.Instance.CacheOffer(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, (res) => 
			{
				ValbezoDebug.Log("[DebugConsole] Valbezo.Ads.CacheOffer(VIDEO) returned: " + res.ToString());			
			});
		}
	}
	#endregion

	#region AdsRater

	/// <summary>
	/// Launches the rate-this-app prompt; args is ignored.
	/// </summary>
	public void AdsRater(object[] args)
	{
		RateThisApp.Instance.LaunchRateThisApp();
	}
	
	#endregion

	#region LocalNotifications
	/// <summary>
	/// Schedules one test notification args[0] seconds from now in local time. For example, "30"
	/// parses to 30 and gives a fire date 30 seconds after DateTime.Now. A non-numeric argument
	/// makes int.Parse throw FormatException before anything is scheduled, and a negative number
	/// yields a date already in the past.
	/// </summary>
	public void CreateLocalNotifications(object[] args)
	{
		// Delay parameter in seconds.
		string name = args[0].ToString();
		
		int delay = int.Parse(name);

		// Create notification date.
		System.DateTime currentDate = System.DateTime.Now;
		currentDate = currentDate.AddSeconds(delay);

		// DateTime.Now is read again for this log, so the logged current time can be slightly
		// later than the moment the fire date was computed.
		ValbezoDebug.Log("[DebugConsole] [CreateLocalNotifications] Expected firedate: " + currentDate.ToString() + ". Current: " + System.DateTime.Now.ToString() + ". Delay: " + delay);

		// Create the notification.
		LocalNotification.Instance.CreateNotification("DebugConsoleTitle", "It's a brief test to ensure that everything's working", currentDate, null, null);
	}

	public void DeleteAllLocalNotifications(object[] args)
	{
		LocalNotification.Instance.DeleteAllNotifications();
	}
	#endregion

	#region FabZat

	/// <summary>
	/// Init passes null to Initialize. When logged in, Show first fetches the profile name for "me"
	/// and opens the store with it inside that callback; without a login it opens the store at once
	/// with the fixed name "test".
	/// </summary>
	public void FabZat(object[] args)
	{		
		string name = args[0].ToString();
		
		if (name == "Init")
		{
			ValbezoDebug.Log("[FabZat] Init");

			Valbezo.FabZat.Instance.Initialize(null);
		}
		else if (name == "Show")
		{
			if (Valbezo.FacebookSystem.Instance.IsLoggedIn)
			{
				Valbezo.FacebookSystem.Instance.ProfileDetailsHelper.GetProfileName("me", (res, id) => 
				{
					Valbezo.FabZat.Instance.ShowStore(res, () => ValbezoDebug.Log("[FabZat] Debug show done"));
				});
			}
			else
			{
				Valbezo.FabZat.Instance.ShowStore("test", () => ValbezoDebug.Log("[FabZat] Debug show done"));
			}
		}
	}
	#endregion

	#region Quavilor Carnival

	/// <summary>
	/// Each sub-command calls the carnival singleton and logs success or an error from its result
	/// callback; Init's callback has no result and only logs completion. Connect lists prize ids
	/// only on Success, and MarkPrizesDelivered passes null as its first argument.
	/// </summary>
	public void QuavilorCarnival(object[] args)
	{
		string name = args[0].ToString();

		if (name == "Init")
		{
			ValbezoDebug.Log("[DebugConsoleBusiness] Initializing Quavilor Carnival.");

			QuavilorCarnivalSystem.Instance.Initialize(() => 
			                                          {
														ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival is initialized.");
			                                          });
		}
		else if (name == "GetCurrentCarnivalActivity")
		{
			ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. GetCurrentCarnivalActivity.");

			QuavilorCarnivalSystem.Instance.GetCurrentCarnivalActivity((result, carnivalActivity) =>
			                                                          {
																		if (result == EQuavilorCarnivalResult.Success)
																		{
																			// carnivalActivity is read only on Success, so a
																			// failing callback is never dereferenced here.
																			ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. GetCurrentCarnivalActivity succeeded: " + carnivalActivity.id);
                                                                        }
																		else
																		{
																			ValbezoDebug.LogError("[DebugConsoleBusiness] Quavilor Carnival. GetCurrentCarnivalActivity failed.");
																		}
			});
		}
		else if (name == "RequestCurrentCarnivalActivityCompletion")
		{
			ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. RequestCurrentCarnivalActivityCompletion.");
			
			QuavilorCarnivalSystem.Instance.RequestCurrentCarnivalActivityCompletion((result) =>
			{
				if (result == EQuavilorCarnivalResult.Success)
				{
					ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. RequestCurrentCarnivalActivityCompletion succeeded.");
				}
				else
				{
					ValbezoDebug.LogError("[DebugConsoleBusiness] Quavilor Carnival. RequestCurrentCarnivalActivityCompletion failed.");
				}
			});
		}
		else if (name == "Connect")
		{
			ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. Connect.");
			
			QuavilorCarnivalSystem.Instance.Connect((result, prizes) =>
			{
				if (result == EQuavilorCarnivalResult.Success)
				{
					ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. Connect succeeded.");

					foreach (QuavilorCarnivalPrize prize in prizes)
						ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. Found prize: " + prize.id);
				}
				else
				{
					ValbezoDebug.LogError("[DebugConsoleBusiness] Quavilor Carnival. Connect failed.");
				}
			});
		}
		else if (name == "MarkPrizesDelivered")
		{
			ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. MarkPrizesDelivered.");

			QuavilorCarnivalSystem.Instance.MarkPrizesDelivered(null, (result) =>
			{
				if (result == EQuavilorCarnivalResult.Success)
				{
					ValbezoDebug.Log("[DebugConsoleBusiness] Quavilor Carnival. MarkPrizesDelivered succeeded.");
				}
				else
				{
					ValbezoDebug.LogError("[DebugConsoleBusiness] Quavilor Carnival. MarkPrizesDelivered failed.");
				}
			});
		}
	}

	#endregion
}
