/*
 * Drives one weapon card on the weapons screen. The card finds its child widgets by GameObject
 * name once, then derives a WeaponState from shop ownership, shop dependencies, whether the weapon
 * is equipped, how many of its four upgrades are owned, in-game versus menu, and the upgrade
 * tutorial. RefreshButton turns that state into the action button's label key, color, background
 * sprite and visibility. Init runs only after Start has happened and then hands over to Refresh;
 * later calls from the panel or from the equipment-changed event only refresh. A click acts on the
 * current state by buying, opening the upgrade screen or equipping, and then refreshes.
 */
using UnityEngine;
using System.Linq;
using Valbezo;

public class WeaponItemBFF : MonoBehaviour
{
	private enum WeaponState
	{
		E_LOCKED,
		E_BUYABLE,
		E_UPGRADABLE,
		E_FULLY_UPGRADED,
		E_NOT_EQUIPPED
	}
	
	public WeaponPanelBFF weaponScreenEvents;
	
	/// <summary>
	/// Assigned by the parent WeaponPanelBFF in its Init before it calls InitOrRefresh, and used
	/// only when a click opens the upgrade screen.
	/// </summary>
	[UnityEngine.HideInInspector]
	public UpgradeScreenBFF upgradePanel;
	public UIPanel parentPanel;
	public UIPanel hiddingPanel;
	
	private WeaponItemStarButtonBFF _stars;
	private WeaponItemLockedBFF _locked;
	private SerializedPriceEntry _price;
	private UILabel _titleLabel;
	private UISprite _weaponSprite;
	private UISprite _background;
	private UISprite _checkBoxSprite;
	private UIButton _buyButton;
	private UISprite _buyButtonBG;
	private UILabel _buyButtonLabel;
	/// <summary>
	/// Widget fields stay null until Init runs, and Init waits for Start, so these two flags decide
	/// whether a call may refresh, must initialise first, or must do nothing yet.
	/// </summary>
	private bool _hasBeenInitiliazed = false;
	private bool _hasBeenStarted = false;
	private WeaponState weaponState;
	[SerializeField]
	private AbstractWeapon.EWeapon eWeapon = AbstractWeapon.EWeapon.E_NONE;
	
	public void InitOrRefresh()
	{
		// Calls that arrive before Start are dropped; Start itself then initialises the card, so
		// nothing is lost.
		if(_hasBeenStarted)
		{
			if(_hasBeenInitiliazed)
			{
				Refresh();
			}
			else
			{
				Init();
			}
		}
	}

	void OnEnable()
	{
		// Subscribed only while enabled, so a disabled card is not refreshed by equipment changes.
		MissionVariables.equipmentHasChanged += EquipmentHasChanged;
	}

	void OnDisable()
	{
		MissionVariables.equipmentHasChanged -= EquipmentHasChanged;
	}

	void Start ()
	{
		_hasBeenStarted = true;
		if(_hasBeenInitiliazed)
		{
			Refresh();
		}
		else
		{
			Init();
		}
	}

	/// <summary>
	/// Counts owned upgrades, giving a value from 0 to 4; null entries, such as upgrades missing
	/// from the shop, count as not owned.
	/// </summary>
	private int CountUpgrades(ShopEntry upgrade1, ShopEntry upgrade2, ShopEntry upgrade3, ShopEntry upgrade4)
	{
		int iUpgradeCount = 0;
		if(upgrade1 != null && upgrade1.NonConsumableAndOwned)
		{
			++iUpgradeCount;
		}
		if(upgrade2 != null && upgrade2.NonConsumableAndOwned)
		{
			++iUpgradeCount;
		}
		if(upgrade3 != null && upgrade3.NonConsumableAndOwned)
		{
			++iUpgradeCount;
		}
		if(upgrade4 != null && upgrade4.NonConsumableAndOwned)
		{
			++iUpgradeCount;
		}
		
		return iUpgradeCount;
	}

	private void Unlock(bool unlocked)
	{
		_buyButton.gameObject.SetActive(unlocked);
		_stars.gameObject.SetActive(unlocked);
		
		// Locked weapons are shown as a black silhouette.
		_weaponSprite.color = (unlocked == true)? Color.white : Color.black;
		_locked.gameObject.SetActive(!unlocked);
	}

