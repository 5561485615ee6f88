// The battlefield HUD's weapon slots, score widgets and buttons, and the pause panel's buttons, added to the HUD the battlefield
// builds (HUDInGameBFFControl reads them as the scene's inspector would give them).
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionHud
	{
		static PopupConfirm _confirmPopup;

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
			if (hud.pausePanel.GetComponent<BriefPanelBFF>().playButton == null)
			{
				Engine.CreatePrefab(() => PausePanel(hud.pausePanel));
			}
			_confirmPopup = _confirmPopup ?? Engine.CreatePrefab(ConfirmPopup);
			hud.PopupConfirmSurrender = hud.PopupConfirmSurrender ?? _confirmPopup;
			if (UnityEngine.Object.FindObjectOfType<AnchorPopup>() == null)
			{
				Child(hud.Camera_HUD.gameObject, "Anchor_Popup", typeof(AnchorPopup));
			}
		}

		// The yes/no question (surrender): Yes sends the asked function to the asked object.
		static PopupConfirm ConfirmPopup()
		{
			GameObject go = Child(null, "PopupConfirm", typeof(UIPanel), typeof(PopupConfirm));
			PopupConfirm popup = go.GetComponent<PopupConfirm>();
			popup.titleLabel = Label(go, "Label_Title", null);
			popup.descLabel = Label(go, "Label_Desc", null);
			popup.yesButton = Button(go, "Button_Yes", go, "OnClickYes", "Menu_Yes").GetComponent<UIButtonMessage>();
			Button(go, "Button_No", go, "OnClickNo", "Menu_No");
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
