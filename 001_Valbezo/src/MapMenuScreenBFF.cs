/*
 * Runs the mission map menu. On switch-in, onSwitchMiddle instantiates a Russian or European map
 * panel under this object and sizes its tiled background to the screen aspect. It then sets each
 * mission tile's state from build flags, tutorial flags and saved easy wins, centers on the
 * current mission and selects it. Selecting a tile makes Update slide the start panel out, refresh
 * its recap while it is hidden, then slide it back; selecting the same tile again launches the
 * briefing. Pad shoulder buttons step through the non-closed tiles in name order, and the stick
 * scrolls the map. On switch-out the map panel is destroyed, so the next switch-in builds a fresh
 * one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapMenuScreenBFF : MonoBehaviour
{
    [SerializeField]
    UIPanel StartPanel;
    [SerializeField]
    UIPanel SurvivalPanel;
    [SerializeField]
    UIPanel MainMenuPanel;

    [SerializeField]
    UIPanel NotYetAvailableSurvivalPanel;
    [SerializeField]
    AbstractValbezoPopup _simpleTextPopupPrefab;

    [SerializeField]
    UIPanel briefingScreen;

    [SerializeField]
    DailyGiftBFF dailyGift;

    [SerializeField]
    UINavigation backNavigation;

    [SerializeField]
    UINavigation optionNavigation;

    [SerializeField]
    UINavigation facebookNavigation;

    [SerializeField]
    UIPanel _europeMap;

    [SerializeField]
    UIPanel _russianMap;
    /// <summary>
    /// Null until Initialize instantiates a map prefab, and reset to null in onSwitchFinishedExit.
    /// The instance is parented under this object, which is what lets the GetComponentsInChildren
    /// searches in this class find its tiles and background.
    /// </summary>
    UIPanel _currentMapPanel;
    UIScrollView _currentMapScrollView;


    [SerializeField]
    SocialBarBFF socialBar;

    [SerializeField]
    TutoMenuManagerBFF _tutoMenuManager = null;

    bool _bStartLoading = false;

    public static event Action SceneIsReady;

    /// <summary>
    /// Assigned in Initialize rather than Awake, so Instance stays null until the screen has first
    /// been switched in; no method here clears it.
    /// </summary>
    private static MapMenuScreenBFF _instance = null;
    public static MapMenuScreenBFF Instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Must run before SetDragBounds and RetrieveAllMission. It parents the map under this
    /// transform, resets its scale and position and activates it, so its tiles become children that
    /// those searches can reach. It also records the start panel's resting x and its hidden x, 380
    /// units further along x (a base of 0 gives a hidden x of 380).
    /// </summary>
    void Initialize()
    {
        _instance = this;

        _startPannelBaseXPosition = StartPanel.transform.localPosition.x;
        _startPannelHiddenXPosition = StartPanel.transform.localPosition.x + _startPannelHiddenXDelta;

        // An instance left from a previous switch-in is reused, so the language check only applies
        // when none exists.
        if (_currentMapPanel == null)
        {
            if (UseRussianMap)
            {
                _currentMapPanel = GameObject.Instantiate(_russianMap) as UIPanel;
            }
            else
            {
                _currentMapPanel = GameObject.Instantiate(_europeMap) as UIPanel;
            }
        }
        _currentMapPanel.transform.parent = this.transform;
        _currentMapPanel.transform.localScale = Vector3.one;
        _currentMapPanel.transform.localPosition = Vector3.zero;
        _currentMapPanel.gameObject.SetActive(true);

        _currentMapScrollView = _currentMapPanel.GetComponent<UIScrollView>();
    }

    public bool UseRussianMap
    {
        get
        {
            // Both conditions are required: the build variable must be exactly the string "true"
            // and the current language must be Russian. Otherwise the European map and its size
            // settings are used.
            return Valbezo.PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.russianmapavailable") == "true" &&
                Valbezo.ValbezoLocManager.GetActualLanguage() == SystemLanguage.Russian;
        }
    }

    public static void RaiseSceneIsReadyEvent()
    {
        // With no subscribers the event field is null, so the check keeps the call from throwing.
        if (SceneIsReady != null)
        {
            SceneIsReady();
        }
    }

    /// <summary>
    /// The hidden x is the base x plus this delta, and the speed is in local units per second. At
    /// 2500, a full 380-unit slide takes about 0.15 s.
    /// </summary>
    float _startPannelHiddenXDelta = 380f;
    float _movingStartBasePannelXSpeed = 2500f;

    float _startPannelBaseXPosition;
    float _startPannelHiddenXPosition;

    /// <summary>
    /// Signed speed: positive moves the panel toward the hidden x, negative moves it back toward
    /// the base x. Update clamps the result to that range.
    /// </summary>
    float _movingStartPannelXSpeed;

    /// <summary>
    /// When set, the next time the panel reaches the hidden x, Update refreshes its recap for the
    /// selected level and reverses direction. When clear, the panel stays parked hidden.
    /// </summary>
    bool _startPanelUpdateWhenHiddenAndReapear = true;

    Color _startPanelEasyWonColor = new Color(150.0f / 255.0f, 202.0f / 255.0f, 1.0f);
    Color _startPanelEliteWonColor = new Color(255.0f / 255.0f, 192.0f / 255.0f, 0.0f);

    /// <summary>
    /// Gates the slide animation in Update; it is set in onSwitchFinished and cleared in
    /// onSwitchStartExit.
    /// </summary>
    bool _canDisplayPanels = false;

    /// <summary>
    /// Static, so SelectedTile can be read without the instance. EnableScreen clears it on every
    /// switch-in.
    /// </summary>
    static UIMapMission _selectedLevel = null;

    /// <summary>
    /// Map scroll per second at full stick deflection.
    /// </summary>
    [SerializeField]
    float _padScrollSpeed = 500f;

    public static UIMapMission SelectedTile
    {
        get
        {
            return _selectedLevel;
        }
    }

    /// <summary>
    /// Every UIMapMission under this object, gathered by RetrieveAllMission; GetTileForMission and
    /// GetCurrentMissionTile search it.
    /// </summary>
    List<UIMapMission> _missionList;
    /// <summary>
    /// The current map's non-closed tiles, sorted by GameObject name; the pad steps through them in
    /// this order.
    /// </summary>
    List<UIMapTileBFF> _tilesList;
    /// <summary>
    /// Position in _tilesList of the tile last chosen by the pad or found current by
    /// GetActiveTiles.
    /// </summary>
    int _selectedMissionIndex;

    /// <summary>
    /// Relies on GetActiveTiles and Initialize having filled _tilesList and _currentMapScrollView.
    /// Button 5 moves to the next tile and button 4 to the previous one, stopping at either end of
    /// the list instead of wrapping.
    /// </summary>
    void UpdatePad()
    {
        UIMapTileBFF currentTile = null;
        if(Input.GetKeyDown(KeyCode.Joystick1Button5) && _selectedMissionIndex < _tilesList.Count() - 1)
        {
            _selectedMissionIndex++;
            currentTile = _tilesList[_selectedMissionIndex];
        }
        else if (Input.GetKeyDown(KeyCode.Joystick1Button4) && _selectedMissionIndex > 0)
        {
            _selectedMissionIndex--;
            currentTile = _tilesList[_selectedMissionIndex];
        }

        Vector3 v = Vector3.zero;
        // The stick's x is negated because MoveRelative shifts the content, so pushing right moves
        // the map content left.
        v.x = -Input.GetAxis(ControllersInputManager.controllerHorizontal);
        v.y = Input.GetAxis(ControllersInputManager.controllerVertical);

        // Dead zone: a squared length above 0.1 means a deflection of about 0.32. At full right
        // deflection and 0.02 s per frame, the content moves 1 × 0.02 × 500 = 10 units.
        // Non-instant RestrictWithinBounds then pulls it back when it passes the edges.
        if (v.sqrMagnitude > 0.1)
        {
            _currentMapScrollView.MoveRelative(v * Time.deltaTime * _padScrollSpeed);
            _currentMapScrollView.RestrictWithinBounds(false);
        }

        if (currentTile != null)
        {
            // SendMessage calls OnClick on every component of the chosen tile's GameObject that
            // defines it.
            currentTile.SendMessage("OnClick");
        }
    }

    void Update()
    {
        if (_canDisplayPanels)
        {
            // Each frame the panel moves by speed × deltaTime, about 42 units at 2500 and 60 fps.
            // On reaching the hidden x with a pending refresh, the recap is rebuilt while
            // off-screen and the speed is negated so the panel slides back. The flag is cleared on
            // arrival either way, so a slide-out without a selection leaves the panel hidden.
            Vector3 pos = StartPanel.transform.localPosition;
            pos.x = StartPanel.transform.localPosition.x + Time.deltaTime * _movingStartPannelXSpeed;
            if (pos.x >= _startPannelHiddenXPosition)
            {
                if (_startPanelUpdateWhenHiddenAndReapear && _selectedLevel != null)
                {
                    UpdateRecapPanel(_selectedLevel.LevelName, StartPanel);
                    _movingStartPannelXSpeed = -_movingStartBasePannelXSpeed;
                }

                _startPanelUpdateWhenHiddenAndReapear = false;
            }

            // Clamping stops a negative speed at the resting x and a positive one at the hidden x.
            pos.x = Mathf.Clamp(pos.x, _startPannelBaseXPosition, _startPannelHiddenXPosition);
            StartPanel.transform.localPosition = pos;
        }
        
        // Pad input is read every frame, even while the slide animation is off.
        UpdatePad();
    }

    /// <summary>
    /// Fills a recap panel by child path; it serves both the start panel and the survival panel.
    /// The title label is optional, but the MedalsRecap children must exist because the result of
    /// Find is used without a check.
    /// </summary>
    void UpdateRecapPanel(string levelName, UIPanel folderPanel)
    {
        Transform startMissionTransform = folderPanel.transform.Find("Label_StartMission");

        if (startMissionTransform != null)
        {
            UILabel l = startMissionTransform.GetComponent<UILabel>();
            // Levels listed in quavilorBuildMapUnlockCondition get their own localized title.
            // Others get a numbered title equal to their 1-based position in mapInfos: the third
            // entry yields 3, and a name missing from mapInfos yields -1 + 1 = 0.
            if (StaticGameData.quavilorBuildMapUnlockCondition.ContainsKey(levelName))
            {
                l.text = Valbezo.ValbezoLocManager.GetLocalisation(levelName);
            }
            else
            {
                 l.text = Valbezo.ValbezoLocManager.GetLocalisation("MapMenu_MissionName").Replace("@Number@",
                 (Array.FindIndex(StaticGameData.mapInfos, info => info.mapName == levelName) + 1).ToString());
            }
        }

        bool easyWon = ScoreManager.MissionIsWon(levelName, WaveManager.EMission.E_MISSION_EASY);
        // Elite counts only when easy is also won, so the foreground slice never shows without the
        // background one.
        bool eliteWon = easyWon && ScoreManager.MissionIsWon(levelName, WaveManager.EMission.E_MISSION_HARD);

        //medals
        folderPanel.transform.Find("MedalsRecap/Sprite_ServiceCross").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS));
        folderPanel.transform.Find("MedalsRecap/Sprite_ServiceStar").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR));
        folderPanel.transform.Find("MedalsRecap/Sprite_SoldierMedal").gameObject.SetActive(ScoreManager.HasEarnedMedal(levelName, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL));

        //slices
        folderPanel.transform.Find("MedalsRecap/SlicedSprite_ForeGround").gameObject.SetActive(eliteWon);
        folderPanel.transform.Find("MedalsRecap/SlicedSprite_BackGround").gameObject.SetActive(easyWon);
    }

    /// <summary>
    /// Sets every tile's state on each switch-in, using one of four exclusive modes checked in
    /// priority order: debug unlock-all, map tutorial, upgrade tutorial, normal progression. Both
    /// survival panels start hidden, and only the debug and progression modes can show the survival
    /// panel.
    /// </summary>
    void ActivateOrNotAllMissionsByDefault()
    {
        // The variable must exist and equal the string "true"; a missing BuildConfigVariables
        // instance counts as off.
        bool unlockAllMapsEnabled = BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.unlockAllLevels")
            && BuildConfigVariables.Instance["com.valbezo.game.debug.unlockAllLevels"] == "true" ? true : false;

        SurvivalPanel.gameObject.SetActive(false);
        NotYetAvailableSurvivalPanel.gameObject.SetActive(false);

        if (unlockAllMapsEnabled)
        {
            // Folder tiles are UIMapMission too, so they are first set Finished with the rest,
            // then closed again when Paris maps are disabled.
            EnableAllMissions(UIMapMission.EMapTileState.Finished);

            if (!BuildConfigVariables.Instance.GetVariableAsBool("valbezo.game.enableParisMaps"))
            {
                EnableAllQuavilorsMission(UIMapMission.EMapTileState.Closed);
            }
            
            SurvivalPanel.gameObject.SetActive(true);
            // The survival recap uses the last mapInfos entry, the same map OnStartEndless
            // launches.
            UpdateRecapPanel(StaticGameData.mapInfos.Last().mapName, SurvivalPanel);

            TopBannerScreenEvents.Instance.EnablePromosOffers(true);
        }
        else if (TutoManager.ShouldDisplayTutoMap)
        {
            EnableAllMissions(UIMapMission.EMapTileState.Closed);
            // GetTileForMission returns null for an unknown name, so these tutorial maps must
            // exist on the map in use.
            GetTileForMission("Map_01").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;
            GetTileForMission("Map_02a").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;

            UIMapMission aTile;
            aTile = GetTileForMission("Map_02b");
            aTile.CurrentState = UIMapMission.EMapTileState.Current;

            // navigation bar
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_Weapons");
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_AirSupport");
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_Cup");
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_Option");

            TopBannerScreenEvents.Instance.EnablePromosOffers(false);


            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_MAP);
        }
        else if (TutoManager.ShouldDisplayTutoUpgrade)
        {
            // Upgrade tutorial: the first four maps show as finished but closed, and no tile is
            // made current. Unlike in the map tutorial, Weapons stays enabled.
            EnableAllMissions(UIMapMission.EMapTileState.Closed);
            GetTileForMission("Map_01").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;
            GetTileForMission("Map_02a").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;
            GetTileForMission("Map_02b").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;
            GetTileForMission("Map_03a").CurrentState = UIMapMission.EMapTileState.FinishedButForcedClosed;

            // navigation bar
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_AirSupport");
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_Cup");
            NavigationBarBFF.Instance.DisableTabButtonByName("Button_Option");

            TopBannerScreenEvents.Instance.EnablePromosOffers(false);

            _tutoMenuManager.Activate();
            _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_MAP_TO_WEAPON);
        }
        else
        {
            // Once this tutorial step is reached, clearing ShouldDisplayTutoUpgrade and
            // re-enabling every tab removes the restrictions set by the tutorial branches.
            if(TutoManager.ShouldDisplayTutoDoWhateverYouWant)
            {
                TutoManager.ShouldDisplayTutoUpgrade = false;
                _tutoMenuManager.DisplayTuto(TutoMenuManagerBFF.ETuto.E_BACK_TO_MAP);

                NavigationBarBFF.Instance.EnableAllButtonsOnMap();
            }

            TopBannerScreenEvents.Instance.EnablePromosOffers(true);
            EnableAllMissions(UIMapMission.EMapTileState.Closed);

            int missionIndex = 1;
            // Walks mapInfos in order. Each map whose easy win is saved becomes Finished; the
            // first map not won becomes Current and ends the loop, so every later map stays
            // Closed. The save key is the map name plus the enum name: "Map_01" + E_MISSION_EASY
            // gives "Map_01E_MISSION_EASY".
            foreach (StaticGameData.MapInfo mapinfo in StaticGameData.mapInfos)
            {
                bool won = false;
                UIMapMission tile = GetTileForMission(mapinfo.mapName);
                if (tile != null)
                {
                    if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.Optimized, mapinfo.mapName + WaveManager.EMission.E_MISSION_EASY, out won) && won)
                    {
                        // missionIndex is 1-based and counts every mapInfos entry, including
                        // entries without a tile, so the survival panel appears once the fifth
                        // entry is found won.
                        if (missionIndex == 5)
                        {
                            NotYetAvailableSurvivalPanel.gameObject.SetActive(false);
                            SurvivalPanel.gameObject.SetActive(true);
                            UpdateRecapPanel(StaticGameData.mapInfos.Last().mapName, SurvivalPanel);
                        }

                        tile.CurrentState = UIMapMission.EMapTileState.Finished;
                    }
                    else
                    {
                        tile.CurrentState = UIMapMission.EMapTileState.Current;
                        break;
                    }
                }
                missionIndex++;
            }
            // Folder tiles are closed after the walk. With Paris maps enabled, each folder tile
            // becomes Finished when it has no unlock condition or when its required mission's easy
            // win is saved; each listed map name must have a tile.
            EnableAllQuavilorsMission(UIMapMission.EMapTileState.Closed);
            if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.game.enableParisMaps"))
            {
                foreach (StaticGameData.MapInfo mapinfo in StaticGameData.quavilorBuildMapInfos)
                {
                    UIMapMission tile = GetTileForMission(mapinfo.mapName);
                    if (StaticGameData.quavilorBuildMapUnlockCondition.ContainsKey(mapinfo.mapName))
                    {
                        bool won = false;
                        string requiereMission = StaticGameData.quavilorBuildMapUnlockCondition[mapinfo.mapName];
                        if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.Optimized, requiereMission + WaveManager.EMission.E_MISSION_EASY, out won) && won)
                        {
                            tile.CurrentState = UIMapMission.EMapTileState.Finished;
                        }
                    }
                    else
                    {
                        tile.CurrentState = UIMapMission.EMapTileState.Finished;
                    }
                }
            }
        }
    }

    /// <summary>
    /// GetComponentsInChildren without arguments skips inactive GameObjects, so tiles under
    /// inactive parents keep their state.
    /// </summary>
    void EnableAllMissions(UIMapMission.EMapTileState state)
    {
        foreach (UIMapMission m in GetComponentsInChildren<UIMapMission>())
        {
            m.CurrentState = state;
        }
    }
    /// <summary>
    /// Iterates only UIMapFolderBFF components, which this loop handles as UIMapMission.
    /// </summary>
    void EnableAllQuavilorsMission(UIMapMission.EMapTileState state)
    {
        foreach (UIMapMission m in GetComponentsInChildren<UIMapFolderBFF>())
        {
            m.CurrentState = state;
        }
    }

    /// <summary>
    /// Returns the first tile with that level name, or null.
    /// </summary>
    UIMapMission GetTileForMission(string mapName)
    {
        return _missionList.Find(o => o.LevelName == mapName);
    }

    /// <summary>
    /// Returns the first Current or CurrentSelected tile in _missionList order. It is null when
    /// there is none, as in the debug mode where tiles are Finished or Closed.
    /// </summary>
    UIMapMission GetCurrentMissionTile()
    {
        return _missionList.FirstOrDefault(
            o => o.CurrentState == UIMapMission.EMapTileState.Current || o.CurrentState == UIMapMission.EMapTileState.CurrentSelected);
    }

    /// <summary>
    /// Uses the first UIScrollView under this object. Moving to the tile's negated world position,
    /// with z kept at the scroll view's depth, brings the tile toward the view origin. Instant
    /// RestrictWithinBounds then snaps the content back inside its bounds, so tiles near an edge
    /// are not exactly centered.
    /// </summary>
    void CenterOnTile(UIMapMission tile)
    {
        UIScrollView scrollView = GetComponentInChildren<UIScrollView>();
        Vector3 pos = tile.transform.position;
        pos.z = scrollView.transform.position.z;
        scrollView.MoveAbsolute(-pos);
        scrollView.RestrictWithinBounds(true);
    }

    void CenterOnCurrentMissionAndSelectIt()
    {
        UIMapMission tileMission = GetCurrentMissionTile();
        var goAlien = GetComponentInChildren<ArrowInvasionBFF>().gameObject;

        // The ArrowInvasionBFF marker sits on the current tile, or is hidden when there is no
        // current tile.
        if (tileMission != null)
        {
            CenterOnTile(tileMission);
            goAlien.transform.position = tileMission.transform.position;
            goAlien.SetActive(true);

            // FakePress is skipped when the tile is already in a selected state.
            if (tileMission.CurrentState != UIMapMission.EMapTileState.CurrentSelected && tileMission.CurrentState != UIMapMission.EMapTileState.Selected)
            {
                tileMission.FakePress();
            }
        }
        else
        {
            goAlien.SetActive(false);
        }
    }

    /// <summary>
    /// Clearing _canDisplayPanels freezes the start panel in place for the outgoing transition. The
    /// back navigation is pointed at this panel with no transition.
    /// </summary>
    private void onSwitchStartExit()
    {
        _tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_MAP);
        _tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_MAP_TO_WEAPON);
        _tutoMenuManager.HideTuto(TutoMenuManagerBFF.ETuto.E_BACK_TO_MAP);

        NavigationManager.SetActiveState(this.socialBar.transform, false);
        backNavigation._Destination = this.gameObject.GetComponent<UIPanel>();
        backNavigation._TransitionType = ETransitionType.None;
        _canDisplayPanels = false;
    }

    /// <summary>
    /// Keeps the current map's tiles that are not Closed and sorts them by GameObject name, for
    /// example Map_01, Map_02a, Map_02b. The first Current, CurrentSelected or Selected tile sets
    /// _selectedMissionIndex and is passed to SelectMission; with none, the index keeps its
    /// previous value.
    /// </summary>
    private void GetActiveTiles()
    {
        _tilesList = _currentMapPanel.GetComponentsInChildren<UIMapTileBFF>().ToList().Where((tile) => { return tile.CurrentState != UIMapMission.EMapTileState.Closed; }).OrderBy((go) => go.name).ToList();
        var currentTile = _tilesList.Find((tile) => { return tile.CurrentState == UIMapMission.EMapTileState.CurrentSelected || tile.CurrentState == UIMapMission.EMapTileState.Current || tile.CurrentState == UIMapMission.EMapTileState.Selected; });
        if(currentTile != null)
        { 
            _selectedMissionIndex = _tilesList.IndexOf(currentTile);
            SelectMission(_tilesList[_selectedMissionIndex]);
            Debug.Log("currentMission Index = "+ _selectedMissionIndex);
        }
    }

    /// <summary>
    /// The order matters: Initialize creates and parents the map, SetDragBounds and EnableScreen
    /// then search its children, and GetActiveTiles needs the states that EnableScreen assigned.
    /// </summary>
    void onSwitchMiddle()
    {
        Initialize();
        SetDragBounds();
        EnableScreen();
        backNavigation._Destination = MainMenuPanel;
        backNavigation._TransitionType  = ETransitionType.None;
        optionNavigation._Source = this.gameObject.GetComponent<UIPanel>();
        facebookNavigation._Source = this.gameObject.GetComponent<UIPanel>();

        GetActiveTiles();

        if (TopBannerScreenEvents.Instance != null)
        {
            TopBannerScreenEvents.Instance.UpdateConnectionUI();
        }
    }

    /// <summary>
    /// Turns on the slide animation and the start panel parent's UIAnchor. The daily gift popup is
    /// requested only when AlreadyCameThatDay is false and no tutorial is displaying. Settings are
    /// saved before SceneIsReady is raised.
    /// </summary>
    void onSwitchFinished()
    {
        _canDisplayPanels = true;
        (StartPanel.transform.parent.GetComponent<UIAnchor>()).enabled = true;

        if (!dailyGift.AlreadyCameThatDay())
        {
            if (_tutoMenuManager == null || !_tutoMenuManager.IsDisplayingTuto)
            {
                NotificationsManager.AskForPopup(dailyGift, null, false);
            }
        }
        Valbezo.UserSettingsSystem.Instance.Save();
        RaiseSceneIsReadyEvent();
        Valbezo.PocketChange.instance.DisplayReward();
        NavigationManager.SetActiveState(this.socialBar.transform, true);
        socialBar.UpdateSocialBar();
    }

    /// <summary>
    /// Unity destroys the object at the end of the frame. Nulling the field now makes the next
    /// Initialize instantiate a fresh map, which re-evaluates UseRussianMap.
    /// </summary>
    void onSwitchFinishedExit()
    {
        Destroy(_currentMapPanel.gameObject);
        _currentMapPanel = null;
    }

    /// <summary>
    /// Needs a UICamera and a UIRoot in the scene. TiledSprite_MapBg gets t = (aspect − 1.333) /
    /// 0.44444, which is 0 at 4:3 and about 1 at 16:9, and Mathf.Lerp clamps t to [0, 1]. At 16:10,
    /// t ≈ 0.60 and the width is 2430 + (1980 − 2430) × 0.60 ≈ 2160, truncated by the int cast.
    /// </summary>
    void SetDragBounds()
    {
        UICamera UICam = FindObjectOfType(typeof(UICamera)) as UICamera;
        UIRoot UIRoot = FindObjectOfType(typeof(UIRoot)) as UIRoot;

        int height = UIRoot.activeHeight;
        float aspect = UICam.GetComponent<Camera>().aspect;

        foreach (UISprite sprite in GetComponentsInChildren<UISprite>())
        {
            if (sprite.type == UIBasicSprite.Type.Tiled && sprite.name == "TiledSprite_MapBg")
            {
                //interpolate width between 4/3 and 16/9
                float boundAspect = (aspect - 1.333f) / 0.44444f;
                float size;
                if (UseRussianMap)
                {
                    size = Mathf.Lerp(SizeTilesFor4_3_Rus, SizeTilesFor16_9_Rus, boundAspect);
                }
                else
                {
                    size = Mathf.Lerp(SizeTilesFor4_3, SizeTilesFor16_9, boundAspect);
                }
                    
                sprite.width = (int)size;
            }
        }
    }
    #region Copy From MapScreen

    /// <summary>
    /// Background widths at 4:3 and 16:9 for each map; SetDragBounds interpolates between them by
    /// aspect.
    /// </summary>
    [SerializeField]
    int SizeTilesFor4_3 = 2430;
    [SerializeField]
    int SizeTilesFor16_9 = 1980;

    [SerializeField]
    int SizeTilesFor4_3_Rus = 2430;
    [SerializeField]
    int SizeTilesFor16_9_Rus = 1980;

    /// <summary>
    /// RetrieveAllMission must run before state assignment, which looks tiles up in _missionList.
    /// The start panel is parked at the hidden x with an outward speed and no pending refresh, so
    /// it stays hidden until a mission is selected. _selectedLevel is cleared before centering.
    /// </summary>
    void EnableScreen()
    {
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.TopBanner, true);
        NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, true);
        NavigationBarBFF.Instance.SetCurrentTabButton("Button_Back");

        RetrieveAllMission();
        ActivateOrNotAllMissionsByDefault();

        Vector3 pos = StartPanel.transform.localPosition;
        pos.x = _startPannelHiddenXPosition;
        StartPanel.transform.localPosition = pos;
        _movingStartPannelXSpeed = _movingStartBasePannelXSpeed;
        _startPanelUpdateWhenHiddenAndReapear = false;

        _selectedLevel = null;

        CenterOnCurrentMissionAndSelectIt();
    }

    void RetrieveAllMission()
    {
        _missionList = GetComponentsInChildren<UIMapMission>().ToList();
    }

    /// <summary>
    /// tile must not be null. Selecting the tile that is already selected starts the game instead.
    /// </summary>
    public void SelectMission(UIMapMission tile)
    {
        if (_selectedLevel == tile && _selectedLevel != null)
        {
            onStartGame();
            return;
        }

        // A pending refresh plus a positive speed makes Update slide the panel out, refresh it for
        // the new tile, then slide it back. The previous tile reverts from CurrentSelected to
        // Current or from Selected to Finished, and the new tile becomes CurrentSelected if it was
        // Current, otherwise Selected.
        _startPanelUpdateWhenHiddenAndReapear = true;

        _movingStartPannelXSpeed = _movingStartBasePannelXSpeed;

        if (_selectedLevel != null)
        {
            if (_selectedLevel.CurrentState == UIMapMission.EMapTileState.CurrentSelected)
            {
				_selectedLevel.CurrentState = UIMapMission.EMapTileState.Current;
            }
            else if (_selectedLevel.CurrentState == UIMapMission.EMapTileState.Selected)
            {
                _selectedLevel.CurrentState = UIMapMission.EMapTileState.Finished;
            }
            else
            {
                ValbezoDebug.Log("[MapMenuScreen] should not be here...");
            }
        }

        _selectedLevel = tile;

        if (_selectedLevel.CurrentState == UIMapMission.EMapTileState.Current)
        {
            _selectedLevel.CurrentState = UIMapMission.EMapTileState.CurrentSelected;
        }
        else
        {
            _selectedLevel.CurrentState = UIMapMission.EMapTileState.Selected;
        }
    }

    /// <summary>
    /// Reverts the selection as SelectMission does, but with no pending refresh, so the panel
    /// slides out and stays hidden.
    /// </summary>
    void UnselectMission()
    {
        _startPanelUpdateWhenHiddenAndReapear = false;
        _movingStartPannelXSpeed = _movingStartBasePannelXSpeed;

        if (_selectedLevel != null)
        {
            if (_selectedLevel.CurrentState == UIMapMission.EMapTileState.CurrentSelected)
            {
                _selectedLevel.CurrentState = UIMapMission.EMapTileState.Current;
            }
            else if (_selectedLevel.CurrentState == UIMapMission.EMapTileState.Selected)
            {
                _selectedLevel.CurrentState = UIMapMission.EMapTileState.Finished;
            }
            else
            {
                ValbezoDebug.Log("[MapMenuScreen] should not be here...");
            }
        }

        _selectedLevel = null;
    }

    /// <summary>
    /// Requires a selected level. Its name becomes the next map, and the screen switches to the
    /// briefing from the bottom.
    /// </summary>
    public void onStartGame()
    {
        if (_bStartLoading)
        {
            return;
        }

        MissionVariables.Instance.nextMap = _selectedLevel.LevelName;

        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), briefingScreen, ETransitionType.FromBottom);

        _bStartLoading = false;
    }

    /// <summary>
    /// Shows the simple text popup with a title key and a description key.
    /// </summary>
    void OnEndlessNotYetAvailable()
    {
        string[] strs = { "EndlessRequirementsPopup_Title", "EndlessRequirementsPopup_Desc" };
        NotificationsManager.AskForPopup(_simpleTextPopupPrefab, strs, false);
    }

    /// <summary>
    /// Endless mode plays the last mapInfos entry, and the start panel is deactivated during the
    /// switch.
    /// </summary>
    void OnStartEndless()
    {
        if (_bStartLoading)
        {
            return;
        }

        MissionVariables.Instance.nextMap = StaticGameData.mapInfos.Last().mapName;

        NavigationManager.LaunchSwitchStatic(this.gameObject.GetComponent<UIPanel>(), briefingScreen, ETransitionType.FromBottom);

        _bStartLoading = false;

        NavigationManager.SetActiveState(this.StartPanel.transform, false);
    }

    #endregion
}
