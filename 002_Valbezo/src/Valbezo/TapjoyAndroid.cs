/*
 * Implements the offer provider interface on Android by calling a Java plugin singleton and
 * routing its replies through a persistent receiver GameObject. Requests that expect a reply store
 * their delegate in the receiver's static fields before the Java call, so the receiver can answer
 * them later. Showing the offerwall is answered when the app resumes, and checking coins is
 * answered when the plugin reports coins or an error. Without a Java instance, calls that would
 * wait on Java do nothing and their callbacks never run.
 */
using System;
using UnityEngine;

namespace Valbezo
{	
	//---------------------------------
	// TapjoyAndroid
	//---------------------------------
	public class TapjoyAndroid : IAdsOfferProvider
	{
		AndroidJavaObject _javaInstance = null;
        
        private GameObject _gameObject = null;
        
		//---------------------------------
		// Constructor
		//---------------------------------
		public TapjoyAndroid()
		{
			using(AndroidJavaClass javaClass = new AndroidJavaClass("com.valbezo.tapjoy.TapjoyPlugin"))
			{
				// Only the class handle is disposed; the instance is kept for later calls.
				_javaInstance = javaClass.CallStatic<AndroidJavaObject>("instance");
			}
            
            _gameObject = new GameObject(_gameObjectName);
            _gameObject.AddComponent<ValbezoTapjoyAndroidManager>();
            GameObject.DontDestroyOnLoad(_gameObject);
            
            // The static back reference lets the receiver tag each OfferData with this provider;
            // constructing another instance replaces it.
            ValbezoTapjoyAndroidManager._driver = this;
		}
		
		//---------------------------------
		// Initialize
		//---------------------------------
        private static string _gameObjectName = "ValbezoTapjoyAndroidManager";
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
                // Stored before the Java call so the app resume that follows closing the offerwall
                // finds it.
                ValbezoTapjoyAndroidManager._callbackToCheckCoins = completionAction;
				_javaInstance.Call("showOfferwall");
			}
		}

		//---------------------------------
		//---------------------------------
        public void ShowOffer(Action<Boolean> completionAction)
		{
			// Offers are shown only through the offerwall, which matches the wall type returned by
			// GetFeatures.
			ShowOfferwall(completionAction);
		}
		//---------------------------------
		//---------------------------------
        public void CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			if(_javaInstance != null)
			{
				ValbezoDebug.Log("[Tapjoy] JNI call CheckOfferwallCoins");
                // Replaces any coin check still pending; only the latest caller receives the
                // plugin's answer.
                ValbezoTapjoyAndroidManager._currentOfferwallCoinsReceived = completionAction;
				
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
				// Sent in the same slash format the receiver parses; for example, context shop and
				// amount 50 become "shop/50".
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
			
			// Without a plugin this still reports an offer as available.
			return true;
		}
		
		//---------------------------------
		//---------------------------------
		public void CacheOffer(Action<bool> completionAction)
		{
			if(completionAction != null)
			{
				// No Java call is made; caching is reported as done straight away.
				completionAction(true);
			}
		}

		//---------------------------------
		//---------------------------------
        public ERewardedAdsType GetFeatures()
        {
            // Tells callers this provider offers only an offerwall, not individual rewarded ads.
            return ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
        }
	}
}
