/*
 * Receives the messages of the Java in-app billing plug-in (UnitySendMessage to the GameObject
 * "ShopBridgeAndroid" made by ShopDriverAndroidGooglePlay) and forwards them to the shop. Each
 * message carries the in-app's product id.
 */
using UnityEngine;
using Valbezo;

public class ShopBridgeAndroid : MonoBehaviour
{
	void Awake()
	{
		// the shop lives as long as the game: so does its store's answers' receiver
		DontDestroyOnLoad(gameObject);
	}

	public void OnPurchaseSucceeded(string inAppName)
	{
		ValbezoDebug.Log("[ShopBridgeAndroid] OnPurchaseSucceeded(" + inAppName + ")");
		Shop.Instance.PurchaseAnswered(inAppName, Shop.EPurchaseResult.Success);
	}

	// bought before on this account: given again
	public void OnPurchaseAlreadyOwned(string inAppName)
	{
		ValbezoDebug.Log("[ShopBridgeAndroid] OnPurchaseAlreadyOwned(" + inAppName + ")");
		Shop.Instance.PurchaseAnswered(inAppName, Shop.EPurchaseResult.SuccessAccountAgain);
	}

	public void OnPurchaseCanceled(string inAppName)
	{
		ValbezoDebug.Log("[ShopBridgeAndroid] OnPurchaseCanceled(" + inAppName + ")");
		Shop.Instance.PurchaseAnswered(inAppName, Shop.EPurchaseResult.Cancel);
	}

	public void OnPurchaseFailed(string inAppName)
	{
		ValbezoDebug.Log("[ShopBridgeAndroid] OnPurchaseFailed(" + inAppName + ")");
		Shop.Instance.PurchaseAnswered(inAppName, Shop.EPurchaseResult.ErrorPurchase);
	}

	// an in-app the account owns, listed by the plug-in once initialized
	public void OnItemOwned(string inAppName)
	{
		ValbezoDebug.Log("[ShopBridgeAndroid] OnItemOwned(" + inAppName + ")");
		Shop.Instance.InAppOwned(inAppName);
	}
}
