/*
 * Persistent game singleton that runs startup work: it keeps the screen awake, lowers high
 * resolutions, ties ad removal to its purchase, grants welcome coins once, starts the achievements
 * service and sets up phone tiles. Unity calls Awake, then OnEnable, then Start, so the
 * synchronous setup runs first, coins and the service follow, and the saved music volume is
 * applied last. Readiness needs two static flags, one set in OnEnable and one in the service
 * callback, and whichever is set second fires onInitializationDone.
 */
using UnityEngine;
using System;
using Valbezo;

public class ValbezoGame : MonoBehaviour {
	
	static ValbezoGame _instance;
	
	/// <summary>
	/// Logs an error but still returns null before Awake; use IsInitialized to test without
	/// logging.
	/// </summary>
	public static ValbezoGame Instance {
		get {
			if(_instance == null) ValbezoDebug.LogError("[Game] ValbezoGame has not been created yet!");
			return _instance;
		}
	}

    public static bool IsInitialized
    {
        get { return _instance != null; }
    }

	/// <summary>
	/// Static, so once set they stay set for the rest of the process.
	/// </summary>
	static bool isInitializedUserGameCenter = false;
	static bool isInitializedValbezoGame = false;
    private static bool _isFirstLaunch = true;

	public bool IsInitializationDone() {
		return isInitializedUserGameCenter && isInitializedValbezoGame;
	}

	/// <summary>
	/// Cleared right after it fires, so each handler runs at most once and a handler added later is
	/// never called.
	/// </summary>
	public static event Action onInitializationDone;

