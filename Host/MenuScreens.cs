// The menu screens of the "MainMenu" scene besides the title and the top banner: the navigation bar (the bottom banner),
// the map with a tile per campaign mission, the brief, options, about, credits, profile, achievements, leaderboards, the
// social menus, the menu tutorial hints and the popups these screens ask for, linked by UINavigation buttons as their
// code expects. Forward buttons slide the next screen in; back buttons (back key) return through the history.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	/// <summary>
	/// Builds every menu screen under the UI camera, then fills each screen component's fields by
	/// name with `Set`. `CreatePrefabs` must run before `Build`, because `Build` hands out the
	/// prefab fields that `CreatePrefabs` fills. `ShopScreens` must also be built first, because
	/// its panels become tab destinations here.
	/// </summary>
	public static class MenuScreens
	{
		/// <summary>
		/// These fields are filled once by `CreatePrefabs`, so every later `Build` (each load of
		/// the scene) links the same prefab objects.
		/// </summary>
		static UIPanel _europeMapPrefab;
		static UIPanel _russianMapPrefab;
		static GameObject _leaderboardRowPrefab;
		static PopupConfirmExitGame _exitPopupPrefab;
		static PopupConfirm _confirmPopupPrefab;
		static SimpleTextPopup _simpleTextPopupPrefab;
		static PopupMedalBFF _medalPopupPrefab;

		public static void CreatePrefabs()
		{
			// Both maps use one builder and differ only in the root name; their tiles come from
			// the same `StaticGameData` lists.
			_europeMapPrefab = Engine.CreatePrefab(() => CreateMap("Map_Europe"));
			_russianMapPrefab = Engine.CreatePrefab(() => CreateMap("Map_Russia"));
			_leaderboardRowPrefab = Engine.CreatePrefab(CreateLeaderboardRow);
			// One builder serves both yes/no popups. Only the component type differs, and
			// `CreateConfirmPopup` fills the yes button field for `PopupConfirm` alone.
			_exitPopupPrefab = Engine.CreatePrefab(() => CreateConfirmPopup<PopupConfirmExitGame>("PopupConfirmExitGame"));
			_confirmPopupPrefab = Engine.CreatePrefab(() => CreateConfirmPopup<PopupConfirm>("PopupConfirm"));
			_simpleTextPopupPrefab = Engine.CreatePrefab(CreateSimpleTextPopup);
			_medalPopupPrefab = Engine.CreatePrefab(CreateMedalPopup);
		}

		/// The screens under the UI camera, linked to the title screen and the navigation manager.
		public static void Build(NavigationManager navigation, MainMenuScreenBFF title)
		{
			// The camera is looked up below the navigation manager's object, so
			// `MainMenuScene.Build` must have created UIRoot/Camera before calling here.
			GameObject camera = navigation.GetComponentInChildren<Camera>().gameObject;
			// Every panel is made first, hidden, so the builders below can point screens at each
			// other in any order.
			UIPanel bar = Panel(camera, "Panel_NavigationBar", typeof(NavigationBarBFF));
			UIPanel map = Panel(camera, "Panel_Map", typeof(MapMenuScreenBFF));
			UIPanel brief = Panel(camera, "Panel_Brief", typeof(BriefPanelBFF));
			UIPanel options = Panel(camera, "Panel_Options", typeof(OptionsScreenEvents));
			UIPanel about = Panel(camera, "Panel_About", typeof(AboutMenu));
			UIPanel credits = Panel(camera, "Panel_Credits", typeof(CreditsMenu));
			UIPanel profile = Panel(camera, "Panel_Profile", typeof(ProfileScreenBFF));
			UIPanel achievements = Panel(camera, "Panel_Achievements", typeof(AchievementsScreenBFF));
			UIPanel leaderboards = Panel(camera, "Panel_Leaderboards", typeof(LeaderboardsScreen));
			UIPanel facebook = Panel(camera, "Panel_Facebook", typeof(FacebookMenu));
			UIPanel odnoklassniki = Panel(camera, "Panel_Odnoklassniki", typeof(OdnoklassnikiMenu));
			TutoMenuManagerBFF tuto = CreateTutoHints(camera);
			// The shop's weapon panel gets the same hint manager as the map, which is why the
			// hints are built before the links.
			Set(ShopScreens.WeaponPanel.GetComponent<WeaponPanelBFF>(), "_tutoMenuManager", tuto);

			navigation.popupConfirm = _exitPopupPrefab;
			Set(navigation, "_botBanner", bar);
			// The bar's return button is handed on as `backNavigation` to both the map and the
			// title screen.
			UINavigation back = CreateNavigationBar(bar, map, profile, options);
			// The map's `optionNavigation` is the bar's "Button_Option" tab, found by the name
			// `CreateNavigationBar` gives it; renaming that tab makes this lookup return null.
			CreateMap(map, title.GetComponent<UIPanel>(), brief, back, bar.transform.Find("Button_Option").GetComponent<UINavigation>(), facebook, odnoklassniki, tuto);
			CreateBrief(brief);
			CreateOptions(options, about);
			CreateAbout(about, credits);
			CreateCredits(credits);
			CreateProfile(profile, achievements, leaderboards);
			CreateAchievements(achievements);
			CreateLeaderboards(leaderboards);
			CreateFacebook(facebook);
			CreateOdnoklassniki(odnoklassniki);

			// `nextPanel` and `mapPanel` are both the map, so leaving the title leads there.
			Set(title, "nextPanel", map);
			Set(title, "mapPanel", map);
			Set(title, "achievementsPanel", achievements);
			Set(title, "leaderboardsPanel", leaderboards);
			Set(title, "backNavigation", back);
			Set(title, "panelGoogleRegisterPopup", _confirmPopupPrefab);
			// `MainMenuScene` made the title's options button with no destination, because the
			// options panel did not exist yet; the link is made here instead.
			title.transform.Find("Button_Options").GetComponent<UINavigation>()._Destination = options;
			// The title's social bar already holds its Facebook button from `MainMenuScene`;
			// `LinkSocialBar` aims it at the Facebook panel and adds the Odnoklassniki button.
			LinkSocialBar(title.transform.Find("SocialBar").GetComponent<SocialBarBFF>(), facebook, odnoklassniki);
		}

		static UIPanel Panel(GameObject parent, string name, params Type[] components)
		{
			GameObject panel = Child(parent, name, components);
			// Each screen starts hidden. `UIPanel` is added after the listed screen components and
			// returned directly.
			panel.SetActive(false);
			return panel.AddComponent<UIPanel>();
		}

		static UILabel Text(GameObject parent, string name, string text)
		{
			// The label gets its text set directly, which is how the "-" and "+" buttons and the
			// achievement numbers get their literal strings, instead of the "Menu_…" style names
			// the other builders pass.
			UILabel label = Label(parent, name, null);
			label.text = text;
			return label;
		}

		/// A back button: the back key taps it; it returns to the previous screen.
		static UINavigation Back(UIPanel panel, ETransitionType transition)
		{
			UINavigation back = Navigation(panel.gameObject, "Button_Back", null, "Menu_Back");
			back._Source = panel;
			back._isExitButton = true;
			// Callers pick the side per screen: the brief uses FromTop, about uses FromRight, and
			// options, credits, achievements, leaderboards and both social menus use FromLeft.
			back._TransitionType = transition;
			return back;
		}

		static UINavigation Forward(GameObject parent, string name, UIPanel destination, string keyLoc)
		{
			UINavigation navigation = Navigation(parent, name, destination, keyLoc);
			// Forward buttons always use FromRight, whatever transition `Navigation` left on the
			// button.
			navigation._TransitionType = ETransitionType.FromRight;
			return navigation;
		}

		// The bottom banner: the back button (the title and the map point it at the screen to return to) and the tabs of
		// the screens around the map (the map itself, the shop's weapons and air supports, the profile, the options).
		static UINavigation CreateNavigationBar(UIPanel bar, UIPanel map, UIPanel profile, UIPanel options)
		{
			// The return button starts with no destination; the title and the map hold it as their
			// `backNavigation`.
			UINavigation back = Navigation(bar.gameObject, "Button_Return", null, "Menu_Back");
			back._isExitButton = true;
			// The three arrays are matched by index: tab i opens `destinations[i]` with text key
			// `keys[i]`. For example, index 3, "Button_Cup", opens the profile with
			// "Menu_Profile", and "Button_Back" is the map tab, not the return button.
			string[] tabs = { "Button_Back", "Button_Weapons", "Button_AirSupport", "Button_Cup", "Button_Option" };
			string[] keys = { "Menu_Map", "Menu_Weapons", "Menu_AirSupport", "Menu_Profile", "Menu_Options" };
			UIPanel[] destinations = { map, ShopScreens.WeaponPanel, ShopScreens.AirSupportPanel, profile, options };
			for (int i = 0; i < tabs.Length; i++)
			{
				Forward(bar.gameObject, tabs[i], destinations[i], keys[i]).gameObject.AddComponent<TabButtonBFF>();
			}
			// The weapons tab tracks every weapon name except "E_NONE", and the air-support tab
			// tracks the five air-support entries listed.
			Badges(bar.transform.Find("Button_Weapons"), AbstractWeapon.weaponInfoByWeaponType.Select(weapon => weapon.name).Where(weapon => weapon != "E_NONE"));
			Badges(bar.transform.Find("Button_AirSupport"), new[] { StaticGameData.airSupportSupplies, StaticGameData.airSupportFieldRepair, StaticGameData.airSupportAmmoRecovery, StaticGameData.airSupportAreaBombing, StaticGameData.airSupportIncendiaryBombing });
			return back;
		}

		// A shop tab's badges: "new" while one of its entries became buyable since the last visit, "sale" during a promotion.
		static void Badges(Transform tab, IEnumerable<string> shopEntries)
		{
			TabButtonNewItemsOrPromoBFF badges = tab.gameObject.AddComponent<TabButtonNewItemsOrPromoBFF>();
			// The entry names are copied into an array now, so later changes to the source lists
			// do not reach the badges.
			Set(badges, "_shopEntryNames", shopEntries.ToArray());
			// Each pair is a badge name and the field it fills: "New" makes "Label_New" with
			// "Menu_New" and stores it in `_newItemsBadge`. Both badges start hidden.
			foreach (string[] badge in new[] { new[] { "New", "_newItemsBadge" }, new[] { "Promo", "_promoBadge" } })
			{
				GameObject label = Label(tab.gameObject, "Label_" + badge[0], "Menu_" + badge[0]).gameObject;
				label.SetActive(false);
				Set(badges, badge[1], label);
			}
		}

		static void LinkSocialBar(SocialBarBFF socialBar, UIPanel facebook, UIPanel odnoklassniki)
		{
			// The bar must already have a "Button_Facebook" with a `UINavigation`: the title's
			// comes from `MainMenuScene`, and the map's is made in `CreateMap` just before this
			// call.
			socialBar.transform.Find("Button_Facebook").GetComponent<UINavigation>()._Destination = facebook;
			// The Odnoklassniki button is created here, so each bar passed in gets its own button
			// and connected mark.
			UINavigation ok = Forward(socialBar.gameObject, "Button_Odnoklassniki", odnoklassniki, null);
			Set(socialBar, "_odnoklassnikiButton", ok.gameObject);
			Set(socialBar, "_odnoklassnikiConnectedMark", Child<UISprite>(ok.gameObject, "Sprite_Connected").gameObject);
		}

		// One hint (an arrow and a text) per TutoMenuManagerBFF.ETuto, shown over the screens.
		static TutoMenuManagerBFF CreateTutoHints(GameObject camera)
		{
			TutoMenuManagerBFF tuto = Child<TutoMenuManagerBFF>(camera, "TutoMenu");
			// One hint panel per `ETuto` name, in declaration order. `Substring(1)` drops each
			// name's first character, so a member "EMap" would give "Panel_TutoMap" and the key
			// "TutoMenuMap".
			Set(tuto, "_tutoHints", Enum.GetNames(typeof(TutoMenuManagerBFF.ETuto)).Select(hint =>
			{
				GameObject panel = Child(tuto.gameObject, "Panel_Tuto" + hint.Substring(1), typeof(UIPanel));
				Child<UISprite>(panel, "Sprite_Arrow");
				Label(panel, "Label_Hint", "TutoMenu" + hint.Substring(1));
				return panel;
			}).ToArray());
			return tuto;
		}

		static void CreateMap(UIPanel panel, UIPanel title, UIPanel brief, UINavigation back, UINavigation option, UIPanel facebook, UIPanel odnoklassniki, TutoMenuManagerBFF tuto)
		{
			GameObject map = panel.gameObject;
			MapMenuScreenBFF screen = map.GetComponent<MapMenuScreenBFF>();
			// The mission recap sits under a UIAnchor pinned to the right side, and the anchor
			// starts disabled.
			UIAnchor anchor = Child<UIAnchor>(map, "Anchor_Recap");
			anchor.side = UIAnchor.Side.Right;
			anchor.enabled = false;
			// Three start panels share the map: the mission recap (onStartGame), the survival
			// recap (OnStartEndless) and the locked survival panel (OnEndlessNotYetAvailable). All
			// three send their messages to the map object that holds `MapMenuScreenBFF`.
			GameObject recap = Recap(anchor.gameObject, "Panel_Recap");
			Button(recap, "Button_Start", map, "onStartGame", "Menu_Start");
			Set(screen, "StartPanel", recap.GetComponent<UIPanel>());
			GameObject survival = Recap(map, "Panel_Survival");
			Button(survival, "Button_Start", map, "OnStartEndless", "MapMenu_Survival");
			Set(screen, "SurvivalPanel", survival.GetComponent<UIPanel>());
			GameObject locked = Child(map, "Panel_SurvivalLocked", typeof(UIPanel));
			Button(locked, "Button_Survival", map, "OnEndlessNotYetAvailable", "MapMenu_Survival");
			Set(screen, "NotYetAvailableSurvivalPanel", locked.GetComponent<UIPanel>());
			Set(screen, "MainMenuPanel", title);
			Set(screen, "briefingScreen", brief);
			Set(screen, "_simpleTextPopupPrefab", _simpleTextPopupPrefab);
			// The daily gift popup is the one `ShopScreens` built, which must therefore already
			// exist.
			Set(screen, "dailyGift", ShopScreens.DailyGiftPopup);
			Set(screen, "backNavigation", back);
			Set(screen, "optionNavigation", option);
			// The map screen receives the two map prefabs, not instances.
			Set(screen, "_europeMap", _europeMapPrefab);
			Set(screen, "_russianMap", _russianMapPrefab);
			Set(screen, "_tutoMenuManager", tuto);
			// The map gets its own social bar, built like the title's: a Facebook forward button
			// with no destination first, then `LinkSocialBar` sets that destination and adds
			// Odnoklassniki.
			SocialBarBFF socialBar = Child<SocialBarBFF>(map, "SocialBar");
			UINavigation facebookButton = Forward(socialBar.gameObject, "Button_Facebook", null, null);
			Set(socialBar, "_facebookButton", facebookButton.gameObject);
			Set(socialBar, "_facebookConnectedMark", Child<UISprite>(facebookButton.gameObject, "Sprite_Connected").gameObject);
			LinkSocialBar(socialBar, facebook, odnoklassniki);
			Set(screen, "socialBar", socialBar);
			Set(screen, "facebookNavigation", facebookButton);
		}

		// A mission recap (MapMenuScreenBFF.UpdateRecapPanel): the mission's name, its medals and its easy / elite wins.
		static GameObject Recap(GameObject parent, string name)
		{
			GameObject recap = Child(parent, name, typeof(UIPanel));
			Label(recap, "Label_StartMission", null);
			GameObject medals = Child(recap, "MedalsRecap");
			// The three medal sprites and the two sliced sprites are found by these names, so the
			// names must stay as they are.
			foreach (string sprite in new[] { "Sprite_ServiceCross", "Sprite_ServiceStar", "Sprite_SoldierMedal", "SlicedSprite_ForeGround", "SlicedSprite_BackGround" })
			{
				Child<UISprite>(medals, sprite);
			}
			return recap;
		}

		// The map prefab: a scroll view over the background, the invasion arrow, a tile per campaign mission (the last
		// map of the list is the survival one, reached from the survival panel) and a folder per extra mission.
		static UIPanel CreateMap(string name)
		{
			GameObject map = Child(null, name, typeof(UIPanel), typeof(UIScrollView));
			// The view is clipped to 1280×720 while the tiled background is 1980×1200, so
			// unrestricted scrolling can pan across the whole map in both directions.
			map.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Unrestricted;
			UIPanel panel = map.GetComponent<UIPanel>();
			panel.clipping = UIDrawCall.Clipping.SoftClip;
			panel.baseClipRegion = new Vector4(0f, 0f, 1280f, 720f);
			UISprite background = Child<UISprite>(map, "TiledSprite_MapBg");
			background.type = UIBasicSprite.Type.Tiled;
			background.width = 1980;
			background.height = 1200;
			Child(map, "Arrow_Invasion", typeof(UISprite), typeof(ArrowInvasionBFF));
			// The last map info is left out of the tiles. With an empty list, `Take(-1)` yields
			// nothing and no tile is made.
			StaticGameData.MapInfo[] missions = StaticGameData.mapInfos.Take(StaticGameData.mapInfos.Length - 1).ToArray();
			for (int i = 0; i < missions.Length; i++)
			{
				// Tiles zigzag: x starts at -900 and steps 85, and y alternates between -150 and
				// 150. Tile 0 sits at (-900, -150), tile 1 at (-815, 150) and tile 2 at (-730,
				// -150).
				Tile<UIMapTileBFF>(map, missions[i].mapName, new Vector3(-900f + 85f * i, i % 2 == 0 ? -150f : 150f, 0f));
			}
			for (int i = 0; i < StaticGameData.quavilorBuildMapInfos.Length; i++)
			{
				// The folders form one row at y -450, 200 apart from x -300: -300, -100, 100 and
				// so on.
				Tile<UIMapFolderBFF>(map, StaticGameData.quavilorBuildMapInfos[i].mapName, new Vector3(-300f + 200f * i, -450f, 0f));
			}
			return panel;
		}

		static void Tile<T>(GameObject map, string levelName, Vector3 position) where T : UIMapMission
		{
			// Each tile object is named after its level, so its hierarchy path, and so a click
			// command, uses the level name.
			GameObject go = Child(map, levelName, typeof(UISprite), typeof(BoxCollider), typeof(UIButton), typeof(T));
			go.transform.localPosition = position;
			T tile = go.GetComponent<T>();
			Set(tile, "_levelName", levelName);
			Set(tile, "_sprite", go.GetComponent<UISprite>());
			// Three sprite names give a tile's look per state: closed, current and finished.
			Set(tile, "_closedSpriteName", "MapMenu_TileClosed");
			Set(tile, "_currentSpriteName", "MapMenu_TileCurrent");
			Set(tile, "_finishedSpriteName", "MapMenu_TileFinished");
			Set(tile, "_label", Label(go, "Label_Name", null));
			Set(tile, "_selectionMark", Label(go, "Label_Selected", "MapMenu_Selected").gameObject);
		}

		static void CreateBrief(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			BriefPanelBFF brief = go.GetComponent<BriefPanelBFF>();
			brief.missionTitle = Label(go, "Label_MissionTitle", "Briefing");
			brief.mapTitle = Label(go, "Label_MapTitle", null);
			brief.missionGoal = Label(go, "Label_Goal", null);
			brief.missionDesc = Label(go, "Label_Desc", null);
			Label(go, "Label_HighScoreTitle", "Menu_HighScore");
			brief.highScoreCount = Label(go, "Label_HighScore", null);
			brief.easyButton = Button(go, "Button_Easy", go, "OnEasyClick", "BriefingMenu_Easy");
			// Each difficulty button carries its own "Sprite_Tab" child.
			Child<UISprite>(brief.easyButton, "Sprite_Tab");
			brief.hardButton = Button(go, "Button_Hard", go, "OnHardClick", "BriefingMenu_Hard");
			Child<UISprite>(brief.hardButton, "Sprite_Tab");
			// `medals` and `titles` are matched by index: i = 0 makes "Button_ServiceCross", which
			// sends "OnServiceCrossClick", has the title key "MedalEnemies_Title", and holds the
			// sprite pair "SlicedSprite_ServiceCross" and "SlicedSprite_ServiceCrossNo".
			string[] medals = { "ServiceCross", "ServiceStar", "SoldierMedal" }, titles = { "MedalEnemies_Title", "MedalScore_Title", "MedalBunker_Title" };
			for (int i = 0; i < medals.Length; i++)
			{
				string medal = medals[i];
				GameObject button = Button(go, "Button_" + medal, go, "On" + medal + "Click", titles[i]);
				Child<UISprite>(button, "SlicedSprite_" + medal);
				Child<UISprite>(button, "SlicedSprite_" + medal + "No");
			}
			brief.playButton = Button(go, "Button_Start", go, "onStartGame", "Menu_Start").GetComponent<UIButton>();
			// In-game only (the pause brief): surrender, and continue in the armour tutorial.
			brief.surrenderButton = Child(go, "Button_Surrender");
			brief.surrenderButton.SetActive(false);
			brief.continueButton = Child(go, "Button_Continue");
			brief.continueButton.SetActive(false);
			Set(brief, "_armorTutoArrow", Child<UIPanel>(go, "Panel_ArmorTutoArrow"));
			brief.medalPopup = _medalPopupPrefab;
			brief.simpleTextPopup = _simpleTextPopupPrefab;
			// This back button also sends "OnBackClick". The next step finds it by the name `Back`
			// gives it, "Button_Back", and aims its message at the brief's own object.
			Back(panel, ETransitionType.FromTop).gameObject.AddComponent<UIButtonMessage>().functionName = "OnBackClick";
			go.transform.Find("Button_Back").GetComponent<UIButtonMessage>().target = go;
		}

		static void CreateOptions(UIPanel panel, UIPanel about)
		{
			GameObject go = panel.gameObject;
			OptionsScreenEvents options = go.GetComponent<OptionsScreenEvents>();
			// `Volume` returns each slider with its change callback already bound, so the sliders
			// and their setters stay paired.
			Set(options, "MusicSlide", Volume(go, "Music", options.OnSliderMusicChange));
			Set(options, "SoundSlide", Volume(go, "Sound", options.OnSliderSoundChange));
			Label(go, "Label_InterfacePosition", "OptionsMenu_InterfacePosition");
			// The HUD and notification buttons carry a `UILabel` of their own, so the options
			// screen can rewrite their text.
			Set(options, "HUDOrientControlText", Button(go, "Button_HudControl", go, "onClickHudControl", null).AddComponent<UILabel>());
			Label(go, "Label_Notifications", "OptionsMenu_Notifications");
			Set(options, "_androidNotificationLabel", Button(go, "Button_Notification", go, "OnNotificationClick", null).AddComponent<UILabel>());
			Label(go, "Label_QualityTitle", "OptionsMenu_Quality");
			UISlider quality = Child<UISlider>(go, "Slider_Quality");
			EventDelegate.Add(quality.onChange, options.OnQualitySliderClick);
			Set(options, "_qualitySlide", quality);
			Text(Button(go, "Button_QualityMinus", go, "OnQualityMinusClick", null), "Label", "-");
			// The quality field holds a `UILabelValbezo` added beside the plain label, not the
			// `UILabel` itself.
			Set(options, "_qualityLabel", Label(go, "Label_Quality", null).gameObject.AddComponent<UILabelValbezo>());
			Text(Button(go, "Button_QualityPlus", go, "OnQualityPlusClick", null), "Label", "+");
			// The about button sends "OnSupportAMAClick", and its label is stored so the options
			// screen can change it.
			GameObject aboutButton = Button(go, "Button_About", go, "OnSupportAMAClick", null);
			Set(options, "_supportAndAboutButtonLabel", Label(aboutButton, "Label", "OptionMenu_About"));
			Set(options, "_aboutMenu", about);
			Back(panel, ETransitionType.FromLeft);
		}

		// A volume line: its title, minus / plus buttons around the slider, and the off switch.
		static UISlider Volume(GameObject options, string name, EventDelegate.Callback onChange)
		{
			// For "Music" this makes "Label_Music", "Button_MusicMinus" (OnMusicMinusClick),
			// "Slider_Music", "Button_MusicPlus" (OnMusicPlusClick) and "Button_MusicOff"
			// (OnMusicOffClick), all sending to the options object.
			Label(options, "Label_" + name, "OptionsMenu_" + name);
			Text(Button(options, "Button_" + name + "Minus", options, "On" + name + "MinusClick", null), "Label", "-");
			UISlider slider = Child<UISlider>(options, "Slider_" + name);
			EventDelegate.Add(slider.onChange, onChange);
			Text(Button(options, "Button_" + name + "Plus", options, "On" + name + "PlusClick", null), "Label", "+");
			Button(options, "Button_" + name + "Off", options, "On" + name + "OffClick", "OptionsMenu_Off");
			return slider;
		}

		static void CreateAbout(UIPanel panel, UIPanel credits)
		{
			GameObject go = panel.gameObject;
			// These four buttons send their messages to the about panel's own `AboutMenu`; only
			// the credits button navigates.
			Button(go, "Button_Support", go, "OnSupportClick", "AboutMenu_Support");
			Button(go, "Button_Eula", go, "OnEulaClick", "AboutMenu_Eula");
			Button(go, "Button_PrivacyPolicy", go, "OnPrivacyPolicyClick", "AboutMenu_PrivacyPolicy");
			Button(go, "Button_Tos", go, "OnTosClick", "AboutMenu_Tos");
			Forward(go, "Button_Credits", credits, "AboutMenu_Credits");
			Back(panel, ETransitionType.FromRight);
		}

		// The credits scroll up inside Panel_Scroll, one label per entry of the Resources "Credits" XML.
		static void CreateCredits(UIPanel panel)
		{
			// Only the scroll panel is made here; the credit lines are not built by this code.
			Set(panel.GetComponent<CreditsMenu>(), "_creditsPanel", Child<UIPanel>(panel.gameObject, "Panel_Scroll"));
			Back(panel, ETransitionType.FromLeft);
		}

		static void CreateProfile(UIPanel panel, UIPanel achievements, UIPanel leaderboards)
		{
			GameObject go = panel.gameObject;
			ProfileScreenBFF profile = go.GetComponent<ProfileScreenBFF>();
			Label(go, "Label_Title", "Menu_Profile");
			string[] keys = { "ProfileMenu_Achievements", "ProfileMenu_EasyLeaderboard", "ProfileMenu_HardLeaderboard", "ProfileMenu_EndlessLeaderboard" };
			string[] messages = { "OnOpenAchievements", "OnOpenLeaderboardCampaign", "OnOpenLeaderboardElite", "OnOpenLeaderboardSurvival" };
			// `keys` and `messages` are matched by index, and `Substring(6)` drops "OnOpen":
			// "OnOpenLeaderboardElite" gives "Button_LeaderboardElite" with the key
			// "ProfileMenu_HardLeaderboard".
			GameObject[] buttons = keys.Select((key, i) => Button(go, "Button_" + messages[i].Substring(6), go, messages[i], key)).ToArray();
			// The game-centre buttons show while the player is signed in; with a single leaderboard, one button stays.
			Set(profile, "_deactivateOnAndroid", buttons.ToList());
			Set(profile, "_deactivateOnAndroidKeyLoc", keys.ToList());
			// `Skip(2)` leaves the elite and survival leaderboard buttons, and `buttons[1]` is the
			// campaign one, whose "Label" child is stored.
			Set(profile, "_deactivateLeaderboards", buttons.Skip(2).ToList());
			Set(profile, "_leaderboardLabel", buttons[1].transform.Find("Label").gameObject);
			Set(profile, "_scoreloopButtonSignIn", Button(go, "Button_SignIn", go, "OnScoreloopSignIn", "ProfileMenu_SignIn"));
			// This list is left empty, so the profile has nothing of this kind to hide.
			Set(profile, "_deactivateAchievementsLeaderboardScoreloop", new List<GameObject>());
			Set(profile, "_statsButton", Child(go, "Stats"));
			Set(profile, "_achievementsScreen", achievements.GetComponent<AchievementsScreenBFF>());
			Set(profile, "_leaderboardsScreen", leaderboards.GetComponent<LeaderboardsScreen>());
		}

		// Four lines of three achievements (EAchievementsBFF order), each showing its unlocked or locked mark.
		static void CreateAchievements(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			Label(go, "Label_Title", "ProfileMenu_Achievements");
			UIGrid grid = Child<UIGrid>(go, "Grid");
			grid.arrangement = UIGrid.Arrangement.Vertical;
			for (int line = 0; line < 4; line++)
			{
				GameObject row = Child(grid.gameObject, "Line_" + (line + 1));
				for (int i = 0; i < 3; i++)
				{
					GameObject cell = Child(row, "Achievement_" + (line * 3 + i + 1).ToString("00"));
					cell.transform.localPosition = new Vector3(300f * i, 0f, 0f);
					Text(cell, "Label_Number", (line * 3 + i + 1).ToString());
					Label(Child<UISprite>(cell, "Sprite_AchievementUnlocked").gameObject, "Label", "AchievementsMenu_Unlocked");
					Label(Child<UISprite>(cell, "SlicedSprite_AchievementLocked").gameObject, "Label", "AchievementsMenu_Locked");
				}
			}
			Set(go.GetComponent<AchievementsScreenBFF>(), "_UIGrid", grid);
			Back(panel, ETransitionType.FromLeft);
		}

		static void CreateLeaderboards(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			LeaderboardsScreen screen = go.GetComponent<LeaderboardsScreen>();
			// The three buttons send the same messages as the profile's leaderboard buttons, here
			// to the leaderboards screen itself.
			Set(screen, "_Title", Label(go, "Label_Title", null));
			Button(go, "Button_Campaign", go, "OnOpenLeaderboardCampaign", "ProfileMenu_EasyLeaderboard");
			Button(go, "Button_Elite", go, "OnOpenLeaderboardElite", "ProfileMenu_HardLeaderboard");
			Button(go, "Button_Survival", go, "OnOpenLeaderboardSurvival", "ProfileMenu_EndlessLeaderboard");
			GameObject sliding = Child(go, "Panel_Sliding", typeof(UIPanel), typeof(UIScrollView));
			// Rows go into the grid inside a panel that scrolls only vertically.
			sliding.GetComponent<UIScrollView>().movement = UIScrollView.Movement.Vertical;
			Set(screen, "_SlidingPanel", sliding);
			Set(screen, "_UIGrid", Child<UIGrid>(sliding, "Grid"));
			Set(screen, "_LeaderboardsMenuPrefab", _leaderboardRowPrefab);
			Back(panel, ETransitionType.FromLeft);
		}

		static GameObject CreateLeaderboardRow()
		{
			// A row is a bare object holding three labels: rank, gamer and score.
			GameObject row = new GameObject("LeaderboardItem");
			Label(row, "Label_Rank", null);
			Label(row, "Label_Gamer", null);
			Label(row, "Label_Score", null);
			return row;
		}

		static void CreateFacebook(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			FacebookMenu menu = go.GetComponent<FacebookMenu>();
			menu.popupConfirm = _confirmPopupPrefab;
			Set(menu, "_connectButton", Button(go, "Button_Connect", go, "OnConnectClick", null).AddComponent<UILabel>());
			Set(menu, "_FbName", Label(go, "Label_Name", null));
			Set(menu, "_FbPict", Child<UITexture>(go, "Texture_Picture"));
			Set(menu, "_likeDescription", Label(go, "Label_LikeDescription", null));
			// Field names are assembled per page: "AMA" makes "Button_LikeAMA" sending
			// "OnAMALikeClick" and fills `_AMALike`, `_AMALikeAmount` and `_AMALikeAmountCoins`,
			// so these strings must match the menu's fields.
			foreach (string page in new[] { "Valbezo", "AMA", "HOG" })
			{
				GameObject button = Button(go, "Button_Like" + page, go, "On" + page + "LikeClick", null);
				Set(menu, "_" + page + "Like", Child<UISprite>(button, "Sprite_Liked"));
				Set(menu, "_" + page + "LikeAmount", Label(button, "Label_Amount", null));
				Set(menu, "_" + page + "LikeAmountCoins", Child<UISprite>(button, "Sprite_Coins"));
			}
			Back(panel, ETransitionType.FromLeft);
		}

		static void CreateOdnoklassniki(UIPanel panel)
		{
			GameObject go = panel.gameObject;
			// The Odnoklassniki menu is filled through the same field names as the Facebook menu
			// (`_connectButton`, `_FbName`, `_FbPict`), without the like buttons.
			OdnoklassnikiMenu menu = go.GetComponent<OdnoklassnikiMenu>();
			menu.popupConfirm = _confirmPopupPrefab;
			Set(menu, "_connectButton", Button(go, "Button_Connect", go, "OnConnectClick", null).AddComponent<UILabel>());
			Set(menu, "_FbName", Label(go, "Label_Name", null));
			Set(menu, "_FbPict", Child<UITexture>(go, "Texture_Picture"));
			Back(panel, ETransitionType.FromLeft);
		}

		// A popup asking yes or no: PopupConfirm calls back its caller on yes, PopupConfirmExitGame quits on yes.
		internal static T CreateConfirmPopup<T>(string name) where T : AbstractValbezoPopup
		{
			GameObject root = Child(null, name, typeof(UIPanel), typeof(T));
			T popup = root.GetComponent<T>();
			Set(popup, "titleLabel", Label(root, "Label_Title", null));
			Set(popup, "descLabel", Label(root, "Label_Desc", null));
			GameObject yes = Button(root, "Button_Yes", root, "OnClickYes", "Menu_Yes");
			Button(root, "Button_No", root, "OnClickNo", "Menu_No");
			// Only `PopupConfirm` receives the yes button's `UIButtonMessage`.
			if (popup is PopupConfirm)
			{
				Set(popup, "yesButton", yes.GetComponent<UIButtonMessage>());
			}
			return popup;
		}

		static SimpleTextPopup CreateSimpleTextPopup()
		{
			GameObject root = Child(null, "SimpleTextPopup", typeof(UIPanel), typeof(SimpleTextPopup));
			SimpleTextPopup popup = root.GetComponent<SimpleTextPopup>();
			popup.titleLabel = Label(root, "Label_Title", null);
			popup.descLabel = Label(root, "Label_Desc", null);
			Button(root, "Button_Ok", root, "OnClickOK", "Menu_Ok");
			return popup;
		}

		// A medal's objective: the medal (won) or its empty place, and OK once the popup has been read.
		internal static PopupMedalBFF CreateMedalPopup()
		{
			GameObject root = Child(null, "PopupMedal", typeof(UIPanel), typeof(PopupMedalBFF));
			PopupMedalBFF popup = root.GetComponent<PopupMedalBFF>();
			Set(popup, "titleLabel", Label(root, "Label_Title", null));
			Set(popup, "descLabel", Label(root, "Label_Desc", null));
			// The field name is reused in the sprite name, underscore included: "_serviceCross"
			// fills `_serviceCross` and `_serviceCrossBackground` with "Sprite_serviceCross" and
			// "Sprite_serviceCrossBackground".
			foreach (string medal in new[] { "_serviceCross", "_serviceStar", "_soldierMedal" })
			{
				Set(popup, medal, Child<UISprite>(root, "Sprite" + medal));
				Set(popup, medal + "Background", Child<UISprite>(root, "Sprite" + medal + "Background"));
			}
			Set(popup, "_victoryAura", Child<UISprite>(root, "Sprite_VictoryAura"));
			// The popup stores the OK button's object, not a component.
			Set(popup, "_buttonOkGameObject", Button(root, "Button_Ok", root, "OnClickOK", "Menu_Ok"));
			return popup;
		}
	}
}
