// The battlefield's HUD, as far as a mission needs it: the HUD control and its on-screen icons, the panels it
// instantiates (upgrade, weapons, air support, top banner, pause, result screen) and the result screen's medal popup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static partial class BattlefieldScene
	{
		static GameObject _redIconPrefab, _yellowIconPrefab;

		static void CreateHud()
		{
			GameObject root = Child(null, "UI Root (HUD)", typeof(UIRoot), typeof(NavigationManager));
			Camera hudCamera = Child<Camera>(root, "Camera_HUD");
			hudCamera.gameObject.AddComponent<UICamera>();
			UIAnchor anchor = Child<UIAnchor>(hudCamera.gameObject, "Anchor_Panels");
			Child(hudCamera.gameObject, "Anchor_Popup", typeof(AnchorPopup));
			GameObject go = Child(hudCamera.gameObject, "HUD", typeof(HUDInGameBFFControl), typeof(HUDInGameOnScreenIcons));
			HUDInGameBFFControl hud = go.GetComponent<HUDInGameBFFControl>();
			hud.Camera_HUD = hudCamera;
			hud.refAnchorForPanels = anchor;
			hud.permanentPanel = Child<UIPanel>(go, "Panel_Permanent");
			hud.scoreHud = new ScoreHUD();
			hud.scoreHud.scorePoint = Label(hud.permanentPanel.gameObject, "Label_Score", null);
			hud.scoreHud.dollarAmount = Label(hud.permanentPanel.gameObject, "Label_Dollars", null);
			hud.scoreHud.missionTimer = Label(hud.permanentPanel.gameObject, "Label_Timer", null);
			hud.scoreLabelsPool = new Pool { Prefab = _hudLabelPrefab };
			hud.coinLabelsPool = new Pool { Prefab = _hudLabelPrefab };
			hud.scoreTweenStartPositionOffsets = new List<Vector3> { Vector3.zero };
			hud.dollarTweenStartPositionOffsets = new List<Vector3> { Vector3.zero };
			hud.rescueTeamButton = Button(go, "Button_RescueTeam", go, "EndRescueTeam", null);
			Set(hud, "_rescueTeamFillSprite", Child<UISprite>(hud.rescueTeamButton, "Sprite_Fill"));
			// The skip button shows during the rescue countdown only.
			hud.rescueTeam_skipButton = Button(go, "Button_SkipCutscene", go, "OnSkipCutscene", null);
			hud.rescueTeam_skipButton.SetActive(false);
			Button(hud.permanentPanel.gameObject, "Button_Pause", go, "PauseButtonClick", null);
			hud.upgradePanel = _upgradePanel;
			hud.weaponPanel = _weaponPanel;
			hud.airSupportPanel = _airSupportPanel;
			hud.bannerTop = _bannerTop;
			hud.pausePanel = _pausePanel;
			hud.resultScreenPanel = _resultPanel;
			Blanks(hud, go);
			HUDInGameOnScreenIcons icons = go.GetComponent<HUDInGameOnScreenIcons>();
			foreach (string pool in new[] { "_crateAmmoPool", "_crateDollarsPool", "_crateHealthPool", "_crateWarGoodyPool" })
			{
				Set(icons, pool, new Pool { Prefab = _fxPrefab });
			}
			// The border arrows: red for an enemy shooting from outside the view, yellow for one walking there.
			foreach (string colour in new[] { "red", "yellow" })
			{
				OrderedPoolWrapper icon = new OrderedPoolWrapper();
				Set(icon, "_pool", new Pool { Prefab = colour == "red" ? _redIconPrefab : _yellowIconPrefab });
				Set(icons, "_" + colour + "IconPool", icon);
			}
			Blanks(icons, go);
		}

		// The panels the HUD instantiates; saved inactive, each is woken when the HUD shows it.
		static void CreateHudPanels()
		{
			// The weapons and upgrade screens: the menu's own (the HUD links its copies to each other).
			_upgradePanel = Engine.CreatePrefab(() => ShopScreens.CreateUpgrade(null).GetComponent<UIPanel>());
			_weaponPanel = Engine.CreatePrefab(() => ShopScreens.CreateWeapons(null, null));
			_airSupportPanel = Engine.CreatePrefab(() => Panel("Panel_AirSupport", typeof(AirSupportPanelBFF)));
			_bannerTop = Engine.CreatePrefab(CreateBannerTop);
			_pausePanel = Engine.CreatePrefab(() =>
			{
				UIPanel panel = Panel("Panel_Pause", typeof(BriefPanelBFF));
				panel.GetComponent<BriefPanelBFF>().surrenderButton = Button(panel.gameObject, "Button_Surrender", null, null, null);
				return panel;
			});
			_redIconPrefab = Engine.CreatePrefab(() => Child(null, "PFB_Icon_RedArrow", typeof(UISprite)));
			_yellowIconPrefab = Engine.CreatePrefab(() => Child(null, "PFB_Icon_YellowArrow", typeof(UISprite)));
			_medalPopup = Engine.CreatePrefab(MenuScreens.CreateMedalPopup);
			_resultPanel = Engine.CreatePrefab(CreateResultPanel);
		}

		static UIPanel Panel(string name, Type screen)
		{
			GameObject go = Child(null, name, typeof(UIPanel), screen);
			go.SetActive(false);
			return go.GetComponent<UIPanel>();
		}

		static UIPanel CreateBannerTop()
		{
			UIPanel panel = Panel("Panel_TopBanner", typeof(TopBannerScreenEvents));
			TopBannerScreenEvents banner = panel.GetComponent<TopBannerScreenEvents>();
			Set(banner, "_xpBar", Child(panel.gameObject, "Sprite_XpBar", typeof(UISprite), typeof(FillTween)).GetComponent<UISprite>());
			Set(banner, "_xpStats", Counter(panel.gameObject, "Label_XpStats"));
			Set(banner, "_xpWon", Child(panel.gameObject, "Label_XpWon", typeof(UILabel), typeof(TweenScale)).GetComponent<UILabel>());
			Set(banner, "_bannerAds", Child(panel.gameObject, "BannerAds"));
			Blanks(banner, panel.gameObject);
			return panel;
		}

		// The result screen: the labels, sprites and buttons ResultPanelBFF finds by name; the counters count up.
		static UIPanel CreateResultPanel()
		{
			UIPanel panel = Panel("Panel_Result", typeof(ResultPanelBFF));
			GameObject go = panel.gameObject;
			foreach (string name in new[] { "Label_MissionTitle", "Label_Difficulty", "Label_TimeTitleD", "Label_TimeCountD", "Label_BunkerStatusTitle",
				"Label_BunkerStatusGoal", "Label_EnemiesGoal", "Label_ScoreGoal", "Label_HighScoreTitle", "Label_HighScoreCount" })
			{
				Label(go, name, null);
			}
			foreach (string name in new[] { "Label_BunkerStatusCount", "Label_EnemiesCount", "Label_ScoreCount", "Label_MoneyWon", "Label_MoneyWonBonus" })
			{
				Counter(go, name);
			}
			foreach (string name in new[] { "Sprite_BonusGold", "Sprite_x2", "SlicedSprite_ScoreBackground", "Sprite_Check", "SlicedSprite_Dollar",
				"SlicedSprite_ServiceCross", "SlicedSprite_ServiceCrossNo", "SlicedSprite_ServiceStar", "SlicedSprite_ServiceStarNo",
				"SlicedSprite_SoldierMedal", "SlicedSprite_SoldierMedalNo", "Sprite_MissionTitleBG" })
			{
				Child<UISprite>(go, name);
			}
			Label(Button(go, "Button_Action", go, "OnActionClick", null), "Label", null);
			Button(go, "Button_Navigation", go, "ToMenuClick", "Menu_Map");
			Button(go, "Button_ShareScore", go, "OnShareScoreClick", null);
			ResultPanelBFF result = go.GetComponent<ResultPanelBFF>();
			result.serviceCrossButton = Button(go, "Button_ServiceCross", go, "OnServiceCrossClick", null).GetComponent<BoxCollider>();
			result.serviceStarButton = Button(go, "Button_ServiceStar", go, "OnServiceStarClick", null).GetComponent<BoxCollider>();
			result.soldierMedalButton = Button(go, "Button_SoldierMedal", go, "OnSoldierMedalClick", null).GetComponent<BoxCollider>();
			Set(result, "_medalPopup", _medalPopup);
			Set(result, "_newMedalPopup", _medalPopup);
			// The tutorials' weapon popups are sent a medal popup's seven arguments (title, text, medal, earned, objective,
			// then the object and function to call back on OK).
			Set(result, "_bernardLaGachettePopup", _medalPopup);
			Set(result, "_dedeLaBraisePopup", _medalPopup);
			// One popup per rank reached (from the second), shown at a promotion.
			Set(result, "_levelUpPopups", StaticGameData.levels.Skip(1).Select((level, i) => (AbstractValbezoPopup)LevelUpPopup(level, i + 1)).ToArray());
			Set(result, "_levelUpPromo", PromoPopup("PopupLevelUpPromo"));
			Set(result, "_retryPromo", PromoPopup("PopupRetryPromo"));
			Set(result, "_raterPopup", RaterPopup());
			UIPanel dollarBox = Child<UIPanel>(go, "Panel_DollarBoxFree");
			dollarBox.gameObject.SetActive(false);
			Set(result, "_dollarBoxFree", dollarBox);
			Set(result, "_warGoodiesPopup", StaticGameData.warGoodyCollections.Select(c => (AbstractValbezoPopup)WarGoodyPopup(c.Name)).ToArray());
			Blanks(result, go);
			return panel;
		}

		// The promotion: the new rank's insignia, its title and text, OK.
		static SimpleTextPopup LevelUpPopup(ScoreManager.Level level, int index)
		{
			SimpleTextPopup popup = Child(null, "PopupLevelUp_" + index, typeof(UIPanel), typeof(SimpleTextPopup)).GetComponent<SimpleTextPopup>();
			GameObject go = popup.gameObject;
			Child<UISprite>(go, "Sprite_Rank").spriteName = level.levelSpriteName;
			Label(go, "Label_Rank", level.levelKeyLoc);
			popup.titleLabel = Label(go, "Label_Title", null);
			popup.descLabel = Label(go, "Label_Desc", null);
			Button(go, "Button_Ok", go, "OnClickOK", "Menu_Ok");
			return popup;
		}

		// An offer (after a promotion or before a retry): a shop entry at a temporary price with Buy, the armoury, OK.
		static PopupLevelUpPromo PromoPopup(string name)
		{
			PopupLevelUpPromo popup = Child(null, name, typeof(UIPanel), typeof(PopupLevelUpPromo)).GetComponent<PopupLevelUpPromo>();
			GameObject go = popup.gameObject;
			PromoItem item = Child<PromoItem>(go, "PromoItem");
			foreach (string label in new[] { "Label_Title", "Label_SubTitle", "Label_Desc" })
			{
				Label(item.gameObject, label, null);
			}
			GameObject price = Child(item.gameObject, "Price", typeof(PromoMenuSerializedPriceEntry));
			Set(price.GetComponent<PromoMenuSerializedPriceEntry>(), "_priceLabel", Label(price, "Label_Price", null));
			Button(price, "Button_Buy", price, "OnBuyButtonClick", "Menu_Buy");
			Set(item, "entries", new List<SerializedPriceEntry> { price.GetComponent<SerializedPriceEntry>() });
			Set(popup, "_promoItem", item);
			Button(go, "Button_Armory", go, "OnClickArmory", null);
			Button(go, "Button_Ok", go, "OnClickOk", "Menu_Ok");
			return popup;
		}

		// A war goody won: its collection, its name, how much of the collection is owned; OK.
		internal static PopupWarGoodyBFF WarGoodyPopup(string collection)
		{
			PopupWarGoodyBFF popup = Child(null, "PopupWarGoody_" + collection, typeof(UIPanel), typeof(PopupWarGoodyBFF)).GetComponent<PopupWarGoodyBFF>();
			foreach (string label in new[] { "Collection", "WarGoody", "Count" })
			{
				Set(popup, "_" + char.ToLower(label[0]) + label.Substring(1) + "Label", Label(popup.gameObject, "Label_" + label, null));
			}
			Button(popup.gameObject, "Button_Ok", popup.gameObject, "OnClickOK", "Menu_Ok");
			return popup;
		}

		// Asks once to rate the game: Yes opens the store's page.
		static RaterPopupBFF RaterPopup()
		{
			RaterPopupBFF popup = Child(null, "RaterPopup", typeof(UIPanel), typeof(RaterPopupBFF)).GetComponent<RaterPopupBFF>();
			Button(popup.gameObject, "Button_Yes", popup.gameObject, "OnClickYes", "Menu_Yes");
			Button(popup.gameObject, "Button_No", popup.gameObject, "OnClickNo", "Menu_No");
			return popup;
		}

		// A label whose number counts up (TextCounter).
		static UILabel Counter(GameObject parent, string name)
		{
			UILabel label = Label(parent, name, null);
			label.gameObject.AddComponent<TextCounter>().CounterLabel = label;
			return label;
		}
	}
}
