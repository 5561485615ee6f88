/*
 * Runs the weapons screen. Its one-time Init shows the back button only in game, gives every child
 * weapon card the upgrade panel, refreshes them, and registers ShowBrandBoostItem with
 * GiftItemManager. onSwitchMiddle sets banners and the active tab, refreshes all cards, shows the
 * continue button after missions, and during the upgrade tutorial disables the other tabs. The
 * brand boost path shows a sprite, asks Ads for an offer, and grants coins or a shop item from the
 * name returned in the callback.
 */
using Valbezo;
using UnityEngine;

public class WeaponPanelBFF : MonoBehaviour
{
	public UIButton backButton;
	public ButtonContinueBFF buttonContinue;
	public Color activeColor;
	public Color inactiveColor;
	public Color equipTextColor;
	public Color buyTextColor;
	public Color upgradeTextColor;
	public Color fullTextColor;
	public UpgradeScreenBFF upgradePanel;
	[SerializeField] private TutoMenuManagerBFF _tutoMenuManager;

	[SerializeField] private UISprite _brandBoostSprite;

	/// <summary>
	/// Keeps Init to a single run whether it is reached from Start or from onSwitchMiddle.
	/// </summary>
	private bool bInitialised = false;

	private void ShowBrandBoostItem()
	{
		ValbezoDebug.Log("[WeaponPanel] ShowBrandBoostItem. Offer Available: " + Ads.Instance.IsBrandBoostOfferAvailable());
		if (Ads.Instance.IsBrandBoostOfferAvailable())
		{
			_brandBoostSprite.gameObject.SetActive(true);

			// One-shot Android back handler: it hides the sprite and then clears itself.
			NavigationManager.Instance.BackNavigationAndroidHandler = () =>
			{
				_brandBoostSprite.gameObject.SetActive(false);
				NavigationManager.Instance.BackNavigationAndroidHandler = null;
			};

			Ads.Instance.ShowBrandBoostOffer(CallbackToNewItem);
		}
	}

	private void CallbackToNewItem(string itemName)
	{
		ValbezoDebug.Log("[WeaponPanel] Received item: " + itemName);

		_brandBoostSprite.gameObject.SetActive(false);

		// A cancelled offer only hides the sprite.
		if (itemName == "cancelled")
		{
			return;
		}

		// A name without the prefix is logged but still processed below.
		if (!itemName.StartsWith("BrandBoost_"))
		{
			ValbezoDebug.LogError("[WeaponPanel] Item doesn't start with BrandBoost while we expected it to");
		}

		if (itemName.StartsWith("BrandBoost_FreeCoins"))
		{
			int freeCoinCount = 0;
			// The coin count is the suffix after the prefix, e.g. "BrandBoost_FreeCoins50" gives
			// 50; an unparsable suffix leaves 0, so no coins are added.
			int.TryParse(itemName.Replace("BrandBoost_FreeCoins", string.Empty), out freeCoinCount);

			ValbezoDebug.Log("[WeaponPanel] Will give " + freeCoinCount + " free coins");

			Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(freeCoinCount);

			// Progress is saved right after granting so the reward persists.
			UserSettingsSystem.Instance.Save();
			CoinsPopupManager.DisplayShopResultPopup(Shop.EPurchaseResult.E_PURCHASE_SUCCESS);
		}
		else
		{
			// Replace removes every occurrence of the prefix, not only a leading one; e.g.
			// "BrandBoost_X" looks up "X".
			ShopEntry entry = Shop.Instance.GetShopItem( itemName.Replace("BrandBoost_", string.Empty));

			if(entry == null)
			{
				ValbezoDebug.LogError("[WeaponPanel] No such item: " + itemName.Replace("BrandBoost_", string.Empty));
				CoinsPopupManager.DisplayShopResultPopup(Shop.EPurchaseResult.E_PURCHASE_ERROR);
				return;
			}

			entry.Give(1);
			UserSettingsSystem.Instance.Save();
			CoinsPopupManager.DisplayShopResultPopup(Shop.EPurchaseResult.E_PURCHASE_SUCCESS);
		}
	}

	private void onSwitchMiddle()
	{
		_brandBoostSprite.gameObject.SetActive(false);


		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
		if (!ValbezoGame.IsInGame())
		{
			NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
			NavigationBarBFF.Instance.SetCurrentTabButton("Button_Weapons");
		}

		MapMenuScreenBFF.RaiseSceneIsReadyEvent();
		// Init must run before the cards refresh so they already hold the upgrade panel; on the
		// first switch, Init also refreshes every card, so each is refreshed twice.
		Init();

		WeaponItemBFF[] components = GetComponentsInChildren<WeaponItemBFF>();
		foreach ( WeaponItemBFF component in components )
		{
			component.InitOrRefresh();
		}

		if( MainMenuScreenBFF.fromMissions && buttonContinue != null )
		{
			buttonContinue.gameObject.SetActive( true );
		}

		if( TutoManager.ShouldDisplayTutoUpgrade )
		{
			_tutoMenuManager.Activate();
			_tutoMenuManager.DisplayTuto( TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE );

			// Disabling the other tabs keeps the player on the weapons screen until the upgrade
			// tutorial is done.
			NavigationBarBFF.Instance.DisableTabButtonByName( "Button_Back" );
			NavigationBarBFF.Instance.DisableTabButtonByName( "Button_AirSupport" );
			NavigationBarBFF.Instance.DisableTabButtonByName( "Button_Cup" );
			NavigationBarBFF.Instance.DisableTabButtonByName( "Button_Option" );
			if (MainMenuScreenBFF.fromMissions && buttonContinue != null)
			{
				NavigationBarBFF.Instance.DisableTabButton(buttonContinue.GetComponent<TabButtonBFF>());
			}
		}

		if(ValbezoGame.IsInGame())
		{
			backButton.gameObject.SetActive(true);
		}
		else
		{
			backButton.gameObject.SetActive(false);
			NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
		}
	}

	private void onSwitchStartExit()
	{
		if( MainMenuScreenBFF.fromMissions )
		{
			if( buttonContinue != null )
			{
				buttonContinue.gameObject.SetActive( false );
			}
			// The flag is cleared on leaving, so the continue button appears only on the first
			// visit after missions.
			MainMenuScreenBFF.fromMissions = false;
		}

		if( TutoManager.ShouldDisplayTutoUpgrade )
		{
			// Hides the tutorial through the static instance rather than the serialized field used
			// to show it.
			TutoMenuManagerBFF.Instance.HideTuto( TutoMenuManagerBFF.ETuto.E_WEAPON_TO_UPGRADE );
		}
	}

	public void Init()
	{
		if (!bInitialised)
		{
			if( ValbezoGame.IsInGame() )
			{
				backButton.gameObject.SetActive(true);
			}
			else
			{
				backButton.gameObject.SetActive(false);
			}

			WeaponItemBFF[] components = GetComponentsInChildren<WeaponItemBFF>();
			for (int i = 0; i < components.Length; i++)
			{
				components[i].upgradePanel = upgradePanel;
				components[i].InitOrRefresh();
			}

			GiftItemManager.Instance.ShowBrandBoostItem = ShowBrandBoostItem;
			bInitialised = true;
		}
	}

	void Start()
	{
		Init();
	}
}
