/*
 * Implements the offer provider interface on Android for the token-ads Java plugin and routes its
 * replies through a persistent receiver GameObject. Each call that awaits a reply first stores its
 * delegate in the receiver's static fields and then calls Java. The offerwall callback is answered
 * on app resume, and the coin-check callback when the plugin reports coins or an error. If the
 * Java instance is missing, those calls do nothing and their callbacks are never invoked.
 */
using System;
using UnityEngine;

namespace Valbezo
{	
	//---------------------------------
	// TokenAdsAndroid
	//---------------------------------
	public class TokenAdsAndroid : IAdsOfferProvider
	{
		AndroidJavaObject _javaInstance = null;
        
        private GameObject _gameObject = null;
        
		//---------------------------------
		// Constructor
		//---------------------------------
		public TokenAdsAndroid()
		{
			using(AndroidJavaClass javaClass = new AndroidJavaClass("com.valbezo.tokenads.TokenAdsPlugin"))
			{
				// The class handle is disposed when the using block ends; the returned instance is
				// kept for all later calls.
				_javaInstance = javaClass.CallStatic<AndroidJavaObject>("instance");
			}
            
            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoTokenAdsAndroidManager>();
            GameObject.DontDestroyOnLoad(_gameObject);
            
            // The receiver attaches this back reference to every OfferData it builds; a newer
            // instance overwrites it.
            ValbezoTokenAdsAndroidManager._driver = this;
		}
		
		//---------------------------------
		// Initialize
		//---------------------------------
        private static string _gameObjectName = "ValbezoTokenAdsAndroidManager";
		public void Initialize()
		{
			if(_javaInstance != null)
			{
				_javaInstance.Call("initialize");
			}
		}
		
		//---------------------------------
		//---------------------------------
        public void ShowOfferwall(Action<bool> completionAction)
		{
			if(_javaInstance != null)
			{
				ValbezoDebug.Log("[Tapjoy] JNI call ShowOfferwall");
                // Registered before the Java call so it is in place when the app resumes after the
                // offerwall closes.
                ValbezoTokenAdsAndroidManager._callbackToCheckCoins = completionAction;
				_javaInstance.Call("showOfferwall");
			}
		}

		//---------------------------------
		//---------------------------------
        public void ShowOffer(Action<Boolean> completionAction)
		{
			// Offers go through the offerwall only, consistent with GetFeatures.
			ShowOfferwall(completionAction);
		}
		//---------------------------------
		//---------------------------------
        public void CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			if(_javaInstance != null)
			{
				ValbezoDebug.Log("[Tapjoy] JNI call CheckOfferwallCoins");
                // Overwrites any unanswered coin check, so only the most recent caller is
                // answered.
                ValbezoTokenAdsAndroidManager._currentOfferwallCoinsReceived = completionAction;
				
				_javaInstance.Call("checkOfferwallCoins");
			}
		}

		//---------------------------------
		//---------------------------------
		public void SpendCoins(string context, int amount)
		{
			if(_javaInstance != null)
			{
				ValbezoDebug.Log("[Tapjoy] JNI call SpendCoins");
				// Uses the slash format the receiver also parses; for example, context bonus and
				// amount 10 become "bonus/10".
				_javaInstance.Call("spendCoins", context + "/" + amount);
			}
		}

		//---------------------------------
		//---------------------------------
		public bool IsOfferAvailable()
		{			
			if(_javaInstance != null)
			{
				ValbezoDebug.Log("[Tapjoy] JNI call IsOfferAvailable");
				return _javaInstance.Call<bool>("isOfferAvailable");
			}
			
			// With no plugin this returns true, reporting an offer as available.
			return true;
		}
		
		//---------------------------------
		//---------------------------------
		public void CacheOffer(Action<bool> completionAction)
		{
			if(completionAction != null)
			{
				// Answers true immediately without calling Java.
				completionAction(true);
			}
		}

		//---------------------------------
		//---------------------------------
        public ERewardedAdsType GetFeatures()
        {
            // Reports that this provider supports only the offerwall type.
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
        }
	}
}
