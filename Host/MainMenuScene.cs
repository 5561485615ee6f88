// The "MainMenu" scene and its prefabs: the boot stages, the UI root with its camera (and the menu music), the title
// screen, the top banner, the shop's screens (ShopScreens), the other menu screens (MenuScreens) and the popup anchor.
// The stage tree lives in this scene (the title panel it slides in is a scene object): each load boots it again,
// ValbezoGameInitializerStage runs the start-up once per process and afterwards only shows the menu.
using System;
using UnityEngine;
using Valbezo;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MainMenuScene
	{
		static GameObject _valbezoGamePrefab;
		static COPPAPopup _coppaPopupPrefab;
		static GameObject _bannerAdsPrefab;
		static GameObject _planeAndCamPrefab;
		static DebugConsole _debugConsolePrefab;

		/// The assets the scene refers to.
		public static void CreatePrefabs()
		{
			_planeAndCamPrefab = Engine.CreatePrefab(CreatePlaneAndCam);
			_valbezoGamePrefab = Engine.CreatePrefab(CreateValbezoGame);
			_coppaPopupPrefab = Engine.CreatePrefab(CreateCoppaPopup);
			_bannerAdsPrefab = Engine.CreatePrefab(() => new GameObject("BannerAds"));
			_debugConsolePrefab = Engine.CreatePrefab(CreateDebugConsole);
			MenuScreens.CreatePrefabs();
		}

		public static void Build()
		{
			GameObject uiRoot = Child(null, "UIRoot", typeof(UIRoot), typeof(NavigationManager));
			GameObject camera = Child(uiRoot, "Camera", typeof(Camera), typeof(UICamera), typeof(AudioSource), typeof(MusicManager));
			AudioSource music = camera.GetComponent<AudioSource>();
			music.clip = new AudioClip("Music_MainMenu", 120f);
			music.loop = true;
			UIPanel title = CreateTitle(camera);
			Set(uiRoot.GetComponent<NavigationManager>(), "_topBanner", CreateTopBanner(camera));
			ShopScreens.Build(camera, _valbezoGamePrefab);
			MenuScreens.Build(uiRoot.GetComponent<NavigationManager>(), title.GetComponent<MainMenuScreenBFF>());
			Child(camera, "Anchor_Popup", typeof(AnchorPopup));
			Child(null, "ControllersInputManager", typeof(ControllersInputManager));

			GameObject boot = Child(null, "Boot", typeof(StageBootStrap));
			SubStageStageByChildren stages = Child<SubStageStageByChildren>(boot, "Stages");
			ValbezoGameInitializerStage initializer = Child<ValbezoGameInitializerStage>(stages.gameObject, "GameInitializer");
			SystemsInitializationStage systems = Child<SystemsInitializationStage>(stages.gameObject, "SystemsInit");
			GameScreenStage loading = Child<GameScreenStage>(stages.gameObject, "Loading");
			Set(boot.GetComponent<StageBootStrap>(), "_rootStage", stages);
			Set(boot.GetComponent<StageBootStrap>(), "_allowDestroyOnLoad", true);
			initializer.valbezoGamePrefab = _valbezoGamePrefab;
			Set(initializer, "_menuToActivate", title);
			Set(initializer, "_systemsInitStage", systems);
			// Once the systems are up, the initializer is entered again: it creates ValbezoGame and slides the title in.
			Set(systems, "_nextStage", initializer);
			Set(systems, "_loadingStage", loading);
			Set(systems, "_coppaPopup", _coppaPopupPrefab);
			Set(systems, "_debugConsole", _debugConsolePrefab);
			Set(systems, "_achievementsNames", Enum.GetNames(typeof(EAchievementsBFF)));
			Set(systems, "_leaderboardNames", Enum.GetNames(typeof(ELeaderboardsBFF)));
		}

		static UIPanel CreateTitle(GameObject parent)
		{
			GameObject panel = Child(parent, "Panel_Title", typeof(UIPanel), typeof(MainMenuScreenBFF));
			panel.SetActive(false);
			MainMenuScreenBFF menu = panel.GetComponent<MainMenuScreenBFF>();
			Set(menu, "fabZatLogo", Child<UISprite>(panel, "Sprite_FabZatLogo"));
			Button(panel, "Button_Play", panel, "GoToMapOrGame", "Menu_Play");
			Set(menu, "achievementsBtn", Button(panel, "Button_Achievements", panel, "OnGoToAchievements", "ProfileMenu_Achievements"));
			Set(menu, "leaderboardsBtn", Button(panel, "Button_Leaderboards", panel, "OnGoToLeaderboards", "ProfileMenu_Leaderboards"));
			Set(menu, "optionNavigation", Navigation(panel, "Button_Options", null, "Menu_Options"));
			GameObject googlePlus = Child(panel, "Panel_GooglePlus");
			Button(Child(googlePlus, "Login_Box"), "Button_Login", panel, "onGoogleLoginClick", null);
			GameObject gameCenterBox = Child(googlePlus, "GameCenter_Box");
			Set(menu, "panelGooglePlus", googlePlus);
			Set(menu, "panelGooglePlusAchievementsLabel", Label(gameCenterBox, "Label_Achievements", null));
			Set(menu, "panelGooglePlusLeaderboradsLabel", Label(gameCenterBox, "Label_Leaderboards", null));
			Set(menu, "windowsXboxPanel", Child<UIPanel>(panel, "Panel_Xbox"));
			SocialBarBFF socialBar = Child<SocialBarBFF>(panel, "SocialBar");
			UINavigation facebook = Navigation(socialBar.gameObject, "Button_Facebook", null, null);
			Set(socialBar, "_facebookButton", facebook.gameObject);
			Set(socialBar, "_facebookConnectedMark", Child<UISprite>(facebook.gameObject, "Sprite_Connected").gameObject);
			Set(menu, "socialBar", socialBar);
			Set(menu, "facebookNavigation", facebook);
			return panel.GetComponent<UIPanel>();
		}

		static UIPanel CreateTopBanner(GameObject parent)
		{
			GameObject panel = Child(parent, "Panel_TopBanner", typeof(UIPanel), typeof(TopBannerScreenEvents));
			panel.SetActive(false);
			TopBannerScreenEvents banner = panel.GetComponent<TopBannerScreenEvents>();
			banner._LabelMoney = Label(panel, "Label_Money", null);
			banner.labelGrade = Label(panel, "Label_Grade", null);
			Set(banner, "_gradeSprite", Child<UISprite>(panel, "Sprite_Grade"));
			Set(banner, "_xpBar", Child(panel, "Sprite_XpBar", typeof(UISprite), typeof(FillTween)).GetComponent<UISprite>());
			Set(banner, "_xpStats", Child(panel, "Label_XpStats", typeof(UILabel), typeof(TextCounter)).GetComponent<UILabel>());
			Set(banner, "_xpLevelThreshold", Label(panel, "Label_XpThreshold", null));
			Set(banner, "_xpWon", Child(panel, "Label_XpWon", typeof(UILabel), typeof(TweenScale)).GetComponent<UILabel>());
			Set(banner, "_profileName", Label(panel, "Label_ProfileName", null));
			Set(banner, "_profilePict", Child<UITexture>(panel, "Texture_Profile"));
			Button(panel, "Button_Cash", panel, "CashClick", null);
			banner.offerButton = Button(panel, "Button_FreeCoins", null, null, null).GetComponent<UIButton>();
			WatchVideo freeCoins = banner.offerButton.gameObject.AddComponent<WatchVideo>();
			banner.offerButton.gameObject.AddComponent<UIButtonMessage>().functionName = "OnWatchVideoClick";
			Set(freeCoins, "_toBeSetInactiveIfNoFreeCoins", freeCoins.gameObject);
			Set(banner, "_promoButton", Button(panel, "Button_Promo", null, null, null).GetComponent<UIButton>());
			Set(banner, "_bannerAds", _bannerAdsPrefab);
			return panel.GetComponent<UIPanel>();
		}

		// The persistent game object, created once by ValbezoGameInitializerStage; the loading screen, the coins popups, the
		// next mission's variables, the bunker's armour and the managers told of each return from a mission live with it,
		// as they must stay unique and reachable in every scene.
		static GameObject CreateValbezoGame()
		{
			GameObject game = Child(null, "ValbezoGame", typeof(ValbezoGame));
			LoadingSceneManager loading = Child<LoadingSceneManager>(game, "LoadingSceneManager");
			GameObject screen = Child(loading.gameObject, "LoadingScreen", typeof(UIRoot), typeof(UIPanel));
			loading._root = screen.GetComponent<UIRoot>();
			loading._loadingText = Label(screen, "Label_Loading", "Menu_Loading");
			loading._slider = Child<UISlider>(screen, "Slider_Loading");
			Set(loading, "_RenderTextForCam", new RenderTexture(1280, 720, 16));
			Set(loading, "_PrefabPlaneAndCam", _planeAndCamPrefab);
			Child(game, "MissionVariables", typeof(MissionVariables));
			Child(game, "InterstitialManager", typeof(InterstitialManager));
			Child(game, "GiftItemManager", typeof(GiftItemManager));
			Child(game, "ShieldManager", typeof(ShieldManager));
			Child(game, "CoinsPopupManager", typeof(CoinsPopupManager));
			return game;
		}

		// Where the loading screen shows the game camera's picture when the quality level renders it to a texture.
		static GameObject CreatePlaneAndCam()
		{
			GameObject planeAndCam = Child(null, "PlaneAndCam", typeof(Camera));
			Child(planeAndCam, "Plane", typeof(MeshRenderer));
			return planeAndCam;
		}

		// The debug console (created by the start-up only when the build configuration turns it on) with the shipped commands.
		static DebugConsole CreateDebugConsole()
		{
			DebugConsole console = Child<DebugConsole>(null, "DebugConsole");
			Set(console, "_listConsoleCommandsJson", new System.Collections.Generic.List<TextAsset> { Resources.Load<TextAsset>("DebugConsole/Commands") });
			return console;
		}

		// The age question: yes / no buttons answer through COPPAPopup.OnClickYes / OnClickNo.
		static COPPAPopup CreateCoppaPopup()
		{
			GameObject root = Child(null, "COPPAPopup", typeof(UIPanel), typeof(COPPAPopup));
			root.SetActive(false);
			COPPAPopup popup = root.GetComponent<COPPAPopup>();
			Set(popup, "_titleLabel", Label(root, "Label_Title", null));
			Set(popup, "_descLabel", Label(root, "Label_Desc", null));
			Button(root, "Button_Yes", root, "OnClickYes", "Menu_Yes");
			Button(root, "Button_No", root, "OnClickNo", "Menu_No");
			return popup;
		}
	}
}
