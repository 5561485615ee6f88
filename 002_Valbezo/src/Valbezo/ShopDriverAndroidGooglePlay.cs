/*
 * Routes store calls to a Java billing plugin through JNI. The constructor creates a GameObject
 * named "ShopBridgeAndroid" with the bridge component and fetches the plugin's singleton.
 * Initialize passes that same name to the plugin's init, so the two strings must stay equal.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class ShopDriverAndroidGooglePlay : ShopDriver
	{
		private AndroidJavaObject _googleInAppBillingPlugin;
	 	private global::ShopBridgeAndroid _bridge;
	    public ShopDriverAndroidGooglePlay()
	    {
			GameObject callBackObject = new GameObject("ShopBridgeAndroid");
	        _bridge = callBackObject.AddComponent<global::ShopBridgeAndroid>();

			using (AndroidJavaClass cls_googleInapp = new AndroidJavaClass("com.valbezo.googleinappbilling.GoogleInAppBillingPlugin"))
			{
				_googleInAppBillingPlugin = cls_googleInapp.CallStatic<AndroidJavaObject>("instance");
			}
	   	}
	    public bool Initialize(System.Action<string> callBackOneItem)
	    {
			ValbezoDebug.Log("[Shop] Google Play. JNI call init");
			bool status = _googleInAppBillingPlugin.Call<bool>("init", "ShopBridgeAndroid");
            return status;
	    }

		public string GetItemPriceAsString(string inAppName)
		{
			string itemPriceAsString = string.Empty;

			if(_googleInAppBillingPlugin != null)
			{
				ValbezoDebug.Log("[GoogleInAppBilling] JNI call getItemPriceAsString");
				itemPriceAsString = _googleInAppBillingPlugin.Call<string>("getItemPriceAsString", inAppName);
			}

			return itemPriceAsString;
		}


	    /// <summary>
	    /// The callback is not used here. The returned status only says whether the plugin accepted
	    /// the buyItem call, and it is false when no plugin instance exists.
	    /// </summary>
	    public bool BuyItem(string inAppName, Action<string, Shop.EPurchaseResult> callBack) 
	    {
			bool status = false;

			if(_googleInAppBillingPlugin != null)
			{
				ValbezoDebug.Log("[GoogleInAppBilling] JNI call buyItem");
				status = _googleInAppBillingPlugin.Call<bool>("buyItem", inAppName);
			}

            return status;
	    }
	    /// <summary>
	    /// Only logs an error; neither callback is called, and CanRestoreItems reports false.
	    /// </summary>
	    public void RestoreItems(Action<string> callBackOneItem, Action callBackFinished) 
	    {
			ValbezoDebug.LogError("[ShopAndroid] restore items not implemented");
	    }

        public bool CanRestoreItems{get{return false;}}
    }
}
