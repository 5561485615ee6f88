/*
 * What the shop sells: a set of game items (GameItemList) for a price in game items (VirtualPrice,
 * e.g. dollars) or for real money through the store (InAppName), with tags read by the screens,
 * dependencies and promos. Entries without either price are only given (rewards, gifts).
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
	public class ShopEntry : DependentElement
	{
		private Dictionary<string, string> _tags;

		public event Action<string, Shop.EPurchaseResult> PurchaseCompleted;

		public string Name { get; private set; }
		public GameItemList GameItems { get; private set; }
		// null for in-apps and entries that are only given
		public VirtualPrice Price { get; private set; }
		public string InAppName { get; private set; }
		public PricePromo PricePromo { get; set; }
		public QuantityPromo QuantityPromo { get; set; }

		public ShopEntry(string name, GameItemList gameItems, VirtualPrice price, string inAppName, Dictionary<string, string> tags)
		{
			Name = name;
			GameItems = gameItems;
			Price = price;
			InAppName = inAppName;
			_tags = tags;
		}

		public bool IsShopInApp
		{
			get { return !string.IsNullOrEmpty(InAppName); }
		}

		public IEnumerable<string> Tags
		{
			get { return _tags.Keys; }
		}

		public bool HasTag(string tag)
		{
			return _tags.ContainsKey(tag);
		}

		// null when the entry has no such tag
		public string GetTagValue(string tag)
		{
			string value;
			_tags.TryGetValue(tag, out value);
			return value;
		}

		public int ItemCount
		{
			get { return GameItems.Items.Count; }
		}

		public GameItemInfoWithinShopEntry GetItemAt(int index)
		{
			return GameItems[GameItems.Items.ElementAt(index)];
		}

		// every item is a non-consumable the player already has: nothing left to get
		public bool NonConsumableAndOwned
		{
			get { return ItemCount > 0 && GameItems.Items.All(item => item.NonConsumableAndOwned); }
		}

		public bool IsNonConsumableOnly
		{
			get { return GameItems.IsNonConsumableOnly; }
		}

		// the entry's own dependencies, then those of its items once the entry is given (a pack
		// may hold a weapon and the upgrades that need it)
		public override bool DependenciesAreSatisfied(bool ignoreGameplayDependencies = false)
		{
			if (!base.DependenciesAreSatisfied(ignoreGameplayDependencies))
			{
				return false;
			}

			VirtualShopSave preview = new VirtualShopSave();
			GameItems.VirtuallyGive(preview, 1, QuantityPromo);
			return GameItems.DependenciesAreVirtuallySatisfied(preview);
		}

		// the price of count purchases, promo included
		public VirtualPrice GetPriceToPay(int count)
		{
			Dictionary<string, int> costs = new Dictionary<string, int>();
			foreach (string itemName in Price.Items)
			{
				int cost = Price.GetCostForItem(itemName);
				if (PricePromo != null && PricePromo.Activated)
				{
					cost = PricePromo.ApplyPromo(cost);
				}
				costs.Add(itemName, cost * count);
			}
			return new VirtualPrice(costs);
		}

		// in-apps are paid with real money: always true for them
		public bool PlayerHasEnoughMoney(int count = 1)
		{
			if (Price == null)
			{
				return true;
			}

			VirtualPrice toPay = GetPriceToPay(count);
			foreach (string itemName in toPay.Items)
			{
				GameItem owned = Shop.Instance.GetGameItem(itemName);
				if (owned == null || owned.OwnedCount < toPay.GetCostForItem(itemName))
				{
					return false;
				}
			}
			return true;
		}

		public bool CanBeBought
		{
			get
			{
				if (NonConsumableAndOwned || !DependenciesAreSatisfied())
				{
					return false;
				}
				if (IsShopInApp)
				{
					return Shop.Instance.Enabled && !Shop.Instance.Buying;
				}
				return Price != null && PlayerHasEnoughMoney();
			}
		}

		public string DisplayedPrice
		{
			get
			{
				if (IsShopInApp)
				{
					return Shop.Instance.GetInAppDisplayedPrice(InAppName);
				}
				if (Price == null)
				{
					return string.Empty;
				}
				return GetPriceToPay(1).GetCostForItem(Shop.Instance.MoneyName).ToString();
			}
		}

		// Game-money entries are paid and given at once. In-apps go to the store: true once the
		// purchase is under way; the store's answer comes through PurchaseCompleted.
		public bool Buy(int count = 1)
		{
			if (NonConsumableAndOwned || !DependenciesAreSatisfied())
			{
				ValbezoDebug.LogWarning("[Shop] " + Name + " cannot be bought: already owned or locked.");
				return false;
			}

			if (IsShopInApp)
			{
				return Shop.Instance.BuyInApp(this);
			}

			if (Price == null || !PlayerHasEnoughMoney(count))
			{
				ValbezoDebug.LogWarning("[Shop] " + Name + " cannot be bought: not for sale or not enough money.");
				return false;
			}

			VirtualPrice toPay = GetPriceToPay(count);
			foreach (string itemName in toPay.Items)
			{
				GameItem paidItem = Shop.Instance.GetGameItem(itemName);
				paidItem.SetOwnedCount(paidItem.OwnedCount - toPay.GetCostForItem(itemName));
			}

			bool given = GameItems.Give(count, QuantityPromo);
			ValbezoDebug.Log("[Shop] Bought " + count + " x " + Name + " for " + toPay.GetCostForItem(Shop.Instance.MoneyName) + " " + Shop.Instance.MoneyName + ".");
			OnPurchaseCompleted(given ? Shop.EPurchaseResult.Success : Shop.EPurchaseResult.ErrorPurchase);
			return given;
		}

		public bool Give(int count)
		{
			return GameItems.Give(count, QuantityPromo);
		}

		internal void OnPurchaseCompleted(Shop.EPurchaseResult result)
		{
			if (PurchaseCompleted != null)
			{
				PurchaseCompleted(IsShopInApp ? InAppName : Name, result);
			}
		}
	}
}
