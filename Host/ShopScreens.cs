// The shop's screens in the "MainMenu" scene: weapons with their upgrade screen, air supports (and the big lottery), the
// offers, and the shop's popups (coin packs, in-app purchase under way, floating texts, lottery, daily gift), with the
// serialized fields their scripts read. Art is left blank. The map and the navigation bar link to the panels below.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class ShopScreens
	{
		// The weapons screen lists the weapons in the order the ranks unlock them.
		static readonly AbstractWeapon.EWeapon[] Weapons =
		{
			AbstractWeapon.EWeapon.E_SIMPLERIFLE, AbstractWeapon.EWeapon.E_MORTAR, AbstractWeapon.EWeapon.E_NAPALM,
			AbstractWeapon.EWeapon.E_SHOTGUN, AbstractWeapon.EWeapon.E_MACHINEGUN, AbstractWeapon.EWeapon.E_GRENADE,
			AbstractWeapon.EWeapon.E_FLAMETHROWER, AbstractWeapon.EWeapon.E_BOMBTRAIL, AbstractWeapon.EWeapon.E_MINESDROPER
		};
		static readonly KeyValuePair<string, AirSupportManager.EDropType>[] AirSupports =
		{
			new KeyValuePair<string, AirSupportManager.EDropType>(StaticGameData.airSupportFieldRepair, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_HEALTH),
			new KeyValuePair<string, AirSupportManager.EDropType>(StaticGameData.airSupportSupplies, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_NORMAL),
			new KeyValuePair<string, AirSupportManager.EDropType>(StaticGameData.airSupportIncendiaryBombing, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM),
			new KeyValuePair<string, AirSupportManager.EDropType>(StaticGameData.airSupportAmmoRecovery, AirSupportManager.EDropType.E_DROP_TYPE_CRATE_AMMO),
			new KeyValuePair<string, AirSupportManager.EDropType>(StaticGameData.airSupportAreaBombing, AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_EXPLOSIVE)
		};
		static readonly string[] CoinPacks = { "CoinPackVerySmall", "CoinPackSmall", "CoinPackMedium", "CoinPackBig", "CoinPackVeryBig" };

		static PopupDollar _coinsPopup;
		static PopupBuyingInApp _buyingPopup;
		static SkippableFloatingText _floatingText;
		static PopupLotteryBFF _lotteryPopup;
		static DailyGiftBFF _dailyGiftPopup;
		static PromoItem _promoItem;
		static GameObject _restorePage;

		/// The screens of this scene (WeaponPanelBFF, AirSupportPanelBFF, PromoMenuScreen).
		public static UIPanel WeaponPanel { get; private set; }
		public static UIPanel AirSupportPanel { get; private set; }
		public static UIPanel PromoPanel { get; private set; }

		/// The daily gift popup prefab the map shows (MapMenuScreenBFF.dailyGift).
		public static DailyGiftBFF DailyGiftPopup
		{
			get
			{
				CreatePrefabs();
				return _dailyGiftPopup;
			}
		}

		/// Builds the screens under the UI camera (after the top banner), gives the persistent game prefab its shop popups,
		/// and links the top banner's promo button to the offers screen.
		public static void Build(GameObject camera, GameObject valbezoGamePrefab)
		{
			CreatePrefabs();
			CoinsPopupManager coins = valbezoGamePrefab.GetComponentInChildren<CoinsPopupManager>(true);
			Set(coins, "_coinsPopup", _coinsPopup);
			Set(coins, "_buyingPopup", _buyingPopup);
			Set(coins, "_floatingTextPrefab", _floatingText);
			// The lottery asks the war goodies manager (kept with the game) whether war goodies are left to win.
			if (valbezoGamePrefab.GetComponentInChildren<WarGoodiesManager>(true) == null)
			{
				Engine.CreatePrefab(() => Child(valbezoGamePrefab, "WarGoodiesManager", typeof(WarGoodiesManager)));
			}

			UpgradeScreenBFF upgrade = CreateUpgrade(camera);
			WeaponPanel = CreateWeapons(camera, upgrade);
			upgrade.backButtonDestination = WeaponPanel;
			AirSupportPanel = CreateAirSupport(camera);
			PromoPanel = CreatePromo(camera);

			GameObject promoButton = camera.transform.Find("Panel_TopBanner/Button_Promo").gameObject;
			if (promoButton.GetComponent<UINavigation>() == null)
			{
				promoButton.AddComponent<UINavigation>()._Destination = PromoPanel;
			}
		}

		static void CreatePrefabs()
		{
			if (_coinsPopup != null)
			{
				return;
			}
			Engine.CreatePrefab(delegate()
			{
				_coinsPopup = CreateCoinsPopup();
				_buyingPopup = CreateBuyingPopup();
				_floatingText = CreateFloatingText();
				_lotteryPopup = CreateLotteryPopup();
				_dailyGiftPopup = CreateDailyGiftPopup();
				_promoItem = CreatePromoItem();
				_restorePage = CreateRestorePage();
				return _coinsPopup;
			});
		}

		static UISprite Sprite(GameObject parent, string name)
		{
			return Child<UISprite>(parent, name);
		}

		// A price tag: the entry's price in Label_Price, next to a dollar sign.
		static GameObject Price(GameObject parent, Type entryType)
		{
			GameObject price = Child(parent, "Price", entryType);
			Set(price.GetComponent(entryType), "_priceLabel", Label(price, "Label_Price", null));
			Sprite(price, "Sprite_Dollar");
			return price;
		}

		// The rank an item waits for (WeaponItemLockedBFF fills the labels).
		static void Locked(GameObject parent)
		{
			GameObject locked = Child(parent, "Locked", typeof(WeaponItemLockedBFF));
			Label(locked, "Label_RequiredRank", "Menu_RequiredRank");
			Label(locked, "Label_Rank", null);
			Label(locked, "Label_RemainingRankNumber", null);
		}

		internal static UIPanel CreateWeapons(GameObject camera, UpgradeScreenBFF upgrade)
		{
			GameObject panel = Child(camera, "Panel_Weapons", typeof(UIPanel), typeof(WeaponPanelBFF));
			panel.SetActive(false);
			WeaponPanelBFF weapons = panel.GetComponent<WeaponPanelBFF>();
			Label(panel, "Label_Title", "Menu_WeaponsTitle");
			weapons.backButton = Navigation(panel, "Button_Back", null, "Menu_Back").GetComponent<UIButton>();
			weapons.upgradePanel = upgrade;
			weapons.activeColor = Color.white;
			weapons.inactiveColor = new Color(0.5f, 0.5f, 0.5f);
			weapons.equipTextColor = new Color(0.2f, 0.6f, 1f);
			weapons.buyTextColor = new Color(0.3f, 0.8f, 0.2f);
			weapons.upgradeTextColor = new Color(1f, 0.7f, 0.1f);
			weapons.fullTextColor = Color.white;
			Set(weapons, "_brandBoostSprite", Sprite(panel, "Sprite_BrandBoost"));
			// _tutoMenuManager: the menus' tutorial hints, linked by the menus once built.
			foreach (AbstractWeapon.EWeapon weapon in Weapons)
			{
				CreateWeaponItem(panel, weapons, weapon);
			}
			return panel.GetComponent<UIPanel>();
		}

		// One box of the weapons screen: the names are those WeaponItemBFF and its parts look for.
		static void CreateWeaponItem(GameObject panel, WeaponPanelBFF weapons, AbstractWeapon.EWeapon weapon)
		{
			string name = AbstractWeapon.weaponInfoByWeaponType[(int)weapon].name;
			GameObject item = Child(panel, "Item_" + name, typeof(WeaponItemBFF));
			WeaponItemBFF box = item.GetComponent<WeaponItemBFF>();
			box.weaponScreenEvents = weapons;
			box.parentPanel = panel.GetComponent<UIPanel>();
			Set(box, "eWeapon", weapon);
			Label(item, "Label_BoxTitle", name + "_Title");
			Sprite(item, "SlicedSprite_BoxBG");
			Sprite(Child(item, "Weapon"), "Sprite_Weapon");
			Sprite(item, "Sprite_Checked");
			GameObject stars = Child(item, "Stars", typeof(WeaponItemStarButtonBFF));
			for (int i = 1; i <= 4; i++)
			{
				Sprite(stars, "Sprite_Weapon" + i);
				Sprite(stars, "Sprite_EmptyStar" + i);
			}
			Locked(item);
			Price(item, typeof(SerializedPriceEntry));
			GameObject action = Button(item, "Button_Action", item, "ActionButtonClick", null);
			Sprite(action, "BgButton_BoxTitle");
			Label(action, "Label_Action", "Menu_Buy");
			box.hiddingPanel = Child<UIPanel>(item, "Panel_Hidding");
		}

		internal static UpgradeScreenBFF CreateUpgrade(GameObject camera)
		{
			GameObject panel = Child(camera, "Panel_Upgrade", typeof(UIPanel), typeof(UpgradeScreenBFF));
			panel.SetActive(false);
			UpgradeScreenBFF upgrade = panel.GetComponent<UpgradeScreenBFF>();
			Set(upgrade, "_weaponTitle", Label(panel, "Label_WeaponTitle", null));
			SerializedPriceEntry[] slots = new SerializedPriceEntry[4];
			for (int i = 0; i < slots.Length; i++)
			{
				GameObject slot = Child(panel, "Upgrade" + (i + 1), typeof(SerializedPriceEntry));
				slots[i] = slot.GetComponent<SerializedPriceEntry>();
				Sprite(slot, "Sprite_Upgrade");
				Label(slot, "Label_UpgradeTitle", null);
				Label(slot, "Label_UpgradeDesc", null);
				Set(slots[i], "_priceLabel", Label(slot, "Label_Price", null));
				Label(Sprite(slot, "Sprite_Owned").gameObject, "Label_Owned", "Menu_Owned");
				Button(slot, "Button_Buy", slot, "OnBuyButtonClick", "Menu_Buy");
			}
			Set(upgrade, "_upgradeSlots", slots);
			Button(panel, "Button_Back", panel, "OnBackClick", "Menu_Back");
			return upgrade;
		}

		internal static UIPanel CreateAirSupport(GameObject camera)
		{
			GameObject panel = Child(camera, "Panel_AirSupport", typeof(UIPanel), typeof(AirSupportPanelBFF));
			panel.SetActive(false);
			AirSupportPanelBFF airSupport = panel.GetComponent<AirSupportPanelBFF>();
			Label(panel, "Label_Title", "Menu_AirSupportTitle");
			airSupport.backButton = Navigation(panel, "Button_Back", null, "Menu_Back").GetComponent<UIButton>();
			Set(airSupport, "_watchVideoPanel", Child<UIPanel>(panel, "Panel_WatchVideo"));
			foreach (KeyValuePair<string, AirSupportManager.EDropType> support in AirSupports)
			{
				GameObject item = Child(panel, "Item_" + support.Key, typeof(AirSupportItemBFF));
				AirSupportItemBFF box = item.GetComponent<AirSupportItemBFF>();
				box.airSupportName = support.Key;
				box.airSupportType = support.Value;
				Label(item, "Label_Title", support.Key + "_Title");
				// the item's first button is its action button
				Label(Button(item, "Button_Action", item, "ActionButtonClick", null), "Label_ActionText", null);
				Sprite(item, "Sprite_Crate");
				Locked(item);
				Transform price = Price(item, typeof(SerializedPriceEntry)).transform;
				Set(box, "_labelNormalPrice", price.Find("Label_Price").GetComponent<UILabel>());
				Set(box, "_spriteDollar", price.Find("Sprite_Dollar").GetComponent<UISprite>());
			}

			GameObject lottery = Child(panel, "Item_BigLottery", typeof(BigLotteryPriceItemBFF));
			BigLotteryPriceItemBFF lotteryPrice = lottery.GetComponent<BigLotteryPriceItemBFF>();
			Set(lotteryPrice, "_shopEntryName", "BigLottery");
			Set(lotteryPrice, "popupLottery", _lotteryPopup);
			Label(lottery, "Label_Title", StaticGameData.bigLottery + "Name");
			Set(lotteryPrice, "_priceLabel", Label(lottery, "Label_Price", null));
			Button(lottery, "Button_Buy", lottery, "OnBuyButtonClick", "Menu_Buy");
			return panel.GetComponent<UIPanel>();
		}

		static UIPanel CreatePromo(GameObject camera)
		{
			GameObject panel = Child(camera, "Panel_Promo", typeof(UIPanel), typeof(PromoMenuScreen));
			panel.SetActive(false);
			PromoMenuScreen promo = panel.GetComponent<PromoMenuScreen>();
			Label(panel, "Label_Title", "Menu_OffersTitle");
			// Back returns through the history (the back key taps it), leaving from this screen.
			UINavigation back = Navigation(panel, "Button_Back", null, "Menu_Back");
			back._Source = panel.GetComponent<UIPanel>();
			back._isExitButton = true;
			UIPanel dots = Child<UIPanel>(panel, "Panel_Dots");
			GameObject scroll = Child(panel, "ScrollView", typeof(UIPanel), typeof(UIScrollView), typeof(SlidingPanelPagedButtons));
			SlidingPanelPagedButtons pages = scroll.GetComponent<SlidingPanelPagedButtons>();
			Set(pages, "_refPanelForDots", dots);
			Set(pages, "_spriteName", "MainMenu_PageDot");
			Set(pages, "_initialSize", new Vector3(20f, 20f, 1f));
			UIGrid grid = Child<UIGrid>(scroll, "Grid");
			grid.cellWidth = 1300f;
			Set(promo, "_gridPannel", grid);
			Set(promo, "_promoItemPrefab", _promoItem);
			Set(promo, "_restorePurchasePrefab", _restorePage);
			return panel.GetComponent<UIPanel>();
		}

		// A page of the offers screen (PromoMenuScreen fills it from the shop entry).
		static PromoItem CreatePromoItem()
		{
			GameObject page = Child(null, "PromoItem", typeof(PromoItem), typeof(BoxCollider), typeof(UIDragScrollView));
			Label(page, "Label_Page", null);
			Label(page, "Label_Title", null);
			Label(page, "Label_SubTitle", null);
			Label(page, "Label_Desc", null);
			GameObject price = Price(page, typeof(PromoMenuSerializedPriceEntry));
			Button(price, "Button_Buy", price, "OnBuyButtonClick", "Menu_Buy");
			Set(page.GetComponent<PromoItem>(), "entries", new List<SerializedPriceEntry> { price.GetComponent<SerializedPriceEntry>() });
			return page.GetComponent<PromoItem>();
		}

		// The last page of the offers screen when the store can restore purchases.
		static GameObject CreateRestorePage()
		{
			GameObject page = Child(null, "Panel_Restore", typeof(UIPanel), typeof(BoxCollider), typeof(UIDragScrollView));
			Label(page, "Label_Page", null);
			Button(page, "Button_Restore", null, "OnRestoreClicked", "Menu_Restore");
			return page;
		}

		// The coins popup: the coin packs sold in the store (in-app purchases), or a word when the build sells none.
		static PopupDollar CreateCoinsPopup()
		{
			GameObject root = Child(null, "PopupDollar", typeof(UIPanel), typeof(PopupDollar));
			Label(root, "Label_Title", "Menu_CoinsPopup_Title");
			GameObject inApp = Child(root, "InApp");
			foreach (string pack in CoinPacks)
			{
				GameObject item = Child(inApp, pack, typeof(DollarPurchaseItem));
				DollarPurchaseItem purchase = item.GetComponent<DollarPurchaseItem>();
				Set(purchase, "inAppName", pack);
				Set(purchase, "_amountLabel", Label(item, "Label_Amount", null));
				Set(purchase, "_freeAmountLabel", Label(item, "Label_FreeAmount", null));
				Set(purchase, "_freeLabel", Label(item, "Label_Free", "Menu_Free"));
				Set(purchase, "_realMoneyPrice", Label(item, "Label_Price", null));
				Button(item, "Button_Buy", item, "ActionClick", "Menu_Buy");
			}
			GameObject noInApp = Child(root, "NoInApp");
			Label(noInApp, "Label_NoInApp", "Menu_CoinsPopup_NoInApp");
			PopupDollar popup = root.GetComponent<PopupDollar>();
			Set(popup, "_inAppGameObject", inApp);
			Set(popup, "_noInAppGameObject", noInApp);
			Button(root, "Button_Close", root, "OnExit", "Menu_Close");
			return popup;
		}

		// Shown while the store handles an in-app purchase, then its answer with an OK button.
		static PopupBuyingInApp CreateBuyingPopup()
		{
			GameObject root = Child(null, "PopupBuyingInApp", typeof(UIPanel), typeof(PopupBuyingInApp));
			PopupBuyingInApp popup = root.GetComponent<PopupBuyingInApp>();
			Set(popup, "_label", Label(root, "Label_Status", null));
			Set(popup, "_hideOnResult", Sprite(root, "Sprite_Waiting").gameObject);
			Set(popup, "_button", Button(root, "Button_Ok", root, "OnClick", "Menu_Ok").GetComponent<UIButton>());
			return popup;
		}

		static SkippableFloatingText CreateFloatingText()
		{
			GameObject root = Child(null, "FloatingText", typeof(UIPanel), typeof(BoxCollider), typeof(SkippableFloatingText));
			Set(root.GetComponent<SkippableFloatingText>(), "_label", Label(root, "Label", null));
			return root.GetComponent<SkippableFloatingText>();
		}

		// A gift, or a lottery box opened by its button (daily gift, big lottery bought in the air support screen).
		static PopupLotteryBFF CreateLotteryPopup()
		{
			GameObject root = Child(null, "PopupLottery", typeof(UIPanel), typeof(PopupLotteryBFF));
			PopupLotteryBFF lottery = root.GetComponent<PopupLotteryBFF>();
			lottery.title = Label(root, "Label_Title", null);
			lottery.description = Label(root, "Label_Desc", null);
			GiftSprites(lottery, root);
			lottery.smallLottery = Sprite(root, "Sprite_SmallLottery");
			lottery.bigLottery = Sprite(root, "Sprite_BigLottery");
			lottery.warGoodie = Sprite(root, "Sprite_WarGoodie");
			lottery.buttonLabel = Label(Button(root, "Button_Open", root, "OnOpenClick", null), "Label", null);
			lottery.smallLotteryProbability = new LotteryProbablity { supplies = 20, fieldRepair = 25, ammoRecovery = 20, areaBombing = 5, incendiaryBombing = 5, dollar = 20, wargoodie = 5 };
			lottery.bigLotteryProbability = new LotteryProbablity { supplies = 10, fieldRepair = 10, ammoRecovery = 10, areaBombing = 20, incendiaryBombing = 20, dollar = 20, wargoodie = 10 };
			Set(lottery, "_warGoodiesPopup", StaticGameData.warGoodyCollections.Select(c => (AbstractValbezoPopup)BattlefieldScene.WarGoodyPopup(c.Name)).ToArray());
			return lottery;
		}

		// Five days of gifts; today's is given by the accept button.
		static DailyGiftBFF CreateDailyGiftPopup()
		{
			GameObject root = Child(null, "PopupDailyGift", typeof(UIPanel), typeof(DailyGiftBFF));
			DailyGiftBFF gift = root.GetComponent<DailyGiftBFF>();
			Label(root, "Label_Title", "DailyGift_Title");
			DailyGiftItemBFF[] days = new DailyGiftItemBFF[5];
			for (int i = 0; i < days.Length; i++)
			{
				GameObject day = Child(root, "Day" + (i + 1), typeof(DailyGiftItemBFF));
				DailyGiftItemBFF item = days[i] = day.GetComponent<DailyGiftItemBFF>();
				item.dailyGiftName = "DailyGiftDay" + (i + 1);
				item.dailyGiftPercentage = new DailyGiftProbability { smallLottery = 30 - 5 * i, bigLottery = 5 + 5 * i, dollars = 35, airSupport = 30 };
				item.airSupportPercentage = new AirSupportDailyGiftProbablity { supplies = 20, fieldRepair = 30, ammoRecovery = 20, areaBombing = 15, incendiaryBombing = 15 };
				item.background = Sprite(day, "Sprite_Background");
				Label(day, "Label_Day", "DailyGift_Day" + (i + 1));
				item.giftName = Label(day, "Label_GiftName", null);
				item.checkSprite = Sprite(day, "Sprite_Check");
				item.crossSprite = Sprite(day, "Sprite_Cross");
				item.smallLotterySprite = Sprite(day, "Sprite_SmallLottery");
				item.bigLotterySprite = Sprite(day, "Sprite_BigLottery");
				GiftSprites(item, day);
			}
			gift.day1 = days[0];
			gift.day2 = days[1];
			gift.day3 = days[2];
			gift.day4 = days[3];
			gift.day5 = days[4];
			gift.popupLottery = _lotteryPopup;
			Button(root, "Button_Accept", root, "OnAcceptClick", "Menu_Ok");
			return gift;
		}

		// The money and air support sprites of a gift (the same fields on the lottery popup and on a daily gift's day).
		static void GiftSprites(Component gift, GameObject parent)
		{
			Set(gift, "dollars", Sprite(parent, "Sprite_Dollars"));
			foreach (string airSupport in new[] { "Supplies", "Ammo", "Explosive", "Burning", "Health" })
			{
				Set(gift, "airSupport" + airSupport + "Sprite", Sprite(parent, "Sprite_" + airSupport));
			}
		}
	}
}
