using System;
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

		static GameObject RunUntil(Func<GameObject> found)
		{
			for (int i = 0; i < 300 && found() == null; i++)
			{
				Engine.Frame();
			}
			return found();
		}

		static string Text(string path)
		{
			return Commands.Find(path).GetComponent<UILabel>().text;
		}

		// Boots (answering the age question on a new save) and opens the panel once the title is shown.
		static string Start(int money, UIPanel panel = null, string folder = null)
		{
			folder = World.Fresh(folder);
			Boot.Start();
			GameObject yes = RunUntil(() => Commands.Find("UIRoot/Camera/Panel_Title") ?? Commands.Find(Popups + "COPPAPopup/Button_Yes"));
			if (yes.name == "Button_Yes")
			{
				Commands.Click(Popups + "COPPAPopup/Button_Yes");
			}
			RunUntil(() => NavigationManager.IsSwitching ? null : Commands.Find("UIRoot/Camera/Panel_Title"));
			Shop.Instance.GetShopItem(Shop.Instance.MoneyName).Give(money);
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
			Assert.Equal(900, Shop.Instance.CurrentMoney);
			Assert.Equal("900", Text("UIRoot/Camera/Panel_TopBanner/Label_Money"));
			Assert.NotEqual("Buy", Text(Weapons + "Item_PowerRifle/Button_Action/Label_Action"));

			Start(0, null, folder);
			Assert.True(Shop.Instance.GetGameItem("PowerRifle").IsOwned);
			Assert.Equal(900, Shop.Instance.CurrentMoney);
		}

		[Fact]
		public void WithTooLittleMoneyThePurchaseIsRefusedAndCoinsAreOffered()
		{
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
			Assert.Equal("Please wait...", Text(Popups + "PopupBuyingInApp/Label_Status"));
			Commands.Wait(1f);
			Assert.Equal("The purchase failed.", Text(Popups + "PopupBuyingInApp/Label_Status"));
			Assert.True(Commands.Click(Popups + "PopupBuyingInApp/Button_Ok"));
			Assert.Equal(60, Shop.Instance.CurrentMoney);

			Commands.Click(Popups + "PopupDollar/Button_Close");
			Commands.Click("UIRoot/Camera/Panel_TopBanner/Button_Promo");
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
			UpgradeScreenBFF upgrades = ShopScreens.UpgradePanel.GetComponent<UpgradeScreenBFF>();
			NavigationManager.LaunchSwitchStatic(null, ShopScreens.UpgradePanel, ETransitionType.None);
			upgrades.Init(AbstractWeapon.EWeapon.E_MORTAR);
			Assert.False(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy").GetComponent<UIButton>().isEnabled);
			Commands.Click("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy");
			Assert.Equal(1000, Shop.Instance.CurrentMoney);

			Commands.Click("UIRoot/Camera/Panel_Upgrade/Button_Back");
			Commands.Wait(1f);
			Commands.Click(Weapons + "Item_PowerRifle/Button_Action");
			Commands.Click(Weapons + "Item_PowerRifle/Button_Action");
			Commands.Wait(1f);
			Assert.Equal("Heavy bullets", Text("UIRoot/Camera/Panel_Upgrade/Upgrade1/Label_UpgradeTitle"));
			Commands.Click("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy");
			Assert.Equal(1000 - 100 - 150, Shop.Instance.CurrentMoney);
			Assert.True(Shop.Instance.GetGameItem("PowerRifleDamageImproved").IsOwned);
			Assert.NotNull(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Sprite_Owned"));
			Assert.Null(Commands.Find("UIRoot/Camera/Panel_Upgrade/Upgrade1/Button_Buy"));
		}
	}
}
