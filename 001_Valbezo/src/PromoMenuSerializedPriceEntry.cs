using UnityEngine;
using Valbezo;

public class PromoMenuSerializedPriceEntry : SerializedPriceEntry
{
	protected override void ExtraBuyButtonClick()
	{
		// For analytics when the purchase is made and the window is exit quickly
		if(ShopEntry.IsShopInApp)
		{
			CoinsPopupManager.DisplayShopBuyingPopup(ShopEntry);
		}

		var parentComponent = GetComponentInParent<PromoMenuScreen>();
		parentComponent.OnPurchaseHasBeenMadeWithinMenu();
	}
}
