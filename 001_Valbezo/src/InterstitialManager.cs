/*
 * Singleton that decides, after each return from a game, whether to show an interstitial ad. An ad
 * shows only once the save records the tutorial as finished, and only on even mission counts.
 * BackFromInGame checks (and may show) before incrementing the counter, so eligible returns
 * alternate between ad and no ad. When the tutorial is done but the count is odd, the top banner
 * envelope moves instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Valbezo;
using Valbezo.Utils;

/// <summary>
/// Serializable menu-transition and ad-counting settings, edited through the inspector list below.
/// </summary>
[Serializable]
public class InterstitialCondition {
    public UIPanel sourceMenu;
    public UIPanel destinationMenu;
    public int countMenuBetweenAds;
    public bool seeingTheMenuResetTheCounter;
    public string interstitialName = string.Empty;
}

public class InterstitialManager : MonoBehaviour
{
    #region singleton
    private static InterstitialManager _instance = null;
    private bool _willDisplayInterstitial = false;
    public bool WillDisplayInterstitial { get { return _willDisplayInterstitial; } }
    public static InterstitialManager Instance { get { return _instance; } }

    [SerializeField]
    private const float DelayBetweenAds = 300;    

    void Awake () {
        if(_instance != null) {
            ValbezoDebug.LogError("There is multiple instance of the Interstitial Manager!!!!");
        }

        _instance = this;

        HasFinishTuto();
    }
    #endregion


    #region scope functions


    [SerializeField]
    private List<InterstitialCondition> _interstitialAdsConditions = new List<InterstitialCondition>();

    /// <summary>
    /// Starts at 1, so the first return after start has an odd count. CheckEndedTuto resets it when
    /// the tutorial's end is first detected.
    /// </summary>
    private int _missionCount = 1;
    private bool _tutoHasEnded = false;
   

    private void ShowInterstitial () {
        CheckEndedTuto();
        _willDisplayInterstitial = false;
        if (_tutoHasEnded && CheckMissionPair())
        {

            ValbezoDebug.Log("[Ads] Show interstitial after end tuto and for pair missions");
            _willDisplayInterstitial = true;
            // The callback clears the Android back handler and, if showing failed, caches another
            // interstitial.
            Ads.Instance.ShowInterstitial(string.Empty, (res) => {

                NavigationManager.Instance.BackNavigationAndroidHandler = null;

                if (!res) {
                    Ads.Instance.CacheInterstitial(string.Empty, null);
                }
            });

        }
        else if (!_tutoHasEnded)
        {
            ValbezoDebug.Log("[Ads] Not the end of tuto");
        }
        else if (!CheckMissionPair())
        {
            ValbezoDebug.Log("[Ads] Mission is not pair");
            //if ad is not display the Token Envelope is Move
            if (TopBannerScreenEvents.Instance != null)
            {
                TopBannerScreenEvents.Instance.MoveEnvelope();
            }            
        }        
    }

    bool CheckMissionPair()
    {
        return _missionCount%2==0;
    }

    void CheckEndedTuto () {
        // This only triggers when the tutorial finishes after Awake, because Awake's HasFinishTuto
        // already sets _tutoHasEnded for an earlier finish. Example: a count of 7 at detection
        // becomes 3, so this return shows no ad; the count then becomes 4, and the next return
        // shows one.
        if (!_tutoHasEnded && HasFinishTuto ()) {            
            _missionCount = 3; //the next mission after the end of tuto gets _missionCount%2==0 and can play an ad
        }
    }
    /// <summary>
    /// Sets _tutoHasEnded as a side effect. A missing or false save value leaves it unchanged.
    /// </summary>
    bool HasFinishTuto () {
        bool temp;
        if (UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.SAVE, "hasFinishTuto3", out temp)) {
            if(temp) {
                _tutoHasEnded = true;
                return true;
            }
        }
        return false;
    }

    public void BackFromInGame () {
        ValbezoDebug.Log("[Ads] Back from in game");

        ShowInterstitial();
        _missionCount++;

    }

    #endregion
}
