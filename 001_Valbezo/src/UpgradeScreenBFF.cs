/*
 * The upgrade screen of one weapon (from the weapons screen, or from the in-game armory). Init
 * lists the weapon's four upgrades: each slot is a price entry (price label, "Button_Buy" sending
 * OnBuyButtonClick) with the upgrade's picture "Sprite_Upgrade", texts "Label_UpgradeTitle" and
 * "Label_UpgradeDesc", and "Sprite_Owned" once bought. Buying goes through the shop; the slots
 * follow each purchase. Back returns to backButtonDestination, or to the previous screen.
 */
using UnityEngine;
using Valbezo;

public class UpgradeScreenBFF : MonoBehaviour
{
	public UIPanel backButtonDestination;

	[SerializeField]
	private UILabel _weaponTitle;
	// one per upgrade, in the order of the weapon's WeaponInfo
	[SerializeField]
	private SerializedPriceEntry[] _upgradeSlots = new SerializedPriceEntry[0];

	private AbstractWeapon.EWeapon _weapon = AbstractWeapon.EWeapon.E_NONE;
	private ShopEntry[] _entries = new ShopEntry[0];

	public void Init(AbstractWeapon.EWeapon weapon)
	{
		ListenToPurchases(false);
		_weapon = weapon;
		AbstractWeapon.WeaponInfo info = AbstractWeapon.weaponInfoByWeaponType[(int)weapon];
		ValbezoDebug.Log("[UpgradeScreen] Init " + info.name);

		if (_weaponTitle != null)
		{
			_weaponTitle.text = ValbezoLocManager.GetLocalisation(info.name + "_Title");
		}

		_entries = new ShopEntry[_upgradeSlots.Length];
		for (int i = 0; i < _upgradeSlots.Length; ++i)
		{
			AbstractWeapon.UpgradeInfo upgrade = info[i];
			_entries[i] = Shop.Instance.GetShopEntry(upgrade.name);
			_upgradeSlots[i].ShopEntry = _entries[i];
			SetSprite(_upgradeSlots[i].transform, "Sprite_Upgrade", upgrade.upradeSpriteName);
			SetText(_upgradeSlots[i].transform, "Label_UpgradeTitle", ValbezoLocManager.GetLocalisation(upgrade.name + "_Title"));
			SetText(_upgradeSlots[i].transform, "Label_UpgradeDesc", ValbezoLocManager.GetLocalisation(upgrade.name + "_Desc"));
		}
		ListenToPurchases(true);
		Refresh();
	}

	void OnDestroy()
	{
		ListenToPurchases(false);
	}

	private void ListenToPurchases(bool listen)
	{
		foreach (ShopEntry entry in _entries)
		{
			if (entry == null)
			{
				continue;
			}
			entry.PurchaseCompleted -= OnPurchaseCompleted;
			if (listen)
			{
				entry.PurchaseCompleted += OnPurchaseCompleted;
			}
		}
	}

	private void OnPurchaseCompleted(string entryName, Shop.EPurchaseResult result)
	{
		ValbezoDebug.Log("[UpgradeScreen] " + entryName + ": " + result);
		UserSettingsSystem.Instance.Save();
		// The upgrade tutorial locks the tabs until the rifle is upgraded: the way back to the map opens.
		if (TutoManager.ShouldDisplayTutoDoWhateverYouWant && NavigationBarBFF.Instance != null)
		{
			foreach (TabButtonBFF tab in NavigationBarBFF.Instance.GetComponentsInChildren<TabButtonBFF>())
			{
				if (tab.name == "Button_Back")
				{
					tab.State = TabButtonBFF.EButtonState.E_CLICKABLE;
				}
			}
		}
		Refresh();
	}

	private void Refresh()
	{
		for (int i = 0; i < _upgradeSlots.Length && i < _entries.Length; ++i)
		{
			ShopEntry entry = _entries[i];
			bool owned = entry != null && entry.NonConsumableAndOwned;
			Transform slot = _upgradeSlots[i].transform;
			Transform ownedMark = slot.Find("Sprite_Owned");
			if (ownedMark != null)
			{
				ownedMark.gameObject.SetActive(owned);
			}
			Transform buy = slot.Find("Button_Buy");
			if (buy != null)
			{
				buy.gameObject.SetActive(!owned);
				UIButton button = buy.GetComponent<UIButton>();
				if (button != null)
				{
					button.isEnabled = entry != null && entry.DependenciesAreSatisfied(false);
				}
			}
			_upgradeSlots[i].ReInit();
		}
	}

	private void SetSprite(Transform slot, string childName, string spriteName)
	{
		Transform child = slot.Find(childName);
		if (child != null && child.GetComponent<UISprite>() != null)
		{
			child.GetComponent<UISprite>().spriteName = spriteName;
		}
	}

	private void SetText(Transform slot, string childName, string text)
	{
		Transform child = slot.Find(childName);
		if (child != null && child.GetComponent<UILabel>() != null)
		{
			child.GetComponent<UILabel>().text = text;
		}
	}

	void onSwitchMiddle()
	{
		if (_weapon != AbstractWeapon.EWeapon.E_NONE)
		{
			Refresh();
		}
	}

	void OnBackClick()
	{
		NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), backButtonDestination, ETransitionType.FromRight);
	}
}
