/*
 * Receives messages from the Java token-ads plugin on a persistent GameObject and relays them to
 * delegates that TokenAdsAndroid stores in static fields. The coin-check delegate answers one coin
 * result or error and is then cleared. The offerwall delegate answers once when the app comes back
 * from pause.
 */
using UnityEngine;

public class ValbezoTokenAdsAndroidManager : MonoBehaviour
{    
    /// <summary>
    /// Static so the provider can register callbacks without holding this component; each new
    /// request overwrites the previous one.
    /// </summary>
    public static System.Action<bool> _callbackToCheckCoins = null;
    public static System.Action<Valbezo.OfferData> _currentOfferwallCoinsReceived = null;
    public static Valbezo.TokenAdsAndroid _driver = null;
    
    //--------------------------------------
    //--------------------------------------
    public void OnOfferwallCoinsReceived(string sSDKAndAmount)
    {
        ValbezoDebug.Log("OnOfferwallCoinsReceived("+sSDKAndAmount+")");
        int amount = 0;
        char[] separator = { '/' };
        // Input format is "sdk/amount". For example, "tokens/40" yields sdk tokens and amount 40;
        // if the amount is not numeric, TryParse leaves it at 0.
        string[] parts = sSDKAndAmount.Split(separator);
        string sdk = parts[0];
           
        int.TryParse(parts[1], out amount);
        
        if(_currentOfferwallCoinsReceived != null)
        {            
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(amount, string.Empty, _driver, sdk));
            // Cleared after one use, so a later unsolicited message hits the no-listener branch.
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
            // Errors reach the caller as a zero amount with the error text and no sdk name.
            _currentOfferwallCoinsReceived(new Valbezo.OfferData(0, sError, _driver, string.Empty));
            _currentOfferwallCoinsReceived = null;
        }
    }
    
    void OnApplicationPause( bool bPause ){
        // Coming back from pause (bPause false) is treated as the offerwall having closed; the
        // delegate is called with true and then cleared.
        if(!bPause && _callbackToCheckCoins != null){
            _callbackToCheckCoins(true);
            _callbackToCheckCoins = null;
        }
    }
}
