/*
 * Receives messages from the Java offerwall plugin on a persistent GameObject and relays them to
 * delegates that TapjoyAndroid stores in static fields. Coin results and errors go to the single
 * pending coin-check delegate, which is cleared after one use. The pending offerwall delegate
 * fires when the app returns from pause.
 */
using UnityEngine;

public class ValbezoTapjoyAndroidManager : MonoBehaviour
{    
    /// <summary>
    /// Static so the provider can set it without holding this component; there is one pending
    /// caller at a time, and each new request replaces it.
    /// </summary>
    public static System.Action<bool> _callbackToCheckCoins = null;
    public static System.Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
    public static Valbezo.TapjoyAndroid _driver = null;
    
    //--------------------------------------
    //--------------------------------------
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        ValbezoDebug.Log("OnOfferwallCoinsReceived("+sSDKAndAmount+")");
        int amount = 0;
        char[] separator = { '/' };
        // Expects "sdk/amount". For example, "wall/25" gives sdk wall and amount 25; a non-numeric
        // amount leaves 0, because TryParse writes 0 on failure.
        string[] parts = sSDKAndAmount.Split(separator);
        string sdk = parts[0];
           
        int.TryParse(parts[1], out amount);
        
        if(_currentOfferwallCoinsReceived != null)
        {            
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(amount, string.Empty, _driver, sdk));
            // One-shot: a later message without a new request is logged as having no listener.
            _currentOfferwallCoinsReceived = null;
        }
        else
        {
            ValbezoDebug.LogError("OnOfferwallCoinsReceived: no listener");
        }
    }

    public void OnOfferwallCoinsError(string sError)
    {
        ValbezoDebug.Log("OnOfferwallCoinsError("+sError+")");
        
        if(_currentOfferwallCoinsReceived != null)
        {            
            // An error is reported as a zero amount carrying the error text and an empty sdk name.
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }
    
    void OnApplicationPause( bool bPause ){
        // Resuming the app (bPause false) is taken as the offerwall having closed; the delegate
        // always receives true and is then cleared.
        if(!bPause && _callbackToCheckCoins != null){
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