	private void RefreshButton()
	{
		// The button may show only if the upgrade tutorial is off or this is the simple rifle,
		// and, in game, only for the equipped weapon. For example, in game with the tutorial off
		// and the weapon not equipped, it stays hidden.
		bool shouldShowButton = (!TutoManager.ShouldDisplayTutoUpgrade || eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE) && (!ValbezoGame.IsInGame() || IsEquipped);
		
		switch(weaponState)
		{
			case WeaponState.E_LOCKED:
			{
				// A locked card hides its button whatever shouldShowButton says.
				_buyButton.gameObject.SetActive(false);
				_checkBoxSprite.gameObject.SetActive(false);
				break;
			}
			
			case WeaponState.E_NOT_EQUIPPED:
			{
				_buyButtonLabel.gameObject.GetComponent<UILabelValbezo>().KeyLoc = "Menu_Equip";
				_buyButtonLabel.color = weaponScreenEvents.equipTextColor;
				_buyButtonBG.spriteName = "MainMenu_BtnEquip";
				_buyButton.gameObject.SetActive(shouldShowButton);
				_checkBoxSprite.gameObject.SetActive(false);
				break;
			}
			
			case WeaponState.E_BUYABLE:
			{
				_buyButtonLabel.gameObject.GetComponent<UILabelValbezo>().KeyLoc = "Menu_Buy";
				_buyButtonLabel.color = weaponScreenEvents.buyTextColor;
				_buyButtonBG.spriteName = "MainMenu_BtnBuy";
				_buyButton.gameObject.SetActive(shouldShowButton);
				_checkBoxSprite.gameObject.SetActive(false);
				break;
			}
			
			case WeaponState.E_UPGRADABLE:
			{
				_buyButtonLabel.gameObject.GetComponent<UILabelValbezo>().KeyLoc = "Menu_Upgrade";
				_buyButtonLabel.color = weaponScreenEvents.upgradeTextColor;
				_buyButtonBG.spriteName = "MainMenu_BtnUpgrade";
				_buyButton.gameObject.SetActive(shouldShowButton);
				// The check mark appears only in the two states that require an owned, equipped
				// weapon.
				_checkBoxSprite.gameObject.SetActive(true);
				break;
			}
			
			case WeaponState.E_FULLY_UPGRADED:
			{
				_buyButtonLabel.gameObject.GetComponent<UILabelValbezo>().KeyLoc = "Menu_MaxLevel";
				_buyButtonLabel.color = weaponScreenEvents.fullTextColor;
				_buyButtonBG.spriteName = "MainMenu_MasteredLabel";
				_buyButton.gameObject.SetActive(shouldShowButton);
				_checkBoxSprite.gameObject.SetActive(true);
				break;
			}
		}
	}

	private void Refresh()
	{
		// The weapon info's indexer supplies the four upgrade entries by position 0 to 3; the
		// enum's integer value selects the weapon info.
		AbstractWeapon.WeaponInfo weaponInfo = AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon];
		ShopEntry mainItem = Shop.Instance.GetShopItem(weaponInfo.name);
		ShopEntry firstUpgradeItem = Shop.Instance.GetShopItem(weaponInfo[0].name);
		ShopEntry secondUpgradeItem = Shop.Instance.GetShopItem(weaponInfo[1].name);
		ShopEntry thirdUpgradeItem = Shop.Instance.GetShopItem(weaponInfo[2].name);
		ShopEntry forthUpgradeItem = Shop.Instance.GetShopItem(weaponInfo[3].name);

		// Nb upgrades ==================
		
		int iUpgradeCount = 0;
		iUpgradeCount = CountUpgrades(firstUpgradeItem, secondUpgradeItem, thirdUpgradeItem, forthUpgradeItem);

		// The stars are set before the missing-weapon check, so they still update when the weapon
		// is absent from the shop.
		_stars.SetWeaponLevel(iUpgradeCount);
		
		if( mainItem == null )
		{
			ValbezoDebug.Log("[WeaponItem] Error, this weapon is not present in the shop!");
			return;
		}

