/*
 * Initialises its AirSupportItemBFF children once. Each time the panel is switched to, it shows
 * the back button only in game and the bottom banner otherwise. It also refreshes every item and
 * shows the watch-video panel only when a free-airdrop rewarded ad is available.
 */
using ValbezoDispatcher;
using UnityEngine;

public class AirSupportPanelBFF : MonoBehaviour
{
    public UIButton backButton;
    private bool _hasBeenInitiliazed;
    [SerializeField]
    private UIPanel _watchVideoPanel;

    void onSwitchMiddle()
    {
        Init();

        if (ValbezoGame.IsInGame())
        {
            backButton.gameObject.SetActive(true);
        }
        else
        {
            backButton.gameObject.SetActive(false);
            NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        }

        var allAirSupports = GetComponentsInChildren<AirSupportItemBFF>();

        foreach (var airSupport in allAirSupports)
        {
            airSupport.Refresh();
        }

        if (_watchVideoPanel == null)
        {
            ValbezoDebug.LogError("[AirSupportPanel] _watchVideoPanel is null!");
        }

        _watchVideoPanel.gameObject.SetActive(Valbezo.Ads.Instance.IsRewardedAdsAvailable(Valbezo.ERewardedAdsType.E_VALBEZO_REWARDED_FREE_SUPPORT_AIRDROP));
        ValbezoDebug.Log("[AirSupportPanelBFF] Watch video panel will be " + (Valbezo.Ads.Instance.IsRewardedAdsAvailable(Valbezo.ERewardedAdsType.E_VALBEZO_REWARDED_FREE_SUPPORT_AIRDROP) ? "shown" : "hidden"));
    }

    public void Init()
    {
        // The guard makes repeated onSwitchMiddle calls skip child Init, which would re-find
        // widgets and refresh again.
        if (_hasBeenInitiliazed)
        {
            return;
        }

        var allAirSupports = GetComponentsInChildren<AirSupportItemBFF>();

        foreach (var airSupport in allAirSupports)
        {
            airSupport.Init();
        }

        _hasBeenInitiliazed = true;
    }
}