	public  void Awake()
	{
        ValbezoDebug.Log("[ValbezoGame] Initializing ");
		// There can only be one
		if( _instance == null ) {
			_instance = this;
		} else {
			ValbezoDebug.LogError("[HUD] ValbezoGame must be unique and activated!");
		}

		DontDestroyOnLoad(gameObject);

		Screen.sleepTimeout = SleepTimeout.NeverSleep;

        bool launchedGameAlready;
        // GetStoredValue returns false when the key is absent, which marks a first launch; the
        // flag is then saved.
        if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._GENERAL_SCORE, "hasLaunchedGame", out launchedGameAlready))
        {
            _isFirstLaunch = true;
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._GENERAL_SCORE, "hasLaunchedGame", true);
        }
    
        CheckAds();

        Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.WelcomeAfterStop, WatchVideo.CallbackToSaveCoins);

		CheckResolution();

		WinRTLiveTilesManagerBFF.Instance.Init();
	}

    public void Start()
    {
        CheckMusicVolume();
    }

	void InitGameCenter()
	{
		// The callback sets the flag whatever gameCenterResult holds, so readiness does not depend
		// on the service succeeding.
		UserGameCenterBFF.Instance.Initialize(delegate(EUserGameCenterResult gameCenterResult) {
			ValbezoDebug.Log("[ValbezoGame] UserGameCenter initialization done");

            isInitializedUserGameCenter = true;
            shouldTriggerEvent();
		});
	}

    /// <summary>
    /// Static and callable at any time; when no volume is saved it stores 0.5 first. The music is
    /// the AudioSource on the UICamera found under NavigationManager, whose Instance must be set.
    /// </summary>
    public static void CheckMusicVolume()
    {
        float volume = 0f;
        if (!UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._CONFIG, "MusicVolume", out volume))
        {
            volume = 0.5f;
            UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._CONFIG, "MusicVolume", volume);
        }

        UICamera camera = NavigationManager.Instance.gameObject.GetComponentInChildren<UICamera>();
        if (camera)
        {
            AudioSource mainMenuMusic = camera.GetComponent<AudioSource>();
            if (mainMenuMusic)
            {
                mainMenuMusic.volume = volume;
            }
        }
    }

	private void CheckResolution()
	{
		ValbezoDebug.Log("[GraphConfig] CheckResolution "+Screen.width+" "+Screen.height);
		int MAX_WIDTH = 1280;
		int MAX_HEIGHT = 800;
		int height = 720;
		
		// resolution > 1280x800
		if(Screen.width > MAX_WIDTH && Screen.height > MAX_HEIGHT)
		{
			// Example: 2560x1600 gives a rate of 1.6 and a width of 1152, so the screen switches
			// to 1152x720 full screen; 1920x800 is left alone because its height is not above 800.
			float rate = (float)Screen.width / Screen.height;
			
			int width = (int)(rate * height);
			
			ValbezoDebug.Log("[GraphConfig] old res "+Screen.width+" "+Screen.height+" "+rate);
			Screen.SetResolution(width, height, true);
			ValbezoDebug.Log("[GraphConfig] new res "+width+" "+height);
		}
		
		// Mobile optimization
		QualitySettings.masterTextureLimit = 0; // Resolution : full (use 1 for half)
	}

    private void CheckAds()
    {
        ValbezoDebug.Log("[ValbezoGame] Checking if ads should be disable.");
        GameItem item = Shop.Instance.GetGameItem("NoAdvertisementItem");
        if(item != null)
        {
            // An owned item disables ads now; otherwise the handler waits for a purchase. A
            // missing item leaves ads as they are.
            if(item.IsOwned)
            {
                Ads.Instance.DisableAds();
            }
            else
            {
                item.OwnedCountHasChanged += OnDisableAdsBought;
            }
        }
    }

    private void OnDisableAdsBought(GameItem item, int o, int n)
    {
        Ads.Instance.DisableAds();
    }

    public static bool CanDisplayBubble
    {
        get
        {
            return true;
        }
    }

    public static bool IsInitializedUserGameCenter
    {
        get
        {
            return isInitializedUserGameCenter;
        }
    }

	
	/// <summary>
	/// Invokes and then clears the event only when both flags are set; otherwise it just logs,
	/// checking the service flag first.
	/// </summary>
	void shouldTriggerEvent() {
		if(isInitializedValbezoGame && isInitializedUserGameCenter) {
			ValbezoDebug.Log("[ValbezoGame] Triggering onInitializationDone");
			if(onInitializationDone != null) {
				onInitializationDone();
				onInitializationDone = null;
			}
		} else if(!isInitializedUserGameCenter) {
			ValbezoDebug.Log("[ValbezoGame] Still waiting for usergame center initialization done");
		}  else if(!isInitializedValbezoGame) {
			ValbezoDebug.Log("[ValbezoGame] Still waiting for valbezoGame initialization done");
		}
	}

	void OnEnable() {
        giveMoneyOnStart();

		// Started before this object's own flag is set, so if the service calls back immediately,
		// shouldTriggerEvent there only logs and the call below fires the event.
		InitGameCenter();

		isInitializedValbezoGame = true;
		shouldTriggerEvent();
		
		ValbezoDebug.Log("[ValbezoGame] End of initialization ");
	}

    private void giveMoneyOnStart()
    {
        if (BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.moneyOnStart"))
        {
            int val = 100;
            bool couldParse = int.TryParse(BuildConfigVariables.Instance["com.valbezo.game.debug.moneyOnStart"], out val);
            if (!couldParse)
            {
                ValbezoDebug.Log("[ValbezoGame] Can't parse value of \"com.valbezo.game.debug.moneyOnStart\" build config variable, can't give money");
                return;
            }

            bool isFirstTime;
            // True when no flag is saved or the saved flag is false; a saved true means the coins
            // were already given.
            isFirstTime = !UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict._GENERAL_SCORE, "alreadyHadFreeFirstTimeCoins", out isFirstTime) || !isFirstTime;

            if (isFirstTime)
            {
                Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(val);
                UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict._GENERAL_SCORE, "alreadyHadFreeFirstTimeCoins", true);
            }
            else
            {
                ValbezoDebug.Log("[ValbezoGame] Welcome coins already rewarded.");
            }
        }
        else
        {
            ValbezoDebug.LogWarning("[Shop] Missing build config variables 'com.valbezo.game.debug.moneyOnStart' in the BuildConfigVariables. Not giving any money.");
        }
    }

	void OnApplicationQuit()
	{
        ValbezoDebug.Log("[Save] Auto save on quit");
        UserSettingsSystem.Instance.Save();
    }


    public static bool IsInGame()
    {
        return InGameScene.IsInGame;
    }
}
