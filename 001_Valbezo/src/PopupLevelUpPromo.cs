/*
 * Picks one shop entry tagged "IsAPotentialLevelUpItem" and shows it in a single promo item.
 * ShowPopup reads a target object, two message names and a level-up flag, and the flag selects
 * which filter and which comparer rank the candidates; the first entry after sorting is chosen. On
 * level-up, if that entry has a virtual price, its promo is swapped for a temporary always-on
 * percentage promo and the old one is kept in _oldPromo. OnClickOk, OnClickArmory and
 * OnBackActionCalled all end in CallOnFinish, which puts that promo back before closing.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public class PopupLevelUpPromo : AbstractValbezoPopup
{
	/// <summary>
	/// Message sent to _target by OnClickArmory; _functionNameOnOk is sent by OnClickOk instead.
	/// </summary>
	private string          _functionName = string.Empty;
	private string          _functionNameOnOk = string.Empty;
	
	[SerializeField]private PromoItem _promoItem;

	private GameObject _target;

	private bool _levelUp;

	/// <summary>
	/// Promo the chosen entry had before ShowPopup replaced it; stays null when the entry had none
	/// or when no swap happened.
	/// </summary>
	private PricePromo _oldPromo;
	/// <summary>
	/// Shared by ShowPopup, which may modify its promo, and CallOnFinish, which undoes that.
	/// </summary>
	private ShopEntry _chosenEntry;
	
	public override void ShowPopup(params object[] args)
	{	
		// Expected argument order is target object, armory message, level-up flag, OK message;
		// fewer than four arguments or other types make these casts throw.
		_target = (GameObject)args[0];
		_functionName = (string)args[1];
		_levelUp = (bool)args[2];
		_functionNameOnOk = (string)args[3];

		var allShopItemsEntries = Shop.Instance.GetShopEntriesWithTag("IsAPotentialLevelUpItem").ToList(); 

		if(_levelUp)
		{
			allShopItemsEntries.RemoveAll(ShouldBeRemoved);
			allShopItemsEntries.Sort(SortFunction);
		}
		else
		{
			allShopItemsEntries.RemoveAll(ShouldBeRemovedRetry);
			allShopItemsEntries.Sort(SortFunctionRetry);
		}

		// First() throws if the filter removed every candidate, so the shop data must leave at
		// least one entry in either mode.
		_chosenEntry = allShopItemsEntries.First();

		if(_levelUp && _chosenEntry.Price is VirtualPrice)
		{
			var virtualPrice = _chosenEntry.Price as VirtualPrice;
			// Kept so CallOnFinish can restore it once the popup closes.
			_oldPromo = _chosenEntry.PricePromo;
			_chosenEntry.PricePromo = null;

			var ownedMoney   = Shop.Instance.GetGameItem(Shop.Instance.MoneyName).OwnedCount;
			var normalPrice  = virtualPrice.GetCostForItem(Shop.Instance.MoneyName);

			// The promo percentage depends on how the player's money compares with half the normal
			// price; e.g. price 1000 and 400 owned gives 500 > 400, so 50, while 600 owned gives
			// 75.
			var percentage = (normalPrice * 0.5f > ownedMoney) ? 50f : 75f;

			var promo = new PercentagePricePromo(percentage);
			promo.PromoPeriod = PromoPeriod.CreateAlwaysPromoPeriod();
			_chosenEntry.PricePromo = promo;	
		}
		
		var shopEntryName = _chosenEntry.Name;

		var promoInfo = new PromoItem.PromoInfo();
		promoInfo.shopEntryName = shopEntryName;
		
		float titleSize = 0;
		// A missing tag or an unparsable value gives -1 instead of the 0 left by TryParse;
		// InvariantCulture makes "24.5" parse the same on every device locale.
		if(!_chosenEntry.HasTag("TitleFontSize") ||
		   !float.TryParse(_chosenEntry.GetTagValue("TitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out titleSize))
		{
			titleSize = -1;
		}
		// The label key is the entry name plus a suffix, e.g. entry "Foo" uses "Foo_Title".
		promoInfo.title = new PromoItem.LabelInfo(shopEntryName + "_Title", titleSize);

		float subTitleSize = 0;
		if(!_chosenEntry.HasTag("SubTitleFontSize") ||
		   !float.TryParse(_chosenEntry.GetTagValue("SubTitleFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out subTitleSize))
		{
			subTitleSize = -1;
		}
		promoInfo.subtitle = new PromoItem.LabelInfo(shopEntryName + "_SubTitle", subTitleSize);

		float descSize = 0;
		if(!_chosenEntry.HasTag("DescFontSize") ||
		   !float.TryParse(_chosenEntry.GetTagValue("DescFontSize"), NumberStyles.Any, CultureInfo.InvariantCulture, out descSize))
		{
			descSize = -1;
		}
		promoInfo.description = new PromoItem.LabelInfo(shopEntryName + "_Desc", descSize);

		// Every tag that starts with "OffersMenuSprite" can add a sprite; values that FromTag
		// turns into null are skipped.
		foreach(string tag in _chosenEntry.Tags.Where(tag => tag.StartsWith("OffersMenuSprite")))
		{
			var si = PromoItem.SpriteInfo.FromTag(_chosenEntry.GetTagValue(tag));
			if(si != null)
			{
				promoInfo.additionalSprites.Add(si);
			}
		}

		// Both page arguments are 0 here, unlike the 1-based page and count that PromoMenuScreen
		// passes.
		_promoItem.Init(0, 0, promoInfo);
	}

	/// <summary>
	/// Level-up filter: removes entries with unmet dependencies, owned non-consumables, field
	/// repair and build-excluded content, then removes entries costing less than 75% of owned
	/// money. With 1000 owned, a 700 entry is removed (700 &lt; 750) and an 800 entry is kept.
	/// "AllAirSupportX5PromoLevelUp" is exempt from the price check, and a non-virtual price logs
	/// an error but keeps the entry.
	/// </summary>
	private static bool ShouldBeRemoved(ShopEntry shopEntry)
	{
		var ownedMoney 						= Shop.Instance.GetGameItem(Shop.Instance.MoneyName).OwnedCount;
		var dependenciesAreNotSatisfied 	= !shopEntry.DependenciesAreSatisfied();
		var nonConsumableShopItemAndOwned 	= shopEntry.NonConsumableAndOwned;
		var isRocketChuck                 	= shopEntry.Name == "AllAirSupportX5PromoLevelUp";
		var isFieldRepair                 	= shopEntry.Name == "AirSupportFieldRepair";
		var priceIsNotInLevelUpRange 		= false;
		
		if (dependenciesAreNotSatisfied || nonConsumableShopItemAndOwned || isFieldRepair || 
		    VersionSpecificContentToRemoveCheck(shopEntry))
		{
			return true;
		}
		
		var price = shopEntry.Price as VirtualPrice;
		if(price != null)
		{
			var uiPriceWithoutPromo = price.GetCostForItem(Shop.Instance.MoneyName);
			priceIsNotInLevelUpRange = uiPriceWithoutPromo < 0.75f * ownedMoney;
		}
		else
		{
			ValbezoDebug.LogError("[PopupLevelUpPromo] ShouldBeRemoved. Was expecting a virtual price. ShopEntry: " + shopEntry.Name);
		}
		
		return !isRocketChuck && priceIsNotInLevelUpRange;
	}

	/// <summary>
	/// Retry filter: keeps only equipped weapons' upgrades and field repair, and only when their
	/// dependencies are met, they are not owned non-consumables and they are not excluded by the
	/// build.
	/// </summary>
	private static bool ShouldBeRemovedRetry(ShopEntry shopEntry)
	{
		var dependenciesAreNotSatisfied = !shopEntry.DependenciesAreSatisfied();
		var nonConsumableShopItemAndOwned = shopEntry.NonConsumableAndOwned;

		var isAnEquippedWeaponUpgrade = IsAnEquippedWeaponUpgrade(shopEntry);
		var isFieldRepair = shopEntry.Name == "AirSupportFieldRepair";
		var isVersionSpecificContentToRemoveCheck = VersionSpecificContentToRemoveCheck(shopEntry);

		return isVersionSpecificContentToRemoveCheck ||
			   dependenciesAreNotSatisfied ||
		       nonConsumableShopItemAndOwned ||
		       (!isAnEquippedWeaponUpgrade && !isFieldRepair);
	}

	/// <summary>
	/// The build variable chooses which family is excluded: when it is true, names containing
	/// "BombTrail" are excluded; otherwise, names containing "MineDropper".
	/// </summary>
	private static bool VersionSpecificContentToRemoveCheck(ShopEntry shopEntry)
	{
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.authoring.quavilorContent"))
        {
            return shopEntry.Name.Contains ("BombTrail");
        }
        else
        {
            return shopEntry.Name.Contains ("MineDropper");
        }
    }

	/// <summary>
	/// Finds the first weapon whose upgrade list has an upgrade with this entry's name, then counts
	/// it as equipped only if that weapon has a live instance.
	/// </summary>
	private static bool IsAnEquippedWeaponUpgrade(ShopEntry shopEntry)
	{
		var matchingWeaponInfo = AbstractWeapon.weaponInfoByWeaponType.FirstOrDefault(weaponInfo => 
		                                new List<AbstractWeapon.UpgradeInfo>(weaponInfo)
		                                .Any(upgradeInfo => upgradeInfo.name == shopEntry.Name));
		
		return matchingWeaponInfo != null && AbstractWeapon.GetInstance(AbstractWeapon.GetWeaponByName(matchingWeaponInfo.name)) != null;
	}

	private static bool IsAWeapon(ShopEntry shopEntry)
	{
		return AbstractWeapon.weaponInfoByWeaponType.Any(args=> args.name == shopEntry.Name); 
	}

	private static bool IsAWeaponUpgrade(ShopEntry shopEntry)
	{
		var isWeaponUpgrade = AbstractWeapon.weaponInfoByWeaponType.Any(weaponInfo => 
		                                                           new List<AbstractWeapon.UpgradeInfo>(weaponInfo)
		                                                           .Any(upgradeInfo => upgradeInfo.name == shopEntry.Name));

		return isWeaponUpgrade;
	}

	/// <summary>
	/// Comparer for List.Sort with four tiers, each ranked above the next; inside a tier, entries
	/// go in ascending "Dollars" cost. Example: an equipped weapon's upgrade at 500 against a plain
	/// weapon at 100 returns -1, because the tier decides before price does. Two entries in the
	/// same tier without virtual prices compare as equal and log an error.
	/// </summary>
	private static int SortFunction(ShopEntry x, ShopEntry y)	// Prioritize equipped weapons' upgrades then weapons then weapons' upgrades then any other shopEntry.
	{
		// Are they an equip-able weapon's upgrade ?
		bool xEquippableWeaponUpgrade = IsAnEquippedWeaponUpgrade(x);
		bool yEquippableWeaponUpgrade = IsAnEquippedWeaponUpgrade(y);
		
		if(xEquippableWeaponUpgrade || yEquippableWeaponUpgrade)
		{
			if(!yEquippableWeaponUpgrade)
			{
				return -1;
			}
			
			if(!xEquippableWeaponUpgrade)
			{
				return 1;
			}

			if(x.Price is VirtualPrice && y.Price is VirtualPrice)
			{
				var priceX = x.Price as VirtualPrice;
				var priceY = y.Price as VirtualPrice;
				var uiPriceNowWithoutPromo_X = priceX.GetCostForItem("Dollars");
				var uiPriceNowWithoutPromo_Y = priceY.GetCostForItem("Dollars");
				// Ascending cost: 300 against 500 returns -1, equal costs return 0.
				return uiPriceNowWithoutPromo_X < uiPriceNowWithoutPromo_Y ? -1 : uiPriceNowWithoutPromo_X == uiPriceNowWithoutPromo_Y ? 0 : 1;
			}
			else
			{
				ValbezoDebug.LogError("[PopupLevelUpPromo] Both shopEntries are equipped-weapons' upgrades but at least one of them is not a shopItem."); 
				return 0;
			}
		}

		// Are they a weapon ?
		bool xWeapon = IsAWeapon(x);
		bool yWeapon = IsAWeapon(y);
		
		if(xWeapon || yWeapon)
		{
			if(!yWeapon)
			{
				return -1;
			}
			
			if(!xWeapon)
			{
				return 1;
			}
			
			if(x.Price is VirtualPrice && y.Price is VirtualPrice)
			{
				var priceX = x.Price as VirtualPrice;
				var priceY = y.Price as VirtualPrice;
				var uiPriceNowWithoutPromo_X = priceX.GetCostForItem("Dollars");
				var uiPriceNowWithoutPromo_Y = priceY.GetCostForItem("Dollars");
				return uiPriceNowWithoutPromo_X < uiPriceNowWithoutPromo_Y ? -1 : uiPriceNowWithoutPromo_X == uiPriceNowWithoutPromo_Y ? 0 : 1;
			}
			else
			{
				ValbezoDebug.LogError("[PopupLevelUpPromo] Both shopEntries are weapons but at least one of them is not a shopItem."); 
				return 0;
			}
		}

		// Are they upgrades?	-- Includes equipped weapons' upgrades but they are handled just above
		bool xUpgrade = IsAWeaponUpgrade(x);	
		bool yUpgrade = IsAWeaponUpgrade(y);
		
		if(xUpgrade || yUpgrade)
		{
			if(!yUpgrade)
			{
				return -1;
			}

			if(!xUpgrade)
			{
				return 1;
			}
			
			if(x.Price is VirtualPrice && y.Price is VirtualPrice)
			{
				var priceX = x.Price as VirtualPrice;
				var priceY = y.Price as VirtualPrice;
				var uiPriceNowWithoutPromo_X = priceX.GetCostForItem("Dollars");
				var uiPriceNowWithoutPromo_Y = priceY.GetCostForItem("Dollars");
				return uiPriceNowWithoutPromo_X < uiPriceNowWithoutPromo_Y ? -1 : uiPriceNowWithoutPromo_X == uiPriceNowWithoutPromo_Y ? 0 : 1;
			}
			else
			{
				ValbezoDebug.LogError("[PopupLevelUpPromo] Both shopEntries are upgrades but at least one of them is not a shopItem."); 
				return 0;
			}
		}

		// Entries outside all three tiers are ordered by cost alone.
		if(x.Price is VirtualPrice && y.Price is VirtualPrice)
		{
			var priceX = x.Price as VirtualPrice;
			var priceY = y.Price as VirtualPrice;
			var uiPriceNowWithoutPromo_X = priceX.GetCostForItem("Dollars");
			var uiPriceNowWithoutPromo_Y = priceY.GetCostForItem("Dollars");
			return uiPriceNowWithoutPromo_X < uiPriceNowWithoutPromo_Y ? -1 : uiPriceNowWithoutPromo_X == uiPriceNowWithoutPromo_Y ? 0 : 1;
		}
		else
		{
			ValbezoDebug.LogError("[PopupLevelUpPromo] Both shopEntries are neither upgrades, nor weapons but at least one of them is not a shopItem."); 
			return 0;
		}
	}

	/// <summary>
	/// Retry comparer: entries that are not non-consumable-only come first, then entries with a
	/// virtual price by ascending cost, and entries with any other price type come last.
	/// </summary>
	private static int SortFunctionRetry(ShopEntry x, ShopEntry y)	// Prioritize all shopEntries which aren't NonConsumable first. 
	{
		var xPrice = x.Price as VirtualPrice;
		var yPrice = y.Price as VirtualPrice;
		var isXPackOnly = x.IsNonConsumableOnly;
		var isYPackOnly = y.IsNonConsumableOnly;
		
		if(isXPackOnly || isYPackOnly)
		{
			if(!isYPackOnly)
			{
				return -1;
			}
			
			if(!isXPackOnly)
			{
				return 1;
			}
		}
		
		if(xPrice != null && yPrice != null)
		{
			var uiPriceNowWithoutPromo_X = xPrice.GetCostForItem("Dollars");
			var uiPriceNowWithoutPromo_Y = yPrice.GetCostForItem("Dollars");
			return uiPriceNowWithoutPromo_X < uiPriceNowWithoutPromo_Y ? -1 : uiPriceNowWithoutPromo_X == uiPriceNowWithoutPromo_Y ? 0 : 1;
		}
		if(xPrice != null)
		{
			return -1;
		}
		if(yPrice != null)
		{
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Only level-up mode changes the entry's promo, so only that mode restores it, putting back
	/// the saved promo or clearing it when there was none.
	/// </summary>
	private void CallOnFinish()
	{
		if(_levelUp)
		{
			if(_chosenEntry != null && _chosenEntry.PricePromo != null)
			{
				if(_oldPromo != null)
				{
					_chosenEntry.PricePromo = _oldPromo;
				}
				else
				{
					_chosenEntry.PricePromo = null;
				}
			}
		}
		
		OnFinish();
	}

	public override void OnBackActionCalled()
	{
		OnClickOk();
	}
	
	/// <summary>
	/// DontRequireReceiver lets _target have no handler for the OK message without Unity logging an
	/// error.
	/// </summary>
	private void OnClickOk()
	{
		_target.SendMessage(_functionNameOnOk, SendMessageOptions.DontRequireReceiver);
		
		CallOnFinish();
	}

	/// <summary>
	/// Uses the default SendMessage options, so Unity logs an error if _target has no handler for
	/// this message.
	/// </summary>
	private void OnClickArmory()
	{
		_target.SendMessage(_functionName);
		
		CallOnFinish();
	}
}
