/*
 * Scripts the first mission as a chain of popups, narrative texts and waves. Each step subscribes
 * the next handler, and handlers that listen for a wave emptying remove themselves before adding
 * the next, so each such event moves the script forward exactly one step. In the middle, every
 * weapon except the mortar is locked while the player practises a long press on practice targets.
 * That part repeats until one shot kills them all. A second wave, napalm air support, a final wave
 * and a victory text follow. The result screen then saves, unlocks the first weapon, sets the
 * loadout and loads the next map.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class TutoFirstMission : TutoManager
{
    [Serializable]
    class TargetInfo
    {
        [HideInInspector]
        public HittableTarget localTarget;

        /// <summary>
        /// Serialized world position set in the inspector; the spawned target itself is hidden from
        /// it.
        /// </summary>
        public Vector3 location = Vector3.zero;
    }

    [SerializeField]
    List<TargetInfo> _targets = new List<TargetInfo>();

    [SerializeField]
    HittableTarget _targetPrefab;

    [SerializeField]
    PopupTutoBFF _popupTutoDefendBunker;

    [SerializeField]
    NarrativeTextInfo _narrativeTextDefendBunker = new NarrativeTextInfo();

    [SerializeField]
    private float _timeAfterTutoDefendBunker = 5f;

    [SerializeField]
    PopupTutoBFF _popupTutoCameraAndTap;

    [SerializeField]
    NarrativeTextInfo _narrativeTextFindFirstEnemy = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextMoreEnemiesRifle = new NarrativeTextInfo();

    [SerializeField]
    PopupTutoBFF _popupTutoLongPress;

    [SerializeField]
    NarrativeTextInfo _narrativeTextLoadLongPress = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextLongPressLoaded = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextLongPressHasHit = new NarrativeTextInfo();

    [SerializeField]
    private float _timeAfterLongPressHit = 5f;

    [SerializeField]
    NarrativeTextInfo _narrativeTextMoreEnemiesMortar = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextWellDoneMortar = new NarrativeTextInfo();

    [SerializeField]
    private float _timeBeforeAirSupport = 3;

    [SerializeField]
    PopupTutoBFF _popupTutoAirSupportIncoming;

    [SerializeField]
    NarrativeTextInfo _narrativeTextAirSupport = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextLastEnemies = new NarrativeTextInfo();

    [SerializeField]
    NarrativeTextInfo _narrativeTextVictory = new NarrativeTextInfo();

    /// <summary>
    /// Set only once the last-enemies step is reached, so a victory before then is treated as
    /// unexpected.
    /// </summary>
    bool shouldProcessVictory;
    SceneDownlight.Pastille _pastille;
    /// <summary>
    /// _timer counts time since a mortar hit and runs only while _updateTimer is true, checked each
    /// frame in ExtraUpdate.
    /// </summary>
    float _timer;
    bool _updateTimer;

    protected override void ExtraStart()
    {
        WaveManager.SceneIsReadyEvent += SceneIsReady;

        WaveManager.MissionHasFinishedEvent += HandleMissionHasFinished;
        WaveManager.MissionHasReallyFinishedEvent += HideNarrativeVictory;

        // Targets are created up front at their world positions and kept hidden until the
        // long-press step.
        foreach (var tInfo in _targets)
        {
            tInfo.localTarget = (GameObject.Instantiate(_targetPrefab) as HittableTarget);
            tInfo.localTarget.transform.parent = this.transform;
            tInfo.localTarget.transform.position = tInfo.location;

            tInfo.localTarget.gameObject.SetActive(false);
        }
    }

    protected override void ExtraDestroy()
    {
        WaveManager.SceneIsReadyEvent -= SceneIsReady;
        WaveManager.MissionHasFinishedEvent -= HandleMissionHasFinished;
        WaveManager.MissionHasReallyFinishedEvent -= HideNarrativeVictory;
    }

    void SceneIsReady()
    {
        WaveManager.SceneIsReadyEvent -= SceneIsReady;

        // Scene readiness is handled once; the downlight added here is used by the long-press
        // step.
        CameraController.Instance.camera.gameObject.AddComponent<SceneDownlight>();

        Wait(0.1f, DisplayPopupDefendBunker);
    }

    void DisplayPopupDefendBunker()
    {
        DisplayPopup(_popupTutoDefendBunker, DisplayNarrativeDefendBunker);
    }

    void DisplayNarrativeDefendBunker()
    {
        DisplayNarrativeText(_narrativeTextDefendBunker, "_narrativeTextDefendBunker");
        Wait(_timeAfterTutoDefendBunker, LaunchFirstWave);
    }

    void LaunchFirstWave()
    {
        WaveManager.Instance.LaunchWave();
        Wait(0.1f, DisplayPopupTutoCameraAndTap);
    }

    void DisplayPopupTutoCameraAndTap()
    {
        DisplayPopup(_popupTutoCameraAndTap, DisplayNarrativeFindFirstEnemy);
    }

    void DisplayNarrativeFindFirstEnemy()
    {
        DisplayNarrativeText(_narrativeTextFindFirstEnemy, "_narrativeTextFindFirstEnemy");
        // The next step waits for the current wave to leave nobody alive.
        WaveManager.Instance.notAnyoneLeft += DisplayNarrativeMoreEnemiesRifle;
    }

    void DisplayNarrativeMoreEnemiesRifle(Wave sender)
    {
        WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeMoreEnemiesRifle;
        DisplayNarrativeText(_narrativeTextMoreEnemiesRifle, "_narrativeTextMoreEnemiesRifle");
        WaveManager.Instance.notAnyoneLeft += DisplayPopupTutoLongPress;
    }

    WeaponParabolicExplosive TheMortar
    {
        get { return (WeaponParabolicExplosive)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_MORTAR); }
    }

    void DisplayPopupTutoLongPress(Wave sender)
    {
        WaveManager.Instance.notAnyoneLeft -= DisplayPopupTutoLongPress;
        DisplayPopup(_popupTutoLongPress, DisplayNarrativeLoadLongPress);

        // All weapon inputs are turned off and only the mortar is turned back on;
        // DisplayNarrativeLongPressHasHit restores them all.
        AbstractWeapon.EnableInputs(false);
        TheMortar.EnableInput(true);
    }

    void DisplayNarrativeLoadLongPress()
    {
        var downlight = CameraController.Instance.camera.GetComponent<SceneDownlight>();
        downlight.Enable = true;

        // Centre of the serialized target positions, e.g. targets at (0,0,0) and (20,0,10) give
        // (10,0,5); the pastille is centred 0.25 above it and scaled 40 on every axis.
        var barycentre = Vector3.zero;
        foreach (var tInfo in _targets)
        {
            tInfo.localTarget.gameObject.SetActive(true);
            downlight.AddHighlighted(tInfo.localTarget.gameObject);
            tInfo.localTarget.Activate();
            barycentre += tInfo.location;
        }
        barycentre /= _targets.Count;
        CameraController.Instance.MoveTo(barycentre, 0.5f, null);

        _pastille = downlight.AddPastille();
        _pastille.transform = Matrix4x4.TRS(barycentre + 0.25f * Vector3.up, Quaternion.Euler(0, 0, 0), 40 * Vector3.one);

        DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");

        // The next prompt waits until the player has held long enough to load a shot.
        TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
    }

    void DisplayNarrativeLongPressLoaded()
    {
        TheMortar.longPressLoaded -= DisplayNarrativeLongPressLoaded;
        DisplayNarrativeText(_narrativeTextLongPressLoaded, "_narrativeTextLongPressLoaded");

        // Both outcomes are watched; whichever comes first unsubscribes both, so only one of them
        // is handled per loaded shot.
        TheMortar.longPressShoot += LongPressShoot;
        TheMortar.longPressCanceled += LongPressCanceled;
    }

    void LongPressShoot(bool successfullShot)
    {
        TheMortar.longPressShoot -= LongPressShoot;
        TheMortar.longPressCanceled -= LongPressCanceled;

        // A successful shot waits for its impact; a failed one prompts the player to load again
        // and restarts the loop.
        if (successfullShot)
        {
            TheMortar.longPressHit += LongPressHit;
        }
        else
        {
            DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");

            TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
        }
    }

    void LongPressCanceled()
    {
        TheMortar.longPressShoot -= LongPressShoot;
        TheMortar.longPressCanceled -= LongPressCanceled;

        DisplayNarrativeText(_narrativeTextLoadLongPress, "_narrativeTextLoadLongPress");

        TheMortar.longPressLoaded += DisplayNarrativeLongPressLoaded;
    }

    /// <summary>
    /// Opens a half-second window, checked in ExtraUpdate, to see whether the impact killed every
    /// target.
    /// </summary>
    void LongPressHit()
    {
        TheMortar.longPressHit -= LongPressHit;
        _timer = 0;
        _updateTimer = true;
    }

    /// <summary>
    /// The all-dead check runs before the time check, so targets dying on the frame the window
    /// closes still count. Targets killed by earlier shots stay dead, so the check is over all
    /// targets, not just this shot's. After 0.5 s with any target alive, the shot is treated as a
    /// miss and the player is prompted to load again through LongPressCanceled.
    /// </summary>
    protected override void ExtraUpdate()
    {
        if (_updateTimer)
        {
            _timer += Time.deltaTime;

            if (_targets.All((TargetInfo info) => { return info.localTarget.IsAlive == false; }))
            {
                _updateTimer = false;

                var downlight = CameraController.Instance.GetComponent<SceneDownlight>();
                downlight.Enable = false;
                foreach (var tInfo in _targets)
                {
                    downlight.RemoveHighlighted(tInfo.localTarget.gameObject);
                    tInfo.localTarget.gameObject.SetActive(false);
                }
                // The pastille fades out instead of vanishing, and the reference is dropped.
                downlight.RemovePastilleWithFade(_pastille);
                _pastille = null;

                DisplayNarrativeLongPressHasHit();
            }
            else if (_timer >= 0.5f)
            {
                _updateTimer = false;
                LongPressCanceled();
            }
        }
    }

    void DisplayNarrativeLongPressHasHit()
    {
        // Brings back every weapon's input, undoing the mortar-only restriction.
        AbstractWeapon.EnableInputs(true);
        DisplayNarrativeText(_narrativeTextLongPressHasHit, "_narrativeTextLongPressHasHit");

        Wait(_timeAfterLongPressHit, DisplayNarrativeMoreEnemiesMortar);
    }

    void DisplayNarrativeMoreEnemiesMortar()
    {
        // Starts the second wave; the following handler fires when it leaves nobody alive.
        WaveManager.Instance.LaunchWave();
        DisplayNarrativeText(_narrativeTextMoreEnemiesMortar, "_narrativeTextMoreEnemiesMortar");
        WaveManager.Instance.notAnyoneLeft += DisplayNarrativeWellDoneMortar;
    }

    void DisplayNarrativeWellDoneMortar(Wave sender)
    {
        WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeWellDoneMortar;
        DisplayNarrativeText(_narrativeTextWellDoneMortar, "_narrativeTextWellDoneMortar");

        // The air support popup is timed, while the next empty wave is handled by
        // DisplayNarrativeLastEnemies subscribed just below.
        Wait(_timeBeforeAirSupport, DisplayPopupTutoAirSupportIncoming);

        WaveManager.Instance.notAnyoneLeft += DisplayNarrativeLastEnemies;
    }
    
    void DisplayPopupTutoAirSupportIncoming()
    {
        DisplayPopup(_popupTutoAirSupportIncoming, DisplayNarrativeAirSupport);
    }

    void DisplayNarrativeAirSupport()
    {
        DisplayNarrativeText(_narrativeTextAirSupport, "_narrativeTextAirSupport");

        Wait(1f, () => { AirSupportManager.Instance.LaunchAirSupport(AirSupportManager.EDropType.E_DROP_TYPE_BOMBS_NAPALM); });
    }

    void DisplayNarrativeLastEnemies(Wave sender)
    {
        WaveManager.Instance.notAnyoneLeft -= DisplayNarrativeLastEnemies;

        // StopWaiting runs before the last-enemies text is shown.
        StopWaiting();

        DisplayNarrativeText(_narrativeTextLastEnemies, "_narrativeTextLastEnemies");

        // From here on, a victory counts as the expected end of the tutorial.
        shouldProcessVictory = true;
    }

    void HandleMissionHasFinished(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        // Only the first mission-finished event is handled.
        WaveManager.MissionHasFinishedEvent -= HandleMissionHasFinished;

        // A victory before the last-enemies step logs an error but still shows the victory text; a
        // loss only logs.
        if (shouldProcessVictory && bVictory)
        {
            DisplayNarrativeVictory();
        }
        else if (bVictory)
        {
            ValbezoDebug.LogError("[TutoFirstMission] Should not be here, unless you cheated!");
            DisplayNarrativeVictory();
        }
        else
        {
            ValbezoDebug.Log("[TutoFirstMission] The player has lost the tuto! NOOB!  NOOB! NOOB! NOOB! NOOB! NOOB! NOOB! NOOB! CASU! CASU! CASU! CASU! CASU! CASU! CASU!");
        }
    }

    void DisplayNarrativeVictory()
    {
        DisplayNarrativeText(_narrativeTextVictory, "_narrativeTextVictory");
    }

    void HideNarrativeVictory(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        // Runs once on the final mission end and hides whatever narrative text is on screen.
        WaveManager.MissionHasReallyFinishedEvent -= HideNarrativeVictory;
        HideNarrativeText();
    }

    public override void ResultScreenAction()
    {
        // The tuto is all complete, flag it! 
        TutoManager.ShouldLaunchTutoMission1 = false;

        Valbezo.Analytics.instance.LogEvent("tutorialFirstMissionComplete", new Dictionary<string, string>());

        Valbezo.UserSettingsSystem.Instance.Save();

        // Unlock first weapon
        Valbezo.Shop.Instance.GetGameItem(AbstractWeapon.weaponInfoByWeaponType[0].name).SetOwnedCount(1);
        // The default loadout sets the rifle for tap, the mortar for long press, napalm for
        // double-finger slide and nothing for double long press.
        MissionVariables.EquippedTapWeapon = AbstractWeapon.EWeapon.E_SIMPLERIFLE;
        MissionVariables.EquippedLongPressWeapon = AbstractWeapon.EWeapon.E_MORTAR;
        MissionVariables.EquippedDoubleFingerSlideWeapon = AbstractWeapon.EWeapon.E_NAPALM;
        MissionVariables.EquippedDoubleLongPressWeapon = AbstractWeapon.EWeapon.E_NONE;

        // The next mission keeps the tutorial mission type, on the same map that is then loaded.
        MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_TUTO;
        MissionVariables.Instance.nextMap = "Map_02a";

        LoadingSceneManager.StartLoadingLevel("Map_02a");
    }
}
