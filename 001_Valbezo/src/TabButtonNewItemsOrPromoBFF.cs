/*
 * The badges of a tab whose menu sells shop entries (weapons, air supports): "new" while one of
 * its entries can be bought and was not yet buyable when the player last visited the menu, "promo"
 * while one of its entries has an active price promotion. VisitMenu records the entries buyable now
 * as seen (saved), which clears the "new" badge.
 */
using UnityEngine;
using Valbezo;

public class TabButtonNewItemsOrPromoBFF : MonoBehaviour
{
	[SerializeField]
	private string[] _shopEntryNames = new string[0];
	[SerializeField]
	private GameObject _newItemsBadge;
	[SerializeField]
	private GameObject _promoBadge;

	private const string SeenKeyPrefix = "SeenInMenu_";

	private bool IsBuyable(ShopEntry entry)
	{
		return entry != null && !entry.NonConsumableAndOwned && entry.DependenciesAreSatisfied(false);
	}

	private bool HasBeenSeen(ShopEntry entry)
	{
		bool seen;
		return UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, SeenKeyPrefix + entry.Name, out seen) && seen;
	}

	public void Refresh()
	{
		bool hasNewItem = false;
		bool hasPromo = false;
		foreach (string entryName in _shopEntryNames)
		{
			ShopEntry entry = Shop.Instance.GetShopEntry(entryName);
			if (entry == null)
			{
				continue;
			}
			hasNewItem |= IsBuyable(entry) && !HasBeenSeen(entry);
			hasPromo |= !entry.NonConsumableAndOwned && entry.PricePromo != null && entry.PricePromo.Activated;
		}

		if (_newItemsBadge != null)
		{
			_newItemsBadge.SetActive(hasNewItem && !hasPromo);
		}
		if (_promoBadge != null)
		{
			_promoBadge.SetActive(hasPromo);
		}
	}

	public void VisitMenu()
	{
		foreach (string entryName in _shopEntryNames)
		{
			ShopEntry entry = Shop.Instance.GetShopEntry(entryName);
			if (IsBuyable(entry) && !HasBeenSeen(entry))
			{
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, SeenKeyPrefix + entry.Name, true);
			}
		}
		Refresh();
	}
}
