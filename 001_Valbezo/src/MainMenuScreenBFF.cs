/*
 * Runs the main menu panel. Each time it is enabled, it either makes its first-show decision (an
 * interstitial ad, or a first-launch sign-in popup) or forwards straight to the map or the next
 * panel. Start reads debug build-config overrides and shows three toggle buttons when a debug flag
 * allows it; otherwise it destroys them. GoToMapOrGame grants shop items and, in a fixed priority
 * order, loads a tutorial mission or switches to the map. The onSwitch handlers and
 * HandleGameCenterButtons keep the social bar, banners and achievement or leaderboard controls in
 * step with the sign-in state.
 */
using UnityEngine;
using System;
using Valbezo;

public class MainMenuScreenBFF : MonoBehaviour
{
	[SerializeField] private UIPanel nextPanel;
	[SerializeField] private UIPanel mapPanel;
	[SerializeField] private UIPanel achievementsPanel;
	[SerializeField] private UIPanel leaderboardsPanel;
	[SerializeField] private UIPanel windowsXboxPanel;
	[SerializeField] private UISprite fabZatLogo;
	[SerializeField] private UINavigation backNavigation;
	[SerializeField] private UINavigation optionNavigation;
	[SerializeField] private UINavigation facebookNavigation;
	[SerializeField] private SocialBarBFF socialBar;
	[SerializeField] private GameObject achievementsBtn;
	[SerializeField] private GameObject leaderboardsBtn;
	[SerializeField] private GameObject panelGooglePlus;
	[SerializeField] private UILabel panelGooglePlusAchievementsLabel;
	[SerializeField] private UILabel panelGooglePlusLeaderboradsLabel;
	[SerializeField] private AbstractValbezoPopup panelGoogleRegisterPopup;
	[SerializeField] private AnchorCenter anchorCenter;
	[SerializeField] private GameObject _unlockAllMissions;
	[SerializeField] private GameObject _unlockAllWeapons;
	[SerializeField] private GameObject _enableTuto;
	[SerializeField] private GameObject _leaveButton;
	
	private bool _bUnlockAllMissions = false;
	/// <summary>
	/// The setter writes to the first child label of the toggle, stores the flag and pushes "true"
	/// or "false" as an override, so the UI, the field and the build config stay in agreement.
	/// </summary>
	private bool UnlockAllMissions
	{
		get
		{
			return _bUnlockAllMissions;
		}
		set
		{
			if (_unlockAllMissions != null && _unlockAllMissions.GetComponentInChildren<UILabel>() != null)
			{
				_unlockAllMissions.GetComponentInChildren<UILabel>().text = (value == true) ? "UnlockAllMissions ON" : "UnlockAllMissions OFF";
			}
			_bUnlockAllMissions = value;
			// bool.ToString gives "True" or "False", so ToLower is needed: Start compares with the
			// exact string "true".
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllLevels", value.ToString().ToLower());
		}
	}

	private bool _bUnlockAllWeapons = false;
	private bool UnlockAllWeapons
	{
		get
		{
			return _bUnlockAllWeapons;
		}
		set
		{
			if (_unlockAllWeapons != null && _unlockAllWeapons.GetComponentInChildren<UILabel>() != null)
			{
				_unlockAllWeapons.GetComponentInChildren<UILabel>().text = (value == true) ? "UnlockAllWeapons ON" : "UnlockAllWeapons OFF";
			}
			_bUnlockAllWeapons = value;
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.unlockAllWeapon", value.ToString().ToLower());
		}
	}

	private bool _bEnableTuto;
	/// <summary>
	/// The value is inverted before it is stored, because the config key is a deactivation flag:
	/// setting EnableTuto to true writes "false" to DeactivateTuto, and setting it to false writes
	/// "true".
	/// </summary>
	private bool EnableTuto
	{
		get
		{
			return _bEnableTuto;
		}
		set
		{
			if (_enableTuto != null && _enableTuto.GetComponentInChildren<UILabel>() != null)
			{
				_enableTuto.GetComponentInChildren<UILabel>().text = (value == true) ? "Tuto ON" : "Tuto OFF";
			}
			_bEnableTuto = value;
			BuildConfigVariables.Instance.SetOverrideVariable("com.valbezo.game.debug.DeactivateTuto", (!value).ToString().ToLower());
		}
	}

