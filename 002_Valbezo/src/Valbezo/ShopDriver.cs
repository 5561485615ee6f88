/*
 * Purchase contract keyed by in-app name. Initialize and BuyItem return bools, and buying reports
 * an EPurchaseResult through a callback. Restoring takes one callback with a string and another
 * with no arguments.
 */
using UnityEngine;
using EPurchaseResult = Valbezo.Shop.EPurchaseResult;

namespace Valbezo
{
	public interface ShopDriver
	{
		bool Initialize(System.Action<string> callBackOneItem);
		bool CanRestoreItems{ get; }
		bool BuyItem (string inAppName, System.Action<string,EPurchaseResult> callBack);
		string GetItemPriceAsString(string inAppName);
		
		void RestoreItems(System.Action<string> callBackOneItem,System.Action callBackFinished);
	}
}
