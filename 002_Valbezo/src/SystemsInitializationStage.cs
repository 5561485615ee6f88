/*
 * Runs the game's fixed start-up sequence from Unity's Update while this stage is active. On each
 * frame with no step waiting, it advances _currentInitializationStep and starts one system:
 * platform bridge, notifications, settings, live variables, audio, age consent, ads, push and
 * local notifications, analytics, store and social services, and cloud saves. It then shows the
 * loading stage, gathers the next stages' list and starts the debug console. Each Initialize
 * method sets _withinInitialization while its system works and clears it from the system's
 * completion callback, which holds Update on that step; systems with no callback, or disabled by a
 * build variable, clear it themselves. The stage also serves as the IUserGameCenterConfig handed
 * to UserGameCenter.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;
using System.Diagnostics;

public class SystemsInitializationStage : ConcurentStages, IUserGameCenterConfig
{
    [SerializeField]
    private AbstractStage _nextStage;
    [SerializeField]
    private AbstractStage _loadingStage;
    [SerializeField]
    private COPPAPopup _coppaPopup;
    [SerializeField]
    private DebugConsole _debugConsole;

    /// <summary>
    /// Set when the gathered list is exhausted; Update then only logs and hands over.
    /// </summary>
    private bool _systemsAreInitialized;
    /// <summary>
    /// True while a started system has not yet called back; Update does not advance until it is
    /// cleared.
    /// </summary>
    private bool _withinInitialization;

    /// <summary>
    /// Starts at -1 so the first increment selects step 0.
    /// </summary>
    private int _currentInitializationStep = -1;
    private List<AbstractStage> _gatheredInitList = new List<AbstractStage>();
    /// <summary>
    /// Index in _gatheredInitList of the stage being polled.
    /// </summary>
    private int _cursorInInitList;
    /// <summary>
    /// Number of false returns from the current gathered stage; reset on success and shown only in
    /// the loading-times label.
    /// </summary>
    private int _numberOfInitForOneStage;
    /// <summary>
    /// Makes the hand-over take two frames: one to log, the next to switch stages.
    /// </summary>
    private bool _loadingTimesLogged;

    /// <summary>
    /// Serialized, so values set in the Unity inspector replace these defaults.
    /// </summary>
    [SerializeField]
    private string[] _achievementsNames = new string[] {
    // Default achievement MVP game
    "achievement_kill_100_stuff",

    // Burning Earth
    "E_ACHIEVEMENT_02"
    ,"E_ACHIEVEMENT_03"
    ,"E_ACHIEVEMENT_04"
    ,"E_ACHIEVEMENT_05"
    ,"E_ACHIEVEMENT_06"
    ,"E_ACHIEVEMENT_07"
    ,"E_ACHIEVEMENT_08"
    ,"E_ACHIEVEMENT_09"
    ,"E_ACHIEVEMENT_10"
    ,"E_ACHIEVEMENT_11"
    ,"E_ACHIEVEMENT_12"
    };

    [SerializeField]
    private string[] _leaderboardNames = new string[] {
    // Default leaderboard MVP game
    "Leaderboard_SurvivalScore"
    };

    /// <summary>
    /// Exposed through IUserGameCenterConfig; step 12 passes this stage to
    /// UserGameCenter.Initialize.
    /// </summary>
    public string[] Achievements { get { return _achievementsNames; } }
    public string[] Leaderboards { get { return _leaderboardNames; } }

    /// <summary>
    /// Called every frame by Unity; nothing happens while the stage is inactive, so the sequence
    /// pauses if the stage is left.
    /// </summary>
    void Update()
	{
        if (StageIsActive == false)
        {
            return;
        }


        // Finished: the first frame logs the loading times, the next one leaves the stage.
        if (_systemsAreInitialized)
        {
            if (_loadingTimesLogged)
            {
                GoToNextStage();
            }
            else
            {
                LogLoadingTimes();
                _loadingTimesLogged = true;
            }
        }
        else if( _withinInitialization == false )
        {
            ++_currentInitializationStep;

            // Steps 0 to 19 start systems, 20 shows the loading stage, 21 gathers the next stages'
            // list, 22 starts the debug console, and every later value polls the gathered list.
            switch (_currentInitializationStep)
            {
                case 0:
                    {
                        UnityEngine.Debug.Log("[SystemsInitializationStage] InitializePlatformBridge");
                        AddNameInLoadingTimes("InitializePlatformBridge");
                        InitializePlatformBridge();
                        break;
                    }
                case 1:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeNotifications");
                        AddNameInLoadingTimes("InitializeNotifications");
                        InitializeNotifications();
                        break;
                    }
                case 2:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeUserSettings");
                        AddNameInLoadingTimes("InitializeUserSettings");
                        InitializeUserSettings();
                        break;
                    }
                case 3:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeLiveVariables");
                        AddNameInLoadingTimes("InitializeLiveVariables");
                        InitializeLiveVariables();
                        break;
                    }
                case 4:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeAudio");
                        AddNameInLoadingTimes("InitializeAudio");
                        InitializeAudio();
                        break;
                    }
                case 5:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeCOPPA");
                        AddNameInLoadingTimes("InitializeCOPPA");
                        InitializeCOPPA();
                        break;
                    }
                case 6:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeAds");
                        AddNameInLoadingTimes("InitializeAds");
                        InitializeAds();
                        break;
                    }
                case 7:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializePushNotifications");
                        AddNameInLoadingTimes("InitializePushNotifications");
                        InitializePushNotifications();
                        break;
                    }
                case 8:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeLocalNotifications");
                        AddNameInLoadingTimes("InitializeLocalNotifications");
                        InitializeLocalNotifications();
                        break;
                    }
                case 9:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeAnalytics");
                        AddNameInLoadingTimes("InitializeAnalytics");
                        InitializeAnalytics();
                        break;
                    }
                case 10:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeGetMoreGames");
                        AddNameInLoadingTimes("InitializeGetMoreGames");
                        InitializeGetMoreGames();
                        break;
                    }
                case 11:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeRateThisApp");
                        AddNameInLoadingTimes("InitializeRateThisApp");
                        InitializeRateThisApp();
                        break;
                    }
                case 12:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeGameCenter");
                        AddNameInLoadingTimes("InitializeGameCenter");
                        InitializeGameCenter();
                        break;
                    }
                case 13:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeDistantSave");
                        AddNameInLoadingTimes("InitializeDistantSave");
                        InitializeDistantSave();
                        break;
                    }
                case 14:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeFacebook");
                        AddNameInLoadingTimes("InitializeFacebook");
                        InitializeFacebook();
                        break;
                    }
                case 15:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeShop");
                        AddNameInLoadingTimes("InitializeShop");
                        InitializeShop();
                        break;
                    }
                case 16:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeFabZat");
                        AddNameInLoadingTimes("InitializeFabZat");
                        InitializeFabZat();
                        break;
                    }
                case 17:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeGooglePlus");
                        AddNameInLoadingTimes("InitializeGooglePlus");
                        InitializeGooglePlus();
                        break;
                    }
                case 18:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeOdnoklassniki");
                        AddNameInLoadingTimes("InitializeOdnoklassniki");
                        InitializeOdnoklassniki();
                        break;
                    }
                case 19:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] InitializeQuavilorCarnival");
                        AddNameInLoadingTimes("InitializeQuavilorCarnival");
                        InitializeQuavilorCarnival();
                        break;
                    }
                case 20:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] Displaying loading stage!");
                        AddNameInLoadingTimes("Displaying loading stage");
                        // A missing loading stage is tolerated and the sequence goes on.
                        if (_loadingStage != null)
                        {
                            _loadingStage.EnterStage();
                        }
                        break;
                    }
                case 21:
                    {
                        ValbezoDebug.Log("[SystemsInitializationStage] Initialize next stages!");
                        AddNameInLoadingTimes("GatherInitializationList");
                        // Reset before gathering so the list holds only the entries from
                        // _nextStage.
                        _gatheredInitList.Clear();
                        _cursorInInitList = 0;
                        _nextStage.GatherInitializationList(this, ref _gatheredInitList);
                        break;
                    }
                case 22:
                {
                    // Runs after the list is gathered but before any gathered stage is polled.
                    ValbezoDebug.Log("[SystemsInitializationStage] Initialize Debug console!");
                    AddNameInLoadingTimes("InitializeDebugConsole");
                    InitializeDebugConsole();
                    break;
                }
                default:
                    {
                        // Polls gathered stages for up to about 50 ms per frame; the cursor
                        // advances only when Init() returns true.
                        Stopwatch stopWatch = Stopwatch.StartNew();
                        int count = 0;
                        while (stopWatch.ElapsedMilliseconds < 50 && !_systemsAreInitialized)
                        {
                            ++count;
                            // Finished or empty list: the heap is grown once and the stage is
                            // marked done, which ends the loop.
                            if (_cursorInInitList >= _gatheredInitList.Count)
                            {
                                MakeTheHeapLarger();
                                _systemsAreInitialized = true;
                            }
                            else
                            {
                                AddNameInLoadingTimes("InitStageAtIndex" + _cursorInInitList + " ( " + _gatheredInitList[_cursorInInitList].name + "), InitNumber = " + _numberOfInitForOneStage);
                                // A false return asks for another call, which happens in this
                                // frame if the budget allows, otherwise next frame.
                                if (_gatheredInitList[_cursorInInitList].Init() == true)
                                {
                                    ++_cursorInInitList;
                                    _numberOfInitForOneStage = 0;
                                }
                                else
                                {
                                    ++_numberOfInitForOneStage;
                                }
                            }
                        }

                        // count is the number of Init() calls that fitted in this frame's budget.
                        UnityEngine.Debug.Log("[SystemsInitializationStage] Count = " + count);
                    }
                    break;
            }
        }
	}

    private void AddNameInLoadingTimes(string name)
    {

    }

    private void SetTimeInLoadingTimes(float time)
    {

    }

    private void LogLoadingTimes()
    {

    }

    private void InitializePlatformBridge()
    {
        // The flag is set before the call, so a callback that runs synchronously still leaves it
        // cleared instead of being overwritten afterwards.
        _withinInitialization = true;
        PlatformBridge.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeNotifications()
    {
        _withinInitialization = true;
        NotificationsManager.Initialize();
        _withinInitialization = false;
    }

    private void InitializeUserSettings()
    {
        // A build variable can turn user settings off; the step then completes at once.
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.usersettings.disabled"))
        {

            _withinInitialization = false;
            return;
        }

        _withinInitialization = true;
        // The delegate is the only place the flag is cleared, so Update waits until
        // UserSettingsSystem reports completion.
        UserSettingsSystem.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeLiveVariables()
    {
        // Same opt-out as user settings, through its own build variable.
        if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.livevariables.disabled"))
        {
            _withinInitialization = false;
            return;
        }

        _withinInitialization = true;
        LiveVariablesSystem.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeAudio()
    {
        _withinInitialization = true;
        SystemAudio.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeCOPPA()
    {
        _withinInitialization = true;
        // The step stays open until the player answers, because the flag is cleared only in the
        // answer delegates or in the fallbacks below.
        LegalTermsSystem.Instance.Initialize(
                  delegate()
                  {
                      // The age prompt appears only when no age answer is stored yet; otherwise
                      // the step ends immediately.
                      if (LegalTermsSystem.Instance.IsAgeCriteriaSet == false)
                      {
                          if (_coppaPopup != null)
                          {
                              NotificationsManager.AskForPopup(
                                  _coppaPopup
                                  , new PopupArguments(
                                      // PARENT YES
                                      delegate()
                                      {
                                          // Parent confirmed: the criterion is recorded as met and
                                          // start-up continues.
                                          LegalTermsSystem.Instance.AgeCriteriaMet = true;
                                          _withinInitialization = false;
                                      }
                                      // PARENT NO
                                      , delegate()
                                      {
                                          // With this build variable set, answering no quits the
                                          // application and the flag stays set, so no later step
                                          // starts.
                                          if( BuildConfigVariables.Instance.GetVariableAsBool("valbezo.legalterms.forcequitonno") )
                                          {
                                              Application.Quit();
                                              return;
                                          }

                                          // Otherwise the answer is recorded as not met and
                                          // start-up continues.
                                          LegalTermsSystem.Instance.AgeCriteriaMet = false;
                                          _withinInitialization = false;
                                      }
                                  )
                                  , false
                              );
                          }
                          else
                          {
                              // Without a popup asset the criterion is recorded as not met and
                              // start-up continues.
                              ValbezoDebug.LogError("[SystemsInitializationStage] No COPPA popup!!");
                              LegalTermsSystem.Instance.AgeCriteriaMet = false;
                              _withinInitialization = false;
                          }
                      }
                      else
                      {
                          _withinInitialization = false;
                      }
                  }
              );
    }

    private void InitializeAds()
    {
        _withinInitialization = true;
        Ads.Instance.InitAllAds();
        _withinInitialization = false;
    }

    private void InitializePushNotifications()
    {
        _withinInitialization = true;
        SystemPushNotification.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeLocalNotifications()
    {
        _withinInitialization = true;
        LocalNotification.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeAnalytics()
    {
        _withinInitialization = true;
        // Analytics, the two GetMoreGames singletons, RateThisApp and Shop are only checked for
        // existence; a null instance is logged and the step still completes in the same frame.
        if (Valbezo.Analytics.instance == null)
        {
            ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.Analytics.Instance is null on this platform... This should not happen.");
        }
        _withinInitialization = false;
    }

    private void InitializeGetMoreGames()
    {
        _withinInitialization = true;
        if (ValbezoGetMoreGames.Instance == null)
        {
            ValbezoDebug.LogError("[SystemsInitializationStage] ValbezoGetMoreGames.Instance is null on this platform... This should not happen.");
        }
        if (GetMoreGames.instance == null)
        {
            ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.GetMoreGames.Instance is null on this platform... This should not happen.");
        }
        _withinInitialization = false;
    }

    private void InitializeRateThisApp()
    {
        _withinInitialization = true;
        if (RateThisApp.Instance == null)
        {
            ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.RateThisApp.Instance is null on this platform... This should not happen.");
        }
        _withinInitialization = false;
    }

    private void InitializeGameCenter()
    {
        _withinInitialization = true;
        // Passes this stage as the config and clears the flag whatever result is reported.
        UserGameCenter.Instance.Initialize(
                                this
                                , ( EUserGameCenterResult EUserGameCenterResult ) =>
                                  {
                                      _withinInitialization = false;
                                  }
                           );
    }

    private void InitializeDistantSave()
    {
        _withinInitialization = true;
        // Cloud-save setup runs after the GameCenter step, and only its callback ends the step.
        DistantUserSettingsSystem.Instance.Initialize(
                  delegate()
                  {
                      _withinInitialization = false;
                  }
              );
    }

    private void InitializeFacebook()
    {
        // Compared with the exact text "true", unlike the other opt-outs, which go through
        // GetVariableAsBool.
        if (BuildConfigVariables.Instance.GetVariable("valbezo.facebook.disableinit") == "true")
        {
            _withinInitialization = false;
            return;
        }

        _withinInitialization = true;
        // The app id comes from build configuration and is passed straight to FacebookSystem.
        string appId = BuildConfigVariables.Instance.GetVariable("valbezo.facebook.appid");

        FacebookSystem.Instance.Initialize(
                  appId
                  , delegate()
                  {
                      _withinInitialization = false;
                  }
        );
    }

    private void InitializeOdnoklassniki()
    {
        // Skipped when the system reports itself disabled or the build variable opts out; either
        // way the step completes at once.
        if ((!OdnoklassnikiSystem.Instance.IsEnabled) || (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.odnoklassniki.disableinit")))
        {
            _withinInitialization = false;
            return;
        }

        _withinInitialization = true;
        OdnoklassnikiSystem.Instance.Initialize(
            delegate()
            {
                _withinInitialization = false;
            }
        );
    }

    private void InitializeQuavilorCarnival()
    {
        // Only the system's own IsEnabled decides here; there is no build-variable opt-out.
        if (!QuavilorCarnivalSystem.Instance.IsEnabled)
        {
            _withinInitialization = false;
            return;
        }

        _withinInitialization = true;
        QuavilorCarnivalSystem.Instance.Initialize(
            delegate()
            {
                _withinInitialization = false;
            }
        );
    }

    private void InitializeShop()
    {
        _withinInitialization = true;
        if (Shop.Instance == null)
        {
            ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.Shop.Instance is null on this platform... This should not happen.");
        }
        _withinInitialization = false;
    }

    private void InitializeFabZat()
    {
        _withinInitialization = true;
        // FabZat and GooglePlus have no opt-out here; only their callbacks end their steps.
        FabZat.Instance.Initialize(
            delegate()
            {
                _withinInitialization = false;
            }
        );
    }

    private void InitializeGooglePlus()
    {
        _withinInitialization = true;
        GooglePlusSystem.Instance.Initialize(
            delegate ()
            {
                _withinInitialization = false;
            }
        );
    }

    private void InitializeDebugConsole()
    {
        _withinInitialization = true;
        DebugConsoleSystem.Instance.Initialize(
            delegate()
            {
                // The console object is created only when the system is enabled and a prefab is
                // assigned; the step completes either way.
                if (DebugConsoleSystem.Instance.IsEnable && _debugConsole != null)
                {
                    DebugConsoleSystem.Instance.InstantiateDebugConsole(_debugConsole);
                }
                _withinInitialization = false;
            }
        );
    }

    /// <summary>
    /// Leaves the loading stage if present, then this stage, then enters _nextStage.
    /// </summary>
    private void GoToNextStage()
    {
        if (_loadingStage != null)
        {
            _loadingStage.LeaveStage();
        }
        LeaveStage();
        _nextStage.EnterStage();
    }

    private void MakeTheHeapLarger()
    {
        // Each unit allocates 1024 arrays of 1024 bytes, about 1 MB; the default of 0 allocates
        // nothing, and 2 allocates about 2 MB that is unreachable once the method returns.
        int platformHeapSizeMultiplier = BuildConfigVariables.Instance.GetVariableAsInteger("valbezo.systems.increasedheapsize", 0);

        var array = new object[platformHeapSizeMultiplier];
        for (var j = 0; j < platformHeapSizeMultiplier; ++j)
        {
            array[j] = new object[1024];

            // 1 ko
            var array2 = (object[])array[j];
            for (int i = 0; i < 1024; i++)
            {
                ((object[])array[j])[i] = new byte[1024];
            }
        }
    }
}
