/*
 * The price tag and buy button of one shop entry on a screen: shows the entry's price and, on
 * "OnBuyButtonClick", buys Quantity of it. Without enough game money, needNewCoinsPopup is raised
 * (price to pay, missing amount) so that the game can offer coins. Subclasses add what follows a
 * purchase in ExtraBuyButtonClick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

/// <summary>
/// A lazily resolved shop entry is cached by name. Setting ShopEntry, ShopEntryName or Quantity
/// refreshes the label through ReInit. A buy click first checks the virtual price and, if short,
/// reports the shortfall per item instead of buying. Otherwise it buys, runs the subclass hook on
/// success and refreshes the label.
/// </summary>
public class SerializedPriceEntry : MonoBehaviour
{
	public static event Action<VirtualPrice, VirtualPrice> needNewCoinsPopup;

	[SerializeField]
	private string _shopEntryName = string.Empty;
	[SerializeField]
	private int _quantity = 1;
	[SerializeField]
	private UILabel _priceLabel = null;

	private ShopEntry _shopEntry;

	public ShopEntry ShopEntry
	{
		get
		{
			// Only a found entry is cached; if the lookup gives null, the next read looks it up
			// again.
			if (_shopEntry == null && !string.IsNullOrEmpty(_shopEntryName))
			{
				_shopEntry = Shop.Instance.GetShopEntry(_shopEntryName);
			}
			return _shopEntry;
		}
		set
		{
			_shopEntry = value;
			_shopEntryName = (value != null) ? value.Name : string.Empty;
			ReInit();
		}
	}

	public string ShopEntryName
	{
		get { return _shopEntryName; }
		set
		{
			_shopEntryName = value;
			// Clearing the cache forces the lookup under the new name.
			_shopEntry = null;
			if (ShopEntry == null)
			{
				ValbezoDebug.LogError("[SerializedPriceEntry] No shop entry named " + value);
			}
			ReInit();
		}
	}

	public int Quantity
	{
		get { return _quantity; }
		set
		{
			_quantity = value;
			ReInit();
		}
	}

	protected void Start()
	{
		ReInit();
	}

	public void ReInit()
	{
		ShopEntry entry = ShopEntry;
		if (_priceLabel == null || entry == null)
		{
			return;
		}
		// In-app entries, or ones without a virtual price, show the entry's own price text. Others
		// show the amount of the shop's money for Quantity items.
		if (entry.IsShopInApp || entry.Price == null)
		{
			_priceLabel.text = entry.DisplayedPrice;
		}
		else
		{
			_priceLabel.text = entry.GetPriceToPay(_quantity).GetCostForItem(Shop.Instance.MoneyName).ToString();
		}
	}

	protected virtual void ExtraBuyButtonClick()
	{
	}

	protected void OnBuyButtonClick()
	{
		ShopEntry entry = ShopEntry;
		if (entry == null)
		{
			ValbezoDebug.LogError("[SerializedPriceEntry] " + name + " has no shop entry to buy.");
			return;
		}

		// Only virtual-priced entries are checked here; in-app entries go straight to Buy.
		if (!entry.IsShopInApp && entry.Price != null && !entry.PlayerHasEnoughMoney(_quantity))
		{
			ValbezoDebug.Log("[SerializedPriceEntry] Not enough money for " + _quantity + " x " + entry.Name);
			if (needNewCoinsPopup != null)
			{
				VirtualPrice toPay = entry.GetPriceToPay(_quantity);
				Dictionary<string, int> missing = new Dictionary<string, int>();
				foreach (string itemName in toPay.Items)
				{
					GameItem owned = Shop.Instance.GetGameItem(itemName);
					// For a price of 150 coins with 100 owned, lacking is 50. With 200 owned it is
					// negative, and the item is left out.
					int lacking = toPay.GetCostForItem(itemName) - ((owned != null) ? owned.OwnedCount : 0);
					if (lacking > 0)
					{
						missing.Add(itemName, lacking);
					}
				}
				// First the whole price for Quantity, then only the items still short.
				needNewCoinsPopup(toPay, new VirtualPrice(missing));
			}
			return;
		}

		// The subclass hook runs only when Buy reports success; the label is refreshed either way.
		if (entry.Buy(_quantity))
		{
			ExtraBuyButtonClick();
		}
		ReInit();
	}
}
