/*
 * The shop: the catalogue of game items and shop entries (read from Resources/Shop/Catalogue, a
 * JSON file), the in-game money (the game item named MoneyName) and the in-app purchases.
 * Ownership and money are game items saved in the Shop dictionary of the save.
 * Real-money purchases go to Google Play's billing (ShopDriverAndroidGooglePlay), whose plug-in
 * exists only on Android devices; when the store does not take a purchase, the shop answers it
 * as not bought.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using MiniJSON;
using UnityEngine;

namespace Valbezo
{
	/// <summary>
	/// One lazily created instance holds the whole shop. The driver is made in the constructor, and
	/// the catalogue is read once, on the first access to Instance.
	/// </summary>
	public class Shop
	{
		// The scripts name the results in three ways; names that mean the same are one value.
		public enum EPurchaseResult
		{
			Success,
			SuccessAccountAgain,
			Cancel,
			ErrorAlreadyBoughtToday,
			ErrorCatalog,
			ErrorPurchase,
			/// <summary>
			/// Counts as a success in PurchaseAnswered, as SuccessAccountAgain does.
			/// FAIL_ALREADY_HAVE_PRODUCT has no alias and gives nothing.
			/// </summary>
			SUCCESS_NO_VALIDATION,
			FAIL_ALREADY_HAVE_PRODUCT,

			SUCCESS = Success,
			E_PURCHASE_SUCCESS = Success,
			FAIL_CANCELED = Cancel,
			FAIL_ALREADY_BOUGHT_TODAY = ErrorAlreadyBoughtToday,
			FAIL_SHOP_ERROR = ErrorPurchase,
			E_PURCHASE_ERROR = ErrorPurchase,
			/// <summary>
			/// Aliases share one value, so ToString on a result may print any of its names. A log
			/// can show FAILED where ErrorPurchase was passed.
			/// </summary>
			FAILED = ErrorPurchase
		}

		/// <summary>
		/// A path under a Resources folder, without the file extension, as Resources.Load expects.
		/// </summary>
		private const string CATALOGUE_RESOURCE = "Shop/Catalogue";
		// a store answers after a while: the screens waiting for the answer are listening by then
		private const float NOT_BOUGHT_ANSWER_DELAY = 0.5f;

		private static Shop _instance;

		private Dictionary<string, GameItem> _gameItems = new Dictionary<string, GameItem>();
		/// <summary>
		/// Holds the same entries as _shopEntries, keyed by entry name. The list keeps catalogue
		/// order, which decides which entry GetShopInApp finds first.
		/// </summary>
		private Dictionary<string, ShopEntry> _shopEntriesByName = new Dictionary<string, ShopEntry>();
		private List<ShopEntry> _shopEntries = new List<ShopEntry>();
		private ShopDriver _driver;
		/// <summary>
		/// The in-app entry whose store answer is awaited. It is set together with Buying and
		/// cleared when that answer arrives.
		/// </summary>
		private ShopEntry _pendingInApp;

		public event Action<int> moneyHasChangedEvent;
		public event Action shopHasBeenLoaded;

		public static Shop Instance
		{
			get
			{
				if (_instance == null)
				{
					// _instance is set before LoadCatalogue runs. Any Shop.Instance call made
					// while the catalogue loads therefore gets this partly loaded shop instead of
					// building a second one.
					_instance = new Shop();
					_instance.LoadCatalogue();
				}
				return _instance;
			}
		}

		public string MoneyName { get; private set; }
		public bool Buying { get; private set; }

		/// <summary>
		/// Only checks that a driver object exists, not that its Initialize ran.
		/// </summary>
		public bool Enabled
		{
			get { return _driver != null; }
		}

		public bool InAppsCanBeRestored
		{
			get { return _driver != null && _driver.CanRestoreItems; }
		}

		public int CurrentMoney
		{
			get
			{
				// With no catalogue, MoneyName stays empty, the lookup finds nothing and the money
				// reads 0.
				GameItem money = GetGameItem(MoneyName);
				return money != null ? money.OwnedCount : 0;
			}
		}

		private Shop()
		{
			MoneyName = string.Empty;
			// The driver is built on every platform, but Initialize runs only on Android.
			// InAppOwned then receives each in-app the store reports as owned.
			_driver = new ShopDriverAndroidGooglePlay();
			if (Application.platform == RuntimePlatform.Android)
			{
				ValbezoDebug.Log("[Shop] Store initialized: " + _driver.Initialize(InAppOwned));
			}
			else
			{
				ValbezoDebug.LogWarning("[Shop] No billing plug-in on " + Application.platform + ": in-app purchases are answered as not bought.");
			}
		}

		public GameItem GetGameItem(string name)
		{
			GameItem item;
			_gameItems.TryGetValue(name, out item);
			return item;
		}

		public ShopEntry GetShopEntry(string name)
		{
			ShopEntry entry;
			_shopEntriesByName.TryGetValue(name, out entry);
			return entry;
		}

		public ShopEntry GetShopItem(string name)
		{
			return GetShopEntry(name);
		}

		public ShopEntry GetShopInApp(string inAppName)
		{
			// A linear search in catalogue order: the first entry with this in-app name wins, and
			// the result is null when none has it.
			return _shopEntries.FirstOrDefault(entry => entry.IsShopInApp && entry.InAppName == inAppName);
		}

		public IEnumerable<ShopEntry> GetShopEntriesWithTag(string tag)
		{
			// Deferred: the filter runs again at each enumeration, on the entries present at that
			// time.
			return _shopEntries.Where(entry => entry.HasTag(tag));
		}

		public void RestoreNonConsumable()
		{
			if (!InAppsCanBeRestored)
			{
				ValbezoDebug.LogWarning("[Shop] The store cannot restore purchases.");
				return;
			}
			// Each restored in-app goes through InAppOwned; the completion callback only logs.
			_driver.RestoreItems(InAppOwned, delegate()
			{
				ValbezoDebug.Log("[Shop] Restore finished.");
			});
		}

		internal string GetInAppDisplayedPrice(string inAppName)
		{
			return _driver != null ? _driver.GetItemPriceAsString(inAppName) : string.Empty;
		}

		internal bool BuyInApp(ShopEntry entry)
		{
			if (!Enabled || Buying)
			{
				ValbezoDebug.LogWarning("[Shop] " + entry.InAppName + " cannot be bought now: no store or a purchase is under way.");
				return false;
			}

			// Buying and _pendingInApp are set before BuyItem. An answer that the driver delivers
			// during BuyItem itself then still finds the pending entry and ends the purchase.
			Buying = true;
			_pendingInApp = entry;
			ValbezoDebug.Log("[Shop] Asking the store for " + entry.InAppName);
			// When the store refuses, the ErrorPurchase answer is posted after
			// NOT_BOUGHT_ANSWER_DELAY and this method still returns true. Callers learn the
			// outcome only through PurchaseCompleted.
			if (!_driver.BuyItem(entry.InAppName, PurchaseAnswered))
			{
				ValbezoDebug.LogWarning("[Shop] The store did not take the purchase of " + entry.InAppName + ": not bought.");
				ValbezoPostMessage.PostMessage(NOT_BOUGHT_ANSWER_DELAY, delegate()
				{
					PurchaseAnswered(entry.InAppName, EPurchaseResult.ErrorPurchase);
				});
			}
			return true;
		}

		// the store's answer to a purchase (from the driver or from ShopBridgeAndroid)
		internal void PurchaseAnswered(string inAppName, EPurchaseResult result)
		{
			ShopEntry entry = GetShopInApp(inAppName);
			// Only the answer for the pending entry ends the purchase; an answer for any other
			// in-app leaves Buying unchanged.
			if (_pendingInApp == entry)
			{
				_pendingInApp = null;
				Buying = false;
			}
			if (entry == null)
			{
				ValbezoDebug.LogError("[Shop] The store answered " + result + " for the unknown in-app " + inAppName);
				return;
			}

			ValbezoDebug.Log("[Shop] The store answered " + result + " for " + inAppName);
			// The three success names give one unit of the entry's items. Every other result gives
			// nothing, but listeners are told either way.
			if (result == EPurchaseResult.Success || result == EPurchaseResult.SuccessAccountAgain || result == EPurchaseResult.SUCCESS_NO_VALIDATION)
			{
				entry.Give(1);
			}
			entry.OnPurchaseCompleted(result);
		}

		// an in-app the store says the player owns (restore, start-up): non-consumables are given back
		internal void InAppOwned(string inAppName)
		{
			ShopEntry entry = GetShopInApp(inAppName);
			if (entry == null)
			{
				ValbezoDebug.LogWarning("[Shop] The store restored the unknown in-app " + inAppName);
				return;
			}
			// Only entries made of non-consumables that are not yet fully owned are given back, so
			// a repeated restore gives nothing twice. Consumables reported as owned are ignored.
			if (entry.IsNonConsumableOnly && !entry.NonConsumableAndOwned)
			{
				ValbezoDebug.Log("[Shop] Restoring " + inAppName);
				entry.Give(1);
			}
		}

		private void LoadCatalogue()
		{
			TextAsset file = Resources.Load(CATALOGUE_RESOURCE) as TextAsset;
			// MiniJSON returns objects as Dictionary<string, object>, arrays as List<object> and
			// numbers as long or double. Anything other than an object at the top leaves catalogue
			// null.
			Dictionary<string, object> catalogue = (file != null) ? Json.Deserialize(file.text) as Dictionary<string, object> : null;
			if (catalogue == null)
			{
				ValbezoDebug.LogError("[Shop] No catalogue in Resources/" + CATALOGUE_RESOURCE);
				return;
			}

			MoneyName = (string)catalogue["moneyName"];
			// Game items are read first because ReadShopEntry looks up each entry's items by name.
			foreach (Dictionary<string, object> itemData in Objects(catalogue, "gameItems"))
			{
				GameItem item = new GameItem((string)itemData["name"], Value(itemData, "consumable", false));
				ReadDependencies(item, itemData);
				// Dictionary.Add throws on a duplicate key, so two catalogue items, or two
				// entries, with one name stop the load.
				_gameItems.Add(item.Name, item);
			}
			foreach (Dictionary<string, object> entryData in Objects(catalogue, "shopEntries"))
			{
				ShopEntry entry = ReadShopEntry(entryData);
				_shopEntries.Add(entry);
				_shopEntriesByName.Add(entry.Name, entry);
			}

			// Integrity is checked only once both lists are loaded, since a dependency may name an
			// item or entry listed later. A broken one is logged and loading goes on.
			foreach (GameItem item in _gameItems.Values)
			{
				CheckIntegrity(item, item.Name);
			}
			foreach (ShopEntry entry in _shopEntries)
			{
				CheckIntegrity(entry, entry.Name);
			}

			// The catalogue must list moneyName among its game items; otherwise GetGameItem
			// returns null and this line throws.
			GetGameItem(MoneyName).OwnedCountHasChanged += OnMoneyChanged;
			ValbezoDebug.Log("[Shop] Catalogue loaded: " + _gameItems.Count + " game items, " + _shopEntries.Count + " shop entries.");
			if (shopHasBeenLoaded != null)
			{
				shopHasBeenLoaded();
			}
		}

		private ShopEntry ReadShopEntry(Dictionary<string, object> entryData)
		{
			string name = (string)entryData["name"];

			GameItemList gameItems = new GameItemList();
			List<Dictionary<string, object>> itemsData = Objects(entryData, "items");
			// An entry without items gives one of the game item that bears its own name: {"name":
			// "PowerRifle"} gives 1 PowerRifle.
			if (itemsData.Count == 0)
			{
				itemsData.Add(new Dictionary<string, object> { { "name", name } });
			}
			foreach (Dictionary<string, object> itemData in itemsData)
			{
				GameItem item = GetGameItem((string)itemData["name"]);
				if (item == null)
				{
					ValbezoDebug.LogError("[Shop] The shop entry " + name + " gives the unknown game item " + itemData["name"]);
					// An unknown item is skipped, so the entry may end with no items at all.
					continue;
				}
				gameItems.AddGameItem(item, Value(itemData, "ignoreGameplayDependencies", false), Value(itemData, "quantity", 1), Value(itemData, "takePromoIntoAccount", true));
			}

			VirtualPrice price = null;
			object priceData;
			if (entryData.TryGetValue("price", out priceData))
			{
				// Maps a game item name to its cost. Convert.ToInt32 rounds a fractional JSON
				// number to the nearest even integer, so 12.5 becomes 12.
				price = new VirtualPrice(((Dictionary<string, object>)priceData).ToDictionary(cost => cost.Key, cost => Convert.ToInt32(cost.Value, CultureInfo.InvariantCulture)));
			}

			Dictionary<string, string> tags = new Dictionary<string, string>();
			object tagsData;
			if (entryData.TryGetValue("tags", out tagsData))
			{
				foreach (KeyValuePair<string, object> tag in (Dictionary<string, object>)tagsData)
				{
					// Tag values become strings: a JSON 3 gives "3" and true gives "True".
					tags.Add(tag.Key, Convert.ToString(tag.Value, CultureInfo.InvariantCulture));
				}
			}

			// Without "inApp" the name is null and the entry is not an in-app.
			ShopEntry entry = new ShopEntry(name, gameItems, price, Value<string>(entryData, "inApp", null), tags);
			ReadDependencies(entry, entryData);

			object promoData;
			if (entryData.TryGetValue("pricePromo", out promoData))
			{
				Dictionary<string, object> promo = (Dictionary<string, object>)promoData;
				entry.PricePromo = new PercentagePricePromo(Value(promo, "percentage", 0f));
				// A promo needs both start and end; a missing one throws KeyNotFoundException.
				entry.PricePromo.PromoPeriod = ReadPromoPeriod(promo);
			}
			if (entryData.TryGetValue("quantityPromo", out promoData))
			{
				Dictionary<string, object> promo = (Dictionary<string, object>)promoData;
				entry.QuantityPromo = new QuantityPromo(Value(promo, "percentage", 0f));
				entry.QuantityPromo.PromoPeriod = ReadPromoPeriod(promo);
			}
			return entry;
		}

		private static void CheckIntegrity(DependentElement element, string name)
		{
			if (element.Dependencies.Any(dependency => !dependency.CheckIntegrity()))
			{
				ValbezoDebug.LogError("[Shop] A dependency of " + name + " refers to nothing.");
			}
		}

		// {"saveKey": "playerLevelIndex", "operation": "E_OPERATION_INT_GREATER_OR_EQUAL", "value": 3}
		// or {"owned": "PowerRifle"}
		private static void ReadDependencies(DependentElement element, Dictionary<string, object> data)
		{
			foreach (Dictionary<string, object> dependencyData in Objects(data, "dependencies"))
			{
				if (dependencyData.ContainsKey("owned"))
				{
					// An "owned" key wins over any other field in the same object.
					element.AddDependency(new OwnedItemDependency((string)dependencyData["owned"]));
				}
				else
				{
					// Enum.Parse is case-sensitive here and throws on a name that is not an
					// EOperation member. The value defaults to 0.
					GameplayDependency.EOperation operation = (GameplayDependency.EOperation)Enum.Parse(typeof(GameplayDependency.EOperation), (string)dependencyData["operation"]);
					element.AddDependency(new GameplayDependency((string)dependencyData["saveKey"], operation, Value(dependencyData, "value", 0)));
				}
			}
		}

		// {"start": "2015-06-01", "end": "2015-06-08"}, dates in local time
		private static PromoPeriod ReadPromoPeriod(Dictionary<string, object> promo)
		{
			// A date without a time parses as midnight. Since PromoPeriod excludes End, the end
			// day itself has no promo.
			return new PromoPeriod(DateTime.Parse((string)promo["start"], CultureInfo.InvariantCulture), DateTime.Parse((string)promo["end"], CultureInfo.InvariantCulture));
		}

		private static List<Dictionary<string, object>> Objects(Dictionary<string, object> data, string key)
		{
			object list;
			if (!data.TryGetValue(key, out list))
			{
				// A fresh list each time, so ReadShopEntry can add its default item to it.
				return new List<Dictionary<string, object>>();
			}
			// The value must be a JSON array of objects; any other element makes Cast throw
			// InvalidCastException.
			return ((List<object>)list).Cast<Dictionary<string, object>>().ToList();
		}

		private static T Value<T>(Dictionary<string, object> data, string key, T defaultValue)
		{
			object value;
			if (!data.TryGetValue(key, out value))
			{
				return defaultValue;
			}
			// ChangeType turns MiniJSON's long or double into T: a JSON 3 for quantity becomes the
			// int 3.
			return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
		}

		private void OnMoneyChanged(GameItem money, int oldValue, int newValue)
		{
			if (moneyHasChangedEvent != null)
			{
				// Listeners get only the new count, not the old one.
				moneyHasChangedEvent(newValue);
			}
		}
	}
}
