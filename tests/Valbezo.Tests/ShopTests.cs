/*
 * Drives the shop screens by clicking UI paths after a boot to the title: buying weapons and
 * upgrades, refused purchases, in-app packs that only answer with a failure, the daily gift,
 * lottery boxes and offers. Start boots, gives money through the shop's money item and switches to
 * a panel; given the same folder again, it re-reads the earlier save, which is how the tests check
 * what was kept. StartOnMap writes a save past the tutorials so that Play leads to the map and its
 * daily gift. OpenLottery compares owned counts from before and after to tell which single gift
 * was given.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using Valbezo;
using ValbezoHost;
using Xunit;

namespace Valbezo.Tests
{
	// The shop's screens after the host's boot: money is given through the shop as missions give it.
	public class ShopTests
	{
		const string Weapons = "UIRoot/Camera/Panel_Weapons/";
		const string Popups = "UIRoot/Camera/Anchor_Popup/";

		static string Text(string path)
		{
			// A path that isn't found makes Find return null, so this throws rather than returning
			// an empty text.
			return Commands.Find(path).GetComponent<UILabel>().text;
		}

		// Boots (answering the age question on a new save) and opens the panel once the title is shown.
		static string Start(int money, UIPanel panel = null, string folder = null)
		{
			folder = World.StartToTitle(folder);
			// The money is given through the shop's money item, so CurrentMoney and the saved
			// amount both follow it.
			Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(money);
			// Switching from null means no panel is left; the short wait lets the panel show
			// before any click.
			NavigationManager.LaunchSwitchStatic(null, panel ?? ShopScreens.WeaponPanel, ETransitionType.None);
			Commands.Wait(0.2f);
			return folder;
		}

		[Fact]
		public void BuyingAWeaponPaysItsPriceAndTheWeaponStaysOwned()
		{
			string folder = Start(1000);
			Assert.Equal("Buy", Text(Weapons + "Item_PowerRifle/Button_Action/Label_Action"));
			Assert.Equal("100", Text(Weapons + "Item_PowerRifle/Price/Label_Price"));

			Assert.True(Commands.Click(Weapons + "Item_PowerRifle/Button_Action"));
			// 1000 was given and the rifle's listed price is 100, which leaves 900 on both the
			// shop and the banner.
			Assert.Equal(900, Shop.Instance.CurrentMoney);
			Assert.Equal("900", Text("UIRoot/Camera/Panel_TopBanner/Label_Money"));
			Assert.NotEqual("Buy", Text(Weapons + "Item_PowerRifle/Button_Action/Label_Action"));

			// Restarting with 0 money shows that the 900 and the owned rifle come from the save.
			Start(0, null, folder);
			Assert.True(Shop.Instance.GetGameItem("PowerRifle").IsOwned);
			Assert.Equal(900, Shop.Instance.CurrentMoney);
		}

		[Fact]
		public void WithTooLittleMoneyThePurchaseIsRefusedAndCoinsAreOffered()
		{
			// 60 is below the rifle's 100, so money and ownership stay the same and the coin packs
			// are offered instead.
			Start(60);
			Commands.Click(Weapons + "Item_PowerRifle/Button_Action");
			Assert.Equal(60, Shop.Instance.CurrentMoney);
			Assert.False(Shop.Instance.GetGameItem("PowerRifle").IsOwned);
			Assert.NotNull(Commands.Find(Popups + "PopupDollar/InApp/CoinPackSmall/Button_Buy"));
		}

		[Fact]
		public void InAppPurchasesAreAnsweredNotBoughtAndGiveNothing()
		{
			Start(60);
			Commands.Click("UIRoot/Camera/Panel_TopBanner/Button_Cash");
			Commands.Click(Popups + "PopupDollar/InApp/CoinPackSmall/Button_Buy");
			// The status first shows a wait message; a second later it shows the failure, and the
			// money is still 60.
			Assert.Equal("Please wait...", Text(Popups + "PopupBuyingInApp/Label_Status"));
			Commands.Wait(1f);
			Assert.Equal("The purchase failed.", Text(Popups + "PopupBuyingInApp/Label_Status"));
			Assert.True(Commands.Click(Popups + "PopupBuyingInApp/Button_Ok"));
			Assert.Equal(60, Shop.Instance.CurrentMoney);

			Commands.Click(Popups + "PopupDollar/Button_Close");
			Commands.Click("UIRoot/Camera/Panel_TopBanner/Button_Promo");
			// The "No ads" offer fails the same way and stays unowned.
			Assert.Equal("No ads", Text("UIRoot/Camera/Panel_Promo/ScrollView/Grid/PromoItem(Clone)/Label_Title"));
			Commands.Click("UIRoot/Camera/Panel_Promo/ScrollView/Grid/PromoItem(Clone)/Price/Button_Buy");
			Commands.Wait(1f);
			Assert.Equal("The purchase failed.", Text(Popups + "PopupBuyingInApp/Label_Status"));
			Assert.False(Shop.Instance.GetGameItem("NoAdvertisementItem").IsOwned);
		}

		[Fact]
		public void AnUpgradeIsSoldOnlyForAnOwnedWeapon()
		{
			Start(1000);
			UpgradeScreenBFF upgrades = Commands.Find("UIRoot/Camera").transform.Find("Panel_Upgrade").GetComponent<UpgradeScreenBFF>();
			NavigationManager.LaunchSwitchStatic(null, upgrades.GetComponent<UIPanel>(), ETransitionType.None);
			// The mortar is not owned on this save, so its upgrade button is disabled and clicking
			// it leaves the money at 1000.
			upgrades.Init(AbstractWeapon.EWeapon.E_MORTAR);
			Assert.False(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy").GetComponent<UIButton>().isEnabled);
			Commands.Click("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy");
			Assert.Equal(1000, Shop.Instance.CurrentMoney);

			Commands.Click("UIRoot/Camera/Panel_Upgrade/Button_Back");
			Commands.Wait(1f);
			// The first click buys the rifle; the second click, on the now-owned rifle, opens its
			// upgrade panel.
			Commands.Click(Weapons + "Item_PowerRifle/Button_Action");
			Commands.Click(Weapons + "Item_PowerRifle/Button_Action");
			Commands.Wait(1f);
			Assert.Equal("Heavy bullets", Text("UIRoot/Camera/Panel_Upgrade/Upgrade1/Label_UpgradeTitle"));
			Commands.Click("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy");
			// 1000 minus the rifle's 100 minus the upgrade's 150 leaves 750; once bought, the buy
			// button gives way to an owned sprite.
			Assert.Equal(1000 - 100 - 150, Shop.Instance.CurrentMoney);
			Assert.True(Shop.Instance.GetGameItem("PowerRifleDamageImproved").IsOwned);
			Assert.NotNull(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Sprite_Owned"));
			Assert.Null(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy"));
		}

		// What the gifts can be: money and the five air supports.
		static readonly string[] Gifts = { "Dollars", StaticGameData.airSupportSupplies, StaticGameData.airSupportFieldRepair, StaticGameData.airSupportAmmoRecovery, StaticGameData.airSupportAreaBombing, StaticGameData.airSupportIncendiaryBombing };

		static int[] Owned()
		{
			// The counts follow the order of Gifts, so index i means the same gift in the before
			// and after arrays.
			return Gifts.Select(g => Shop.Instance.GetGameItem(g).OwnedCount).ToArray();
		}

		// Opens the lottery popup's box if it is one, closes it, and tells which gift grew.
		static string OpenLottery(int[] before)
		{
			Commands.Click(Popups + "PopupLottery/Button_Open");
			// The popup may need a second Open click and gets one only if it is still there; after
			// the wait it must be gone.
			if (Commands.Find(Popups + "PopupLottery") != null)
			{
				Commands.Click(Popups + "PopupLottery/Button_Open");
			}
			Commands.Wait(0.5f);
			Assert.Null(Commands.Find(Popups + "PopupLottery"));
			int[] after = Owned();
			// Assert.Single fails unless exactly one gift's count rose, and returns that gift's
			// name.
			return Assert.Single(Gifts.Where((g, i) => after[i] > before[i]));
		}

		// A player past the tutorials and the first mission: Play opens the map, and the map the daily gift.
		static string StartOnMap(string folder)
		{
			// With no folder, a new save is written directly as JSON with the age answered, the
			// game launched, the tutorials done and the first map's easy mission won.
			if (folder == null)
			{
				folder = World.Fresh();
				File.WriteAllText(Path.Combine(folder, "usersettings.json"), "{\"2\":{\"AgeCriteriaMet\":true},\"0\":{\"hasLaunchedGame\":true,\"SplashFirstStart\":false,"
					+ "\"hasFinishTuto1\":true,\"hasFinishTuto2\":true,\"hasFinishTuto3\":true,\"hasFinishTutoUpgrade\":true,\"Map_01E_MISSION_EASY\":true}}");
			}
			World.StartToTitle(folder);
			Commands.Click("UIRoot/Camera/Panel_Title/Button_Play");
			Commands.Wait(2f);
			Assert.NotNull(Commands.Find("UIRoot/Camera/Panel_Map"));
			return folder;
		}

		static void SaveStartedDaysAgo(string folder, int days)
		{
			string path = Path.Combine(folder, "usersettings.json");
			// The saved gift start date, stored as DateTime.ToBinary text, is moved back by the
			// given number of days so the next start sees that much time passed; the pattern
			// allows a minus sign because ToBinary of a local time is negative.
			File.WriteAllText(path, Regex.Replace(File.ReadAllText(path), "\"DailyGiftStartDate\":\"-?\\d+\"", "\"DailyGiftStartDate\":\"" + DateTime.Now.AddDays(-days).ToBinary() + "\""));
		}

		[Fact]
		public void TheDailyGiftIsGivenOnceADayOverFiveDays()
		{
			string folder = StartOnMap(null);
			string gift = Popups + "PopupDailyGift/";
			Assert.Equal("MainMenu_DailyBonus_Today", Commands.Find(gift + "Day1/Sprite_Background").GetComponent<UISprite>().spriteName);
			int[] before = Owned();
			Commands.Click(gift + "Button_Accept");
			OpenLottery(before);
			UserSettingsSystem.Instance.Save();
			// The file is saved and read directly to check that day 1 is recorded as given.
			Assert.Contains("\"DailyGiftDay1Given\":1", File.ReadAllText(Path.Combine(folder, "usersettings.json")));

			// The same day: no gift.
			StartOnMap(folder);
			// A restart on the same day shows no gift popup at all.
			Assert.Null(Commands.Find(gift));
			UserSettingsSystem.Instance.Save();

			// The next day: day 2 is today's, day 1 is marked given.
			SaveStartedDaysAgo(folder, 1);
			StartOnMap(folder);
			Assert.Equal("MainMenu_DailyBonus_Today", Commands.Find(gift + "Day2/Sprite_Background").GetComponent<UISprite>().spriteName);
			Assert.True(Commands.Find(gift + "Day1/Sprite_Check").GetComponent<UISprite>().enabled);
			before = Owned();
			Commands.Click(gift + "Button_Accept");
			OpenLottery(before);
			UserSettingsSystem.Instance.Save();

			// Five days on, the cycle starts again from day 1, today.
			SaveStartedDaysAgo(folder, 5);
			StartOnMap(folder);
			Assert.Equal("MainMenu_DailyBonus_Today", Commands.Find(gift + "Day1/Sprite_Background").GetComponent<UISprite>().spriteName);
			Assert.False(Commands.Find(gift + "Day1/Sprite_Check").GetComponent<UISprite>().enabled);
		}

		[Fact]
		public void PriceEntriesBuyTheirEntryAndDoWhatFollows()
		{
			// The big lottery of the air support screen opens at once and gives its gift.
			Start(1000);
			NavigationManager.LaunchSwitchStatic(ShopScreens.WeaponPanel, ShopScreens.AirSupportPanel, ETransitionType.None);
			Commands.Wait(0.2f);
			Commands.Click("UIRoot/Camera/Panel_AirSupport/Item_BigLottery/Button_Buy");
			// The big lottery costs 200 (1000 to 800), and its box opens at once, so its owned
			// count stays 0.
			Assert.Equal(800, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Shop.Instance.GetGameItem("BigLottery").OwnedCount);
			Assert.Equal("Big lottery box", Text(Popups + "PopupLottery/Label_Title"));
			OpenLottery(Owned());

			// An offer bought with game money: owned, paid, and leaving the offers tells a purchase was made.
			Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(2500);
			// The money is read after the gift and after the lottery, which may have given
			// dollars, so only the offer's 2500 is measured.
			int money = Shop.Instance.CurrentMoney;
			Commands.Click("UIRoot/Camera/Panel_TopBanner/Button_Promo");
			Commands.Wait(1f);
			PromoItem offer = ShopScreens.PromoPanel.GetComponentsInChildren<PromoItem>().Single(p => p.transform.Find("Label_Title").GetComponent<UILabel>().text == "Auto repair");
			Assert.Equal("2500", offer.transform.Find("Price/Label_Price").GetComponent<UILabel>().text);
			// The offers all share the name PromoItem(Clone), so the buy button is reached through
			// the offer found by its title; one frame lets the purchase apply.
			UICamera.Notify(offer.transform.Find("Price/Button_Buy").gameObject, "OnClick", null);
			Engine.Frame();
			Assert.True(Shop.Instance.GetGameItem("ArmorAutoRepairItem").IsOwned);
			Assert.Equal(money - 2500, Shop.Instance.CurrentMoney);
			// World.Printed captures the output while leaving the offers, which must include the
			// purchase's analytics event.
			Assert.Contains("[Analytics] offerMenuLeaveWithPurchase", World.Printed(() =>
			{
				Commands.Click("UIRoot/Camera/Panel_Promo/Button_Back");
				Commands.Wait(1f);
			}));
		}

		[Fact]
		public void ALotteryWarGoodyShowsItsCollectionAndIsSaved()
		{
			string folder = Start(1000);
			NavigationManager.LaunchSwitchStatic(ShopScreens.WeaponPanel, ShopScreens.AirSupportPanel, ETransitionType.None);
			Commands.Wait(0.2f);
			// A big lottery box that can only hold a war goody.
			BigLotteryPriceItemBFF item = Commands.Find("UIRoot/Camera/Panel_AirSupport/Item_BigLottery").GetComponent<BigLotteryPriceItemBFF>();
			// The private popupLottery field is read by reflection, and its probabilities are set
			// so that only a war goody can come out.
			PopupLotteryBFF lottery = (PopupLotteryBFF)typeof(BigLotteryPriceItemBFF).GetField("popupLottery", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(item);
			lottery.bigLotteryProbability = new LotteryProbablity { wargoodie = 1 };
			Commands.Click("UIRoot/Camera/Panel_AirSupport/Item_BigLottery/Button_Buy");
			Commands.Click(Popups + "PopupLottery/Button_Open");
			Commands.Click(Popups + "PopupLottery/Button_Open");
			Commands.Wait(0.5f);
			// Single picks the one active popup among any inactive ones.
			PopupWarGoodyBFF popup = UnityEngine.Object.FindObjectsOfType<PopupWarGoodyBFF>().Single(p => p.gameObject.activeInHierarchy);
			Assert.Equal(1, WarGoodiesManager.Instance.NbWarGoodiesCollected);
			Assert.StartsWith("1 / ", popup.transform.Find("Label_Count").GetComponent<UILabel>().text);
			Commands.Click(Commands.PathOf(popup.transform) + "/Button_Ok");
			// The null check also covers a destroyed popup, not only a hidden one.
			Assert.False(popup != null && popup.gameObject.activeInHierarchy);
			// Every collection's goodies are searched for the single one possessed, and its name
			// must be saved as true in the save file.
			string goody = Enumerable.Range(0, StaticGameData.warGoodyCollections.Length).Select(WarGoodiesManager.Instance.GetWarGoodyCollection).SelectMany(c => Enumerable.Range(0, c.NbWarGoodies).Select(c.GetWarGoody)).Single(g => g.Possesed).Name;
			Assert.Contains("\"" + goody + "\":true", File.ReadAllText(Path.Combine(folder, "usersettings.json")));
		}
	}
}
