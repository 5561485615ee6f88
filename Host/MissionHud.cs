// The battlefield HUD's weapon slots, score widgets and buttons, and the pause panel's buttons, added to the HUD the battlefield
// builds (HUDInGameBFFControl reads them as the scene's inspector would give them).
using System.Linq;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionHud
	{
		static PopupConfirm _confirmPopup;
		static PopupConfirmExitGame _exitGamePopup;
		static PopupTutoBFF[] _helpPopups;
		static PopupFreeAirSupportGiftBFF _giftPopup;
		static PopupArmorPurchase _armorPopup;
		static UIPanel _airSupportPanel;

		// The HUD's slot per weapon: its field and the slot's name.
		static readonly string[,] Slots =
		{
			{ "simpleRifleStuff", "Slot_Rifle" }, { "ShotgunStuff", "Slot_Shotgun" }, { "mortarStuff", "Slot_Mortar" },
			{ "grenadeStuff", "Slot_Grenade" }, { "machinegunStuff", "Slot_MachineGun" }, { "flamethrowerStuff", "Slot_Flamethrower" },
			{ "napalmStuff", "Slot_Napalm" }, { "bombtrailStuff", "Slot_BombTrail" }, { "mineDropperStuff", "Slot_MineDropper" },
		};

		/// Extends the scene's HUD (built just before, not yet awake).
		public static void Build()
		{
			HUDInGameBFFControl hud = UnityEngine.Object.FindObjectOfType<HUDInGameBFFControl>();
			GameObject go = hud.gameObject;
			GameObject panel = hud.permanentPanel.gameObject;
			for (int i = 0; i < Slots.GetLength(0); i++)
			{
				Set(hud, Slots[i, 0], Slot(panel, Slots[i, 1]));
			}
			hud._BunkerLifeSprite = Replace(hud._BunkerLifeSprite, Child<UISprite>(Button(panel, "Button_BunkerLife", go, "BunkerLifeButtonClick", null), "Sprite_Life"));
			hud._BunkerShieldSprite = Replace(hud._BunkerShieldSprite, Child<UISprite>(Button(panel, "Button_BunkerShield", go, "BunkerShieldButtonClick", null), "Sprite_Shield"));
			hud.AirSupportButton = Replace(hud.AirSupportButton, Button(panel, "Button_AirSupport", go, "AirSupportButtonClick", null).GetComponent<UIButton>());
			Button(panel, "Button_WeaponMenu", go, "OnWeaponMenuButtonClick", null);
			Button(panel, "Button_Zoom", go, "onAskZoom", null);
			foreach (string help in new[] { "OnTapHelp", "OnLongPressHelp", "OnDoubleLongPressHelp", "OnDoubleSlideHelp" })
			{
				Button(panel, "Button_" + help.Substring(2), go, help, null);
			}
			ScoreHUD score = hud.scoreHud;
			score.newHighScore = Replace(score.newHighScore, Label(panel, "Label_NewHighScore", null));
			score.cup = Replace(score.cup, Child<UISprite>(panel, "Sprite_Cup"));
			score.noCup = Replace(score.noCup, Child<UISprite>(panel, "Sprite_NoCup"));
			// The multiplier: "xN" while a kill streak lasts, and its splash played once (hidden when its tweens end).
			UILabel combo = Label(panel, "Label_Combo", null);
			combo.text = "Combo";
			combo.gameObject.SetActive(false);
			score.multiplierCombo = Replace(score.multiplierCombo, combo);
			for (int m = 2; m <= 5; m++)
			{
				UILabel multiplier = Label(panel, "Label_Multiplier" + m, null);
				multiplier.text = "x" + m;
				multiplier.gameObject.SetActive(false);
				GameObject splash = Child(panel, "Sprite_MultiplierSplash" + m, typeof(UISprite), typeof(TweenScale), typeof(TweenAlpha));
				splash.SetActive(false);
				Set(score, "multiplier" + m, Replace((UIWidget)Get(score, "multiplier" + m), multiplier));
				Set(score, "multiplier" + m + "Splash", Replace((UIWidget)Get(score, "multiplier" + m + "Splash"), splash.GetComponent<UISprite>()));
			}
			if (hud.pausePanel.GetComponent<BriefPanelBFF>().playButton == null)
			{
				Engine.CreatePrefab(() => PausePanel(hud.pausePanel));
			}
			if (_confirmPopup == null)
			{
				Engine.CreatePrefab(CreatePopups);
			}
			hud.PopupConfirmSurrender = hud.PopupConfirmSurrender ?? _confirmPopup;
			hud.PopupConfirmExitGame = hud.PopupConfirmExitGame ?? _exitGamePopup;
			hud.freeAirSupportPopup = hud.freeAirSupportPopup ?? _giftPopup;
			string[] helps = { "_helpTapPopup", "_helpLongPressPopup", "_helpDoubleLongPressPopup", "_helpDoubleSlidePopup" };
			for (int i = 0; i < helps.Length; i++)
			{
				Set(hud, helps[i], _helpPopups[i]);
			}
			Set(hud, "_bunkerShieldPopup", _armorPopup);
			// The air support screen the HUD opens: the shop's air supports, each bought or called from its item.
			_airSupportPanel = _airSupportPanel ?? Engine.CreatePrefab(() => ShopScreens.CreateAirSupport(null));
			hud.airSupportPanel = _airSupportPanel;
			if (UnityEngine.Object.FindObjectOfType<AnchorPopup>() == null)
			{
				Child(hud.Camera_HUD.gameObject, "Anchor_Popup", typeof(AnchorPopup));
			}
		}

		// The HUD's popups: the yes/no questions (surrender; leaving the game from an unloseable tutorial), the gestures'
		// help, the free air support gift, the armour purchase.
		static PopupConfirm CreatePopups()
		{
			_confirmPopup = MenuScreens.CreateConfirmPopup<PopupConfirm>("PopupConfirm");
			_exitGamePopup = MenuScreens.CreateConfirmPopup<PopupConfirmExitGame>("PopupConfirmExitGame");
			_helpPopups = new[] { "Tap", "LongPress", "DoubleLongPress", "DoubleSlide" }.Select(HelpPopup).ToArray();
			_giftPopup = GiftPopup();
			_armorPopup = ArmorPopup();
			return _confirmPopup;
		}

		// A gesture's help: how to fire with the mouse, a touch screen or a pad (the one in use shows); OK after a second.
		static PopupTutoBFF HelpPopup(string gesture)
		{
			GameObject go = Child(null, "PopupHelp" + gesture, typeof(UIPanel), typeof(PopupTutoBFF));
			PopupTutoBFF popup = go.GetComponent<PopupTutoBFF>();
			GameObject ok = Button(go, "Button_Ok", go, "OnClickOK", "Menu_Ok");
			ok.SetActive(false);
			Set(popup, "_buttonOk", ok.GetComponent<UIButton>());
			foreach (string input in new[] { "Mouse", "Touch", "Pad" })
			{
				Set(popup, "_specific" + input + "InputChild", Label(go, "Label_Help" + input, null).gameObject);
			}
			return popup;
		}

		// The free air support given on a map that gives one to a player who has none: its icon shows.
		static PopupFreeAirSupportGiftBFF GiftPopup()
		{
			PopupFreeAirSupportGiftBFF popup = Child(null, "PopupFreeAirSupportGift", typeof(UIPanel), typeof(PopupFreeAirSupportGiftBFF)).GetComponent<PopupFreeAirSupportGiftBFF>();
			GameObject go = popup.gameObject;
			Set(popup, "titleLabel", Label(go, "Label_Title", null));
			Set(popup, "descLabel", Label(go, "Label_Desc", null));
			foreach (string icon in new[] { "Explosive", "Burn", "Ammo", "Health", "Supplies" })
			{
				Set(popup, "airSupport" + icon, Child<UISprite>(go, "Sprite_AirSupport" + icon));
			}
			Button(go, "Button_Ok", go, "OnClickOK", "Menu_Ok");
			return popup;
		}

		// The armour repair: its price and Buy (the tutorial's free repair or the paid one), OK.
		static PopupArmorPurchase ArmorPopup()
		{
			PopupArmorPurchase popup = Child(null, "PopupArmorPurchase", typeof(UIPanel), typeof(PopupArmorPurchase)).GetComponent<PopupArmorPurchase>();
			GameObject go = popup.gameObject;
			Set(popup, "_buttonOk", Button(go, "Button_Ok", go, "OnClickOK", "Menu_Ok").GetComponent<UIButton>());
			Set(popup, "_tutoObject", Label(go, "Label_Tuto", null).gameObject);
			Set(popup, "_inAppObject", Label(go, "Label_InApp", "ArmorPopup_RepairNow").gameObject);
			GameObject price = Child(go, "Price", typeof(ArmorRepairSerializedPriceEntry));
			Set(price.GetComponent<ArmorRepairSerializedPriceEntry>(), "_priceLabel", Label(price, "Label_Price", null));
			Button(price, "Button_Buy", price, "OnBuyButtonClick", "Menu_Buy");
			return popup;
		}

		// One weapon slot: background, ammo count and icon, active/inactive weapon icons, loading bar.
		static WeaponHUD Slot(GameObject parent, string name)
		{
			GameObject slot = Child(parent, name);
			WeaponHUD weapon = new WeaponHUD();
			weapon.SlotSprite = Child<UISprite>(slot, "Sprite_Slot");
			weapon.AmmoCount = Label(slot, "Label_Ammo", null);
			weapon.AmmoSprite = Child<UISprite>(slot, "Sprite_Ammo");
			weapon.WeaponActive = Child<UISprite>(slot, "Sprite_WeaponActive");
			weapon.WeaponInactive = Child<UISprite>(slot, "Sprite_WeaponInactive");
			weapon.WeaponLoadingBarBackground = Child<UISprite>(slot, "Sprite_LoadingBarBackground");
			weapon.WeaponLoadingBar = Child<UISprite>(slot, "Sprite_LoadingBar");
			return weapon;
		}

		// The widget that takes the place of a blank one: the blank's object goes.
		static T Replace<T>(T blank, T widget) where T : Component
		{
			if (blank != null)
			{
				UnityEngine.Object.DestroyImmediate(blank.gameObject);
			}
			return widget;
		}

		// The pause panel (a brief panel in game): Continue resumes, Surrender asks to confirm; the map's texts.
		static UIPanel PausePanel(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			BriefPanelBFF brief = go.GetComponent<BriefPanelBFF>();
			brief.playButton = Button(go, "Button_Play", go, "onStartGame", "Menu_Continue").GetComponent<UIButton>();
			brief.continueButton = Button(go, "Button_Continue", go, "onStartGame", null);
			brief.easyButton = Button(go, "Button_Easy", go, "OnEasyClick", "BriefingMenu_Easy");
			brief.hardButton = Button(go, "Button_Hard", go, "OnHardClick", "BriefingMenu_Hard");
			brief.mapTitle = Label(go, "Label_MapTitle", null);
			brief.missionTitle = Label(go, "Label_MissionTitle", null);
			brief.missionGoal = Label(go, "Label_MissionGoal", null);
			brief.missionDesc = Label(go, "Label_MissionDesc", null);
			brief.highScoreCount = Label(go, "Label_HighScoreCount", null);
			foreach (string medal in new[] { "ServiceCross", "ServiceStar", "SoldierMedal" })
			{
				GameObject button = Button(go, "Button_" + medal, go, "On" + medal + "Click", null);
				Child<UISprite>(button, "SlicedSprite_" + medal);
				Child<UISprite>(button, "SlicedSprite_" + medal + "No");
			}
			UIPanel arrow = Child<UIPanel>(go, "Panel_ArmorTutoArrow");
			arrow.gameObject.SetActive(false);
			Set(brief, "_armorTutoArrow", arrow);
			return panel;
		}
	}
}
