/*
 * Singleton that, on return from a game, fires ShowBrandBoostItem only when two conditions hold:
 * the save records the upgrade tutorial as finished, and no interstitial is about to show.
 * ShouldDisplayOffer is a flag that resets when read.
 */
using System;
using Valbezo;
using Valbezo.Utils;
using UnityEngine;

public class GiftItemManager : MonoBehaviour
{
    #region singleton
    private static GiftItemManager _instance = null;
    public static GiftItemManager Instance { get { return _instance; } }

    void Awake () {
        if(_instance != null) {
            ValbezoDebug.LogError("There is multiple instance of the GiftItem Manager!!!!");
        }
        _instance = this;
        HasFinishTuto();
    }
    #endregion

    #region scope functions
    private bool _tutoHasEnded = false;

    /// <summary>
    /// Reading resets the flag, so each true value is reported only once.
    /// </summary>
    public bool ShouldDisplayOffer {
        get {

            bool temp = _shouldDisplayOffer;
            _shouldDisplayOffer = false;
            return temp;
        }
    }
  
    public System.Action ShowBrandBoostItem;
    private bool _shouldDisplayOffer = false;
    

    /// <summary>
    /// Reads the save only until the tutorial is seen as finished. After that, _tutoHasEnded stays
    /// true.
    /// </summary>
    void CheckEndedTuto () {
        if(!_tutoHasEnded) {
            HasFinishTuto();
        }
    }
    bool HasFinishTuto () {
        bool temp;
        if (UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.SAVE, "hasFinishTutoUpgrade", out temp)) {
            if(temp) {
                _tutoHasEnded = true;

                return true;
            }
        }
       

        return false;
    }

    
    

    public void BackFromInGame () {
        ValbezoDebug.Log("[GiftItem] Back from in game");

        CheckEndedTuto();

        //if an interstitial is going to be displayed, it doesn't show BrandBoosteritem
        if (_tutoHasEnded && !InterstitialManager.Instance.WillDisplayInterstitial && ShowBrandBoostItem != null)
        {
            ShowBrandBoostItem();
        }
        
    }

    #endregion
}
