/*
 * Handles the free-coins button. The first press shows a tutorial popup; later presses open an
 * offer wall or a rewarded video, chosen by _offerWall. When the ad flow returns, pending
 * SpendCoins rewards are queried. CallbackToSaveCoins credits each positive amount to the shop
 * money, updates stored totals, logs analytics and shows a popup. It then saves, and only when the
 * save succeeds does it report the rewards as spent.
 */
using UnityEngine;
using System.Collections.Generic;
using Valbezo;

public class WatchVideo : MonoBehaviour
{
    [SerializeField]
    private bool _offerWall;
    [SerializeField]
    private AbstractValbezoPopup _tutoFree;
    [SerializeField]
    private GameObject _toBeSetInactiveIfNoFreeCoins;

    void OnWatchVideoClick()
    {
        bool HasAlreadyWatchFreeCoinsTuto;
        // A missing stored flag counts as not yet seen, the same as false.
        if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Global, "HasAlreadyWatchFreeCoinsTuto", out HasAlreadyWatchFreeCoinsTuto) ||
            !HasAlreadyWatchFreeCoinsTuto)
        {
            // The popup calls back by object name and method name, so OnTutoOkClick must keep its
            // name.
            string[] OnTutoOkClick = { NGUIToolsValbezo.GetFullName(this), "OnTutoOkClick" };
            NotificationsManager.AskForPopup(_tutoFree, OnTutoOkClick, true);
        }
        else if (_offerWall)
        {
            Ads.Instance.ShowRewardedAds(ERewardedAdsType.OfferWall, true, CallbackToCheckCoins);
        }
        else
        {
            Ads.Instance.ShowRewardedAds(ERewardedAdsType.Video, true, CallbackToCheckCoins);
        }
    }

    void OnEnable()
    {
        bool isRewardedCoinsOnAdsAvailable = Ads.Instance.IsRewardedAdsAvailable(ERewardedAdsType.SpendCoins);
        if (_toBeSetInactiveIfNoFreeCoins != null && !isRewardedCoinsOnAdsAvailable)
        {
            _toBeSetInactiveIfNoFreeCoins.SetActive(false);
        }
    }

    void OnTutoOkClick()
    {
        // Marks the tutorial as seen before opening the ad, so the next press goes straight to the
        // ad.
        UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Global, "HasAlreadyWatchFreeCoinsTuto", true);

        if (_offerWall)
        {
            Ads.Instance.ShowRewardedAds(ERewardedAdsType.OfferWall, true, CallbackToCheckCoins);
        }
        else
        {
            Ads.Instance.ShowRewardedAds(ERewardedAdsType.Video, true, CallbackToCheckCoins);
        }
    }

    private void CallbackToCheckCoins(bool result)
    {
        // The ad's result is ignored; pending rewards are checked either way.
        Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.SpendCoins, CallbackToSaveCoins);
    }

    public static void CallbackToSaveCoins(List<OfferData> list)
    {
        foreach (OfferData offerData in list)
        {
            if (offerData.Amount > 0)
            {
                Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(offerData.Amount);

                int currentFreeTransactions;
                int currentFreeCointsEarned;

                // A missing counter starts at 0. For example, with stored totals of 3 transactions
                // and 200 coins, an offer of 50 writes 4 and 250. Offers of 0 or less change
                // nothing.
                if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Global, "totalNumberOfFreeTransactions", out currentFreeTransactions))
                {
                    currentFreeTransactions = 0;
                }

                if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Global, "totalNumberOfCoinsEarnedInFreeTransactions", out currentFreeCointsEarned))
                {
                    currentFreeCointsEarned = 0;
                }

                currentFreeTransactions++;
                currentFreeCointsEarned += offerData.Amount;

                UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Global, "totalNumberOfFreeTransactions", currentFreeTransactions);
                UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Global, "totalNumberOfCoinsEarnedInFreeTransactions", currentFreeCointsEarned);

                Dictionary<string, string> analyticsParameters = new Dictionary<string, string>();
                analyticsParameters.Add("CoinsEarned", offerData.Amount.ToString());
                analyticsParameters.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
                analyticsParameters.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
                analyticsParameters.Add("TotalNumberOfFreeTransactions", currentFreeTransactions.ToString());
                analyticsParameters.Add("TotalNumberOfCoinsEarnedInFreeTransactions", currentFreeCointsEarned.ToString());

                Analytics.instance.LogEvent("freeCoinTransactionPurchase", analyticsParameters);

                CoinsPopupManager.DisplayHasWatchVideo(offerData.Amount);
            }
            if (offerData.ErrorString.Length > 0)
            {
                ValbezoDebug.Log("AdsOfferwall: error = " + offerData.ErrorString);
            }
        }

        // The save runs once after all offers are credited, so the rewards are reported as spent
        // only after the new totals are saved.
        EUserSettingsResult result = UserSettingsSystem.Instance.Save();
        if (result == EUserSettingsResult.Ok)
        {
            Ads.Instance.SpendRewardCoins(list);
        }
    }
}