		bool isTheWeaponEquipped = IsEquipped;

		// In game, every card except the equipped weapon is covered by the hiding panel.
		hiddingPanel.gameObject.SetActive(ValbezoGame.IsInGame() && !isTheWeaponEquipped);

		_buyButton.isEnabled = true;
		
		_background.color = (isTheWeaponEquipped == true)? weaponScreenEvents.activeColor : weaponScreenEvents.inactiveColor;
		// The price widget is pointed at the entry only when it can be bought or is already owned;
		// a locked weapon keeps whatever entry it had.
		if (mainItem.DependenciesAreSatisfied(false) || mainItem.NonConsumableAndOwned)
		{
			_price.ShopEntry = mainItem;
		}
		
		if (!mainItem.NonConsumableAndOwned)
		{
			if (mainItem.DependenciesAreSatisfied(false))
			{
				weaponState = WeaponState.E_BUYABLE;
				_price.gameObject.SetActive((!TutoManager.ShouldDisplayTutoUpgrade || eWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE) && !ValbezoGame.IsInGame());
				Unlock(true);
				// This must follow Unlock(true), which switches the stars on; a weapon not yet
				// bought shows no stars.
				_stars.gameObject.SetActive(false);
			}
			else
			{
				weaponState = WeaponState.E_LOCKED;
				_price.gameObject.SetActive(false);
				_locked.SetShopItem(mainItem.GameItems.First());
				Unlock(false);
			}
		}
		else
		{
			// Owned weapons: in the menu, an unequipped one can be equipped; an equipped one is
			// fully upgraded at exactly 4 upgrades and otherwise upgradable; in game, an
			// unequipped one is treated as locked.
			if (!isTheWeaponEquipped && !ValbezoGame.IsInGame())
			{
				weaponState = WeaponState.E_NOT_EQUIPPED;
			}
			else if (isTheWeaponEquipped)
			{
				if (iUpgradeCount == 4)
				{
					weaponState = WeaponState.E_FULLY_UPGRADED;
				}
				else
				{
					weaponState = WeaponState.E_UPGRADABLE;
				}
			}
			else
			{
				weaponState = WeaponState.E_LOCKED;
			}
			
			_price.gameObject.SetActive(false);
			Unlock(true);
			// Overrides the white set by Unlock(true), so owned but unequipped weapons are tinted
			// with the inactive color and shrunk to 0.7 scale.
			_weaponSprite.color = (isTheWeaponEquipped == true)? Color.white : weaponScreenEvents.inactiveColor;
			_weaponSprite.transform.parent.transform.localScale = new Vector3((isTheWeaponEquipped == true)? 1 : 0.7f, (isTheWeaponEquipped == true)? 1 : 0.7f, 1);
			
		}

		// Runs after every other state choice so that, during the upgrade tutorial, every weapon
		// except the simple rifle ends up covered with a disabled button.
		if (TutoManager.ShouldDisplayTutoUpgrade && eWeapon != AbstractWeapon.EWeapon.E_SIMPLERIFLE)
		{
			weaponState = WeaponState.E_NOT_EQUIPPED;
			_buyButton.isEnabled = false;
			hiddingPanel.gameObject.SetActive(true);
		}