	/// <summary>
	/// This only hides the panel. OnEnable and onSwitchFinished call it, and onSwitchMiddle and
	/// onSwitchStartExit hide the same panel directly.
	/// </summary>
	private void RefreshXboxButtons()
	{
		windowsXboxPanel.gameObject.SetActive(false);
	}

	void Awake()
	{
	}

	void Start()
	{
		Valbezo.GooglePlusSystem.Instance.DisplayPlus();

		// The extra toggles show when either debug variable reads true. A null
		// BuildConfigVariables instance leaves bConfigShow false, so the toggles are destroyed.
		bool bConfigShow = false;
		if (null != BuildConfigVariables.Instance && (BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.game.debug.displayConsole") == true || BuildConfigVariables.Instance.GetVariableAsBool("valbezo.debug.displayCheatsInTitleScreen") == true))
			bConfigShow = true;
		else
			bConfigShow = false;

		if (!Valbezo.FabZat.Instance.IsEnable)
		{
			GameObject.Destroy(fabZatLogo.gameObject);
		}
		if (bConfigShow)
		{
			ValbezoDebug.Log("[MainMenu] Will display Extra Config");

			// Feeding the stored overrides back through the properties syncs the labels and
			// fields, and rewrites each value in lower case. A missing variable (null) reads as
			// tutorial enabled, missions locked and weapons locked.
			var tutoConf			= BuildConfigVariables.Instance["com.valbezo.game.debug.DeactivateTuto"];
			EnableTuto				= !(tutoConf != null && tutoConf == "true");
			var missionsConf		= BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllLevels"];
			UnlockAllMissions		= missionsConf != null && missionsConf == "true";
			var weaponsConf			= BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllWeapon"];
			UnlockAllWeapons		= weaponsConf != null && weaponsConf == "true";
		}
		else
		{
			ValbezoDebug.Log("[MainMenu] Will not display Extra Config, removing buttons");
			GameObject.Destroy(_unlockAllMissions);
			GameObject.Destroy(_enableTuto);
			GameObject.Destroy(_unlockAllWeapons);
		}

		// This removes the leave button on every start of the menu.
		HandleButtonLeave();

		// Registers this panel as the first screen of the navigation stack before the social bar
		// is shown and refreshed.
		NavigationManager.SetInitialScreen(GetComponent<UIPanel>());
		NavigationManager.SetActiveState(socialBar.transform, true);
		socialBar.UpdateSocialBar();
	}

	void HandleButtonLeave()
	{
		GameObject.Destroy(_leaveButton);
	}

	void OnLeave()
	{
		NavigationManager.Instance.OnExitGame();
	}

	/// <summary>
	/// OnEnable sets this static to false when it redirects to the tutorial map and to true when it
	/// forwards to nextPanel.
	/// </summary>
	public static bool fromMissions = false;
	
	/// <summary>
	/// Each click handler flips its property, and the setter does the relabel and the override
	/// write.
	/// </summary>
	void OnUnlockAllMissionsClick()
	{
		UnlockAllMissions = !UnlockAllMissions;
	}
	
	void OnUnlockAllWeaponsClick()
	{
		UnlockAllWeapons = !UnlockAllWeapons;
	}
	
	void OnEnableTutoClick()
	{
		EnableTuto = !EnableTuto;
	}
	
	void OnXboxClick()
	{
		ValbezoDebug.Log("[OnXboxClick]");
	}

	void OnXboxLoginClick()
	{
		ValbezoDebug.Log("[OnXboxLoginClick]");
	}

	/// <summary>
	/// Does nothing until the user game center is initialized. Then it prefers the platform
	/// achievements UI and falls back to the in-game achievements panel, switched without a
	/// transition.
	/// </summary>
	void OnGoToAchievements()
	{
		if (ValbezoGame.IsInitializedUserGameCenter == false)
		{
			ValbezoDebug.LogWarning("[GameCenter] Not init yet !");
			return ;
		}

		if (Valbezo.UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.ACHIEVEMENTS_UI))
			Valbezo.UserGameCenter.Instance.ShowAchievementsUI();
		else
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), achievementsPanel, ETransitionType.None);
	}

	void OnGoToLeaderboards()
	{
		if (ValbezoGame.IsInitializedUserGameCenter == false)
		{
			ValbezoDebug.LogWarning("[GameCenter] Not init yet !");
			return ;
		}

		if (Valbezo.UserGameCenter.Instance.HasFeature(EUserGameCenterFeatures.LEADERBOARDS_UI))
			Valbezo.UserGameCenter.Instance.ShowAllLeaderboardsUI();
		else
		{
			// The fallback leaderboard screen is given the easy-campaign board before the switch,
			// so it always opens on that board.
			LeaderboardsScreen leaderboard = leaderboardsPanel.cachedTransform.GetComponent<LeaderboardsScreen>();
			leaderboard.setTitle(ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY);
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), leaderboardsPanel, ETransitionType.None);
		}
	}

	/// <summary>
	/// This runs on every activation. Only the first activation in the process (the static flag)
	/// handles ads and popups; later ones forward straight to another panel.
	/// </summary>
	void OnEnable()
	{
		RefreshXboxButtons();

		optionNavigation._Source			= GetComponent<UIPanel>();
		facebookNavigation._Source			= GetComponent<UIPanel>();

		if (_hasAlreadySeenMainScreen == false)
		{
			_hasAlreadySeenMainScreen = true;

			bool FirstStart;
			// A saved "SplashFirstStart" of false means an earlier launch already passed here. For
			// example, a fresh save has no value, so this takes the else branch, which stores
			// false; a later process run reads false and shows the interstitial.
			if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.GLOBAL_INTERNAL, "SplashFirstStart", out FirstStart) && FirstStart == false)
			{
				ValbezoDebug.Log("[MainMenu] Requested ShowSplashInterstitial");

				// The callback ignores res: whatever the result, it locks navigation for the
				// interstitial and clears the Android back handler.
				Valbezo.Ads.Instance.ShowInterstitial(string.Empty, delegate(bool res)
					{
						NavigationManager.Instance.InterstitialLock		= true;
						NavigationManager.Instance.BackNavigationAndroidHandler = null;
					}
				);
			}
			else
			{
				ValbezoDebug.Log("[MainMenu] First start detected, not doing any ads");
				Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.GLOBAL_INTERNAL, "SplashFirstStart", false);

				if (Valbezo.PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
				{
					if (panelGoogleRegisterPopup != null)
					{
						// The popup gets a title key, a description key, this GameObject's name
						// and the string "onGoogleLoginClick", which matches the public method of
						// that name in this class.
						string[] popupInfo =
						{
							"GoogleGameServices_PopupTitle",
							"GoogleGameServices_PopupDesc",
							name,
							"onGoogleLoginClick",
						};
						NotificationsManager.AskForPopup(panelGoogleRegisterPopup, popupInfo, false);
					}
					else
						ValbezoDebug.LogWarning("[MainMenu] Needed to display google register popup but it was null!");
				}
			}
		}
		else if (TutoManager.ShouldDisplayTutoMap)
		{
			fromMissions = false;
			// The tutorial map takes priority over nextPanel on a later activation.
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), mapPanel, ETransitionType.None);
		}
		else	//came from another menu
		{
			fromMissions = true;
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), nextPanel, ETransitionType.None);
		}
	}

	private void GoToMapOrGame(GameObject titleMenu)
	{
		// Sets the back navigation to return to this panel, then grants the auto-repair item when
		// autoRepair is "true" or the application type is "premium". Both checks ignore case.
		Valbezo.GooglePlusSystem.Instance.HidePlus();
		backNavigation._Destination		= GetComponent<UIPanel>();
		backNavigation._TransitionType	= ETransitionType.None;
		if ((BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.autoRepair") &&
			   BuildConfigVariables.Instance.GetVariable("com.valbezo.game.autoRepair").ToLower().CompareTo("true") == 0) ||
			(BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type") &&
			   BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0))
		{
			Valbezo.Shop.Instance.GetGameItem("ArmorAutoRepairItem").SetOwnedCount(1);
		}
		// The deactivation state is read once here and used only in the fourth branch below.
		bool DeactivateTuto = TutoManager.TutoDeactivated;
		if (BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.unlockAllWeapon") &&
		   BuildConfigVariables.Instance.GetVariable("com.valbezo.game.debug.unlockAllWeapon").ToLower().CompareTo("true") == 0)
		{
			// Unlock-all grants one of every non-null weapon before any tutorial branch runs, so
			// the grants stack with the tutorial grants.
			foreach(AbstractWeapon.EWeapon eCurWeapon in AbstractWeapon.GetNonNullWeapons())
				Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)eCurWeapon].name).SetOwnedCount(1);
		}
		// The branches are checked in priority order: tutorial mission 1, tutorial mission 2,
		// tutorial map, tutorial deactivated, plain map. Mission 1 grants the rifle and the
		// mortar, binds them to tap and long press, and loads Map_01 as the tutorial mission.
		if(TutoManager.ShouldLaunchTutoMission1)
		{
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
			//get mortar
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);
			// end get mortar
			MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
			MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
			MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NONE;
			MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
			MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
			MissionVariables.Instance.nextMap = "Map_01";
			LoadingSceneManager.StartLoadingLevel("Map_01");
		}
		else if(TutoManager.ShouldLaunchTutoMission2)
		{
			//get napalm
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_NAPALM].name).SetOwnedCount(1);
			// end get napalm
			MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
			// Mission 2 keeps the mission 1 bindings, adds napalm on the double-finger slide and
			// loads Map_02a.
			MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
			MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
			MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
			MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
			MissionVariables.Instance.nextMap = "Map_02a";
			LoadingSceneManager.StartLoadingLevel("Map_02a");
		}
		else if(TutoManager.ShouldDisplayTutoMap)
		{
			NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
		}
		else if(DeactivateTuto == true)
		{
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_SIMPLERIFLE].name).SetOwnedCount(1);
			// get mortar
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_MORTAR].name).SetOwnedCount(1);
			// end get mortar
			//get Napalm
			Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[(int)AbstractWeapon.EWeapon.E_NAPALM].name).SetOwnedCount(1);
			// end get Napalm
			if (MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_NONE)
			{
				// With the tutorial deactivated, the three starter weapons are granted, but the
				// default loadout is applied only when no tap weapon is equipped, so an existing
				// loadout is kept.
				MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
				MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
				MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
				MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;
			}
			NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
		}
		else
		{
			NavigationManager.Instance.LaunchSwitch(GetComponent<UIPanel>(), mapPanel, ETransitionType.FromBottom);
		}
	}

	void onSwitchStartExit()
	{
		// Before this panel leaves, the social bar, the panel and the plus display are hidden.
		// onSwitchFinished shows them again.
		NavigationManager.SetActiveState(socialBar.transform, false);
		windowsXboxPanel.gameObject.SetActive(false);
		Valbezo.GooglePlusSystem.Instance.HidePlus();
	}
	
	public void onGoogleLoginClick()
	{
		ValbezoDebug.Log("[SocialBar] OnGooglePlusClick - Logging in");
		// Only SUCCESS refreshes the buttons. Any other result leaves the current controls as they
		// are.
		Valbezo.UserGameCenter.Instance.SignIn(delegate(Valbezo.EUserGameCenterResult result)
		{
			if (result == Valbezo.EUserGameCenterResult.SUCCESS)
				HandleGameCenterButtons();
		});
	}

	/// <summary>
	/// If either UI feature is missing, both buttons and the panel are destroyed. For GPLAY the
	/// panel toggles its login box against its game-center box, and for any other game center the
	/// two buttons show only when signed in. The null checks matter because a GameObject destroyed
	/// here compares equal to null on later calls.
	/// </summary>
	public void HandleGameCenterButtons ()
	{
		if (!Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterFeatures.ACHIEVEMENTS_UI) ||
			!Valbezo.UserGameCenter.Instance.HasFeature(Valbezo.EUserGameCenterFeatures.LEADERBOARDS_UI))
		{
			GameObject.Destroy(achievementsBtn);
			GameObject.Destroy(leaderboardsBtn);
			GameObject.Destroy(panelGooglePlus);
		}
		else
		{
			bool bSignedIn = Valbezo.UserGameCenter.Instance.IsSignedIn();
			if (Valbezo.UserGameCenter.Instance.Current == Valbezo.EGameCenter.GPLAY)
			{
				GameObject.Destroy(achievementsBtn);
				GameObject.Destroy(leaderboardsBtn);

				if (panelGooglePlus != null)
				{
					// FindChild needs direct children named exactly "Login_Box" and
					// "GameCenter_Box".
					panelGooglePlus.transform.FindChild("Login_Box").gameObject.SetActive(!bSignedIn);
					panelGooglePlus.transform.FindChild("GameCenter_Box").gameObject.SetActive(bSignedIn);

					if (bSignedIn == true)
					{
						panelGooglePlusAchievementsLabel.text	= ValbezoLocManager.GetLocalisation("ProfileMenu_Achievements");
						panelGooglePlusLeaderboradsLabel.text	= ValbezoLocManager.GetLocalisation("ProfileMenu_Leaderboards");
					}
					else
					{
						panelGooglePlusAchievementsLabel.text	= string.Empty;
						panelGooglePlusLeaderboradsLabel.text	= string.Empty;
					}
				}
			}
			else
			{
				GameObject.Destroy(panelGooglePlus);

				if (achievementsBtn != null)
				{
					achievementsBtn.SetActive(bSignedIn);
					// Passing true includes inactive labels, so the text is set even while the
					// button is hidden. Signed out, each label gets an empty string.
					foreach(UILabel label in achievementsBtn.GetComponentsInChildren<UILabel>(true))
					{
						if (bSignedIn == true)
						{
							label.text = ValbezoLocManager.GetLocalisation("ProfileMenu_Achievements");
						}
						else
						{
							label.text = string.Empty;
						}
					}
				}
				if (leaderboardsBtn != null)
				{
					leaderboardsBtn.SetActive(bSignedIn);
					foreach(UILabel label in leaderboardsBtn.GetComponentsInChildren<UILabel>(true))
					{
						if (bSignedIn == true)
						{
							label.text = ValbezoLocManager.GetLocalisation("ProfileMenu_Leaderboards");
						}
						else
						{
							label.text = string.Empty;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Being static, this flag survives disable and enable cycles and new instances of the menu, so
	/// the first-show branch in OnEnable runs once per process.
	/// </summary>
	private static bool _hasAlreadySeenMainScreen = false;

	void onSwitchMiddle()
	{
		// Mid-switch, the game-center controls are rebuilt, both banners are hidden and the
		// navigation sources are pointed at this panel again.
		HandleGameCenterButtons();
		windowsXboxPanel.gameObject.SetActive(false);

		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, false);
		NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);		

		optionNavigation._Source		= GetComponent<UIPanel>();
		facebookNavigation._Source		= GetComponent<UIPanel>();
	}
	void onSwitchFinished()
	{
		RefreshXboxButtons();

		NavigationManager.SetActiveState(socialBar.transform, true);
		socialBar.UpdateSocialBar();
		Valbezo.GooglePlusSystem.Instance.DisplayPlus();
	}

	static System.Action<bool> ev;
}