		// Called last because it reads the weaponState chosen above.
		RefreshButton();
	}
	
	private void Init()
	{
		if(_hasBeenInitiliazed) return;
		
		_stars = GetComponentInChildren<WeaponItemStarButtonBFF>();
		_stars.Init();
		_locked = GetComponentInChildren<WeaponItemLockedBFF>();
		_locked.Init();
		_price = GetComponentInChildren<SerializedPriceEntry>();
		

		#region UILabels
		// Widgets are matched by GameObject name; if several children share a name the last one
		// found wins, and a missing name leaves the field null.
		UILabel[] labelArray = GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labelArray.Length; ++i)
		{
			if (labelArray[i].name.Equals("Label_BoxTitle"))
			{
				_titleLabel = labelArray[i];
			}
			else if (labelArray[i].name.Equals("Label_Action"))
			{
				_buyButtonLabel = labelArray[i];
			}
		}
		#endregion
		
		#region UISprites
		UISprite[] spriteArray = GetComponentsInChildren<UISprite>();
		for (int i = 0; i < spriteArray.Length; ++i)
		{
			if (spriteArray[i].name.Equals("Sprite_Weapon"))
			{
				_weaponSprite = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("SlicedSprite_BoxBG"))
			{
				_background = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("BgButton_BoxTitle"))
			{
				_buyButtonBG = spriteArray[i];
			}
			else if (spriteArray[i].name.Equals("Sprite_Checked"))
			{
				_checkBoxSprite = spriteArray[i];
			}
		}
		#endregion
		
		#region UIButtons
		UIButton[] buttonArray = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttonArray.Length; ++i)
		{
			if (buttonArray[i].name.Equals("Button_Action"))
			{
				_buyButton = buttonArray[i];
			}
		}
		#endregion
		
		// Clears the stars before Refresh sets the real upgrade count.
		_stars.SetWeaponLevel(0);
		_hasBeenInitiliazed = true;
		Refresh();
	}

	void EquipmentHasChanged(AbstractWeapon.EWeaponType arg1, AbstractWeapon.EWeapon arg2)
	{
		// The event arguments are ignored; any equipment change refreshes the whole card.
		Refresh();
	}

	private bool IsEquipped
	{
		get
		{
			// A weapon counts as equipped when it is the current weapon for its own weapon type.
			return MissionVariables.GetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(eWeapon)) == eWeapon;
		}
	}

	private void ActionButtonClick()
	{
		// In game, only the equipped weapon's button reacts.
		if( !IsEquipped && ValbezoGame.IsInGame() )
		{
			return;
		}

		switch(weaponState)
		{
		// BUYING THE WEAPON ==================
		case WeaponState.E_BUYABLE:
		
			ShopEntry shopEntry = Shop.Instance.GetShopItem(AbstractWeapon.weaponInfoByWeaponType[(int)eWeapon].name);
			
			// When the entry cannot be bought, the cause is narrowed down: unmet dependencies only
			// log, and a failed money check opens the coins popup.
			if (!shopEntry.CanBeBought)
			{
				if (!shopEntry.DependenciesAreSatisfied(false))
				{
					ValbezoDebug.LogError("[WeaponItem] Should not be here, all dependencies are satisfied.");
				}
				else if (!shopEntry.PlayerHasEnoughMoney(1))
				{
					CoinsPopupManager.DisplayCoinsPopup();
				}
				else
				{
					ValbezoDebug.LogError("[WeaponItem] Should not be her : Player has enough money and dependencies are satisfied but cannot be bought? Is the weapon buyable : " + shopEntry.CanBeBought);
				}
			}
			else
			{
				bool purchaseSucceeded = shopEntry.Buy();

				if (!purchaseSucceeded)
				{
					ValbezoDebug.LogError("[WeaponItem] Should not be her : The shop indicates the item can be bought but buying it returns false...");
				}
			}
			
			Refresh();
			break;
		
		// UPGRADING THE WEAPON =================
		case WeaponState.E_UPGRADABLE:
			// The screen switch starts before the upgrade panel is told which weapon to show.
			NavigationManager.Instance.LaunchSwitch( parentPanel, upgradePanel.GetComponent<UIPanel>(), ETransitionType.FromLeft );

			upgradePanel.Init( eWeapon );
			
			break;
		
		// CHECKING THE WEAPON LEVEL ==================
		case WeaponState.E_FULLY_UPGRADED:
			NavigationManager.Instance.LaunchSwitch( parentPanel, upgradePanel.GetComponent<UIPanel>(), ETransitionType.FromLeft );

			upgradePanel.Init( eWeapon );

			break;
		
		// EQUIPPING WEAPON =============================
		case WeaponState.E_NOT_EQUIPPED:
			MissionVariables.SetCurrentEquippedWeapon(AbstractWeapon.GetWeaponTypeByWeapon(eWeapon), eWeapon);
			break;
			
		// DEFAULT =================================================================================================================
		default:

			break;
		}

		// Every path, including the default one, refreshes so the card matches the new shop and
		// equipment state.
		Refresh();
	}
}
