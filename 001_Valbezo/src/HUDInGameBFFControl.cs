/*
 * Drives the in-game HUD of a mission. It wires weapon, bunker, score and mission events to NGUI
 * widgets, clones the upgrade, weapon, air-support, banner, pause and result panels, and routes
 * button and gamepad input to them. Awake registers the component with the scene accessor and
 * subscribes to the pause, resume and scene-exit events. Start subscribes to the equipped weapons'
 * magazines, the bunker, ScoreManager and WaveManager, sizes the game camera beside the HUD strip
 * and builds the panels. Update refreshes the air-support fill, mission timer, high-score cup and
 * rescue-team countdown each frame, and ends a panel pause once only the top banner is left.
 * OnStartExitScene undoes the subscriptions, and OnDestroy calls it itself when the exit event
 * never came.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ValbezoWinRT;

using Valbezo;

/// <summary>
/// Single HUD component of an in-game scene; its static Instance is read through the scene
/// accessor, so it is null until Awake has run and again after OnDestroy.
/// </summary>
public class HUDInGameBFFControl : MonoBehaviour
{

	/// <summary>
	/// Seconds since the rescue-team countdown started, where -1 means the skip-button timer is
	/// stopped. HandleRescueTeamHasStartedEvent sets it to 0, Update advances it, and it returns to
	/// -1 once it passes _rescueTeamDuration or when the scene exits.
	/// </summary>
	private float _rescueTeamTimer = -1;
	/// <summary>
	/// Delay before the rescue-team skip button appears. Update adds deltaTime, so at 60 fps the
	/// timer first exceeds 0.8 around the 49th frame.
	/// </summary>
	private float _rescueTeamDuration = 0.8f;
	
	/// <summary>
	/// Cleared on the first AskTopBanner call, so the banner's popup anchor and the cameras of its
	/// UIAnchors are set only once.
	/// </summary>
	private bool _bAskForBannerFirstTime = true;

	/// <summary>
	/// HUD camera. Its aspect ratio sizes ScreenRect, HUDRect and the start offset of the
	/// multiplier splash, and it becomes the camera of the top banner's anchors.
	/// </summary>
	public UnityEngine.Camera Camera_HUD;

	// bunker stuffs
	public UISprite _BunkerLifeSprite;
	public UISprite _BunkerShieldSprite;
	/// <summary>
	/// Popup raised by BunkerShieldButtonClick with an empty argument array.
	/// </summary>
	[SerializeField] private AbstractValbezoPopup _bunkerShieldPopup;
	/// <summary>
	/// Background parent that Start mirrors horizontally when the controls are on the right.
	/// </summary>
	[SerializeField] private GameObject _backgroundSpriteParent;


	/// <summary>
	/// Pixels subtracted from the reference sprite width before Start turns that width into the
	/// HUD's fraction of the screen.
	/// </summary>
	private static int SAFEMARGINPIXEL=10;

	// info globales du HUD
	public WeaponHUD simpleRifleStuff;
	/// <summary>
	/// One WeaponHUD per weapon. Start keeps the one matching each slot's equipped weapon and
	/// disables the others of that slot: rifle or shotgun for tap, mortar or grenade for long
	/// press, machine gun or flamethrower for double long press, and napalm, bomb trail or mine
	/// dropper for double slide.
	/// </summary>
	public WeaponHUD mortarStuff;
	public WeaponHUD machinegunStuff;
	public WeaponHUD napalmStuff;
	public WeaponHUD ShotgunStuff;
	public WeaponHUD grenadeStuff;
	public WeaponHUD flamethrowerStuff;
	public WeaponHUD bombtrailStuff;
	public WeaponHUD mineDropperStuff;

    /// <summary>
    /// Help popups raised by the OnXxxHelp handlers, only when no other popup is displayed and the
    /// matching slot has a weapon.
    /// </summary>
    [SerializeField] private AbstractValbezoPopup _helpTapPopup;
    [SerializeField] private AbstractValbezoPopup _helpLongPressPopup;
    [SerializeField] private AbstractValbezoPopup _helpDoubleLongPressPopup;
    [SerializeField] private AbstractValbezoPopup _helpDoubleSlidePopup;
	
	// Hud score
	public ScoreHUD scoreHud;
	
	
	public UIAnchor refAnchorForPanels; 					// anchor utilisé pour ces coordonnees
	public UIWidget RefSpriteForHUDWidth; 					// sprite utilisé pour les dimensions du HUD
	public UIPanel permanentPanel;  						// panel toujours present
	public UIAnchor controlAnchor;
	
	/// <summary>
	/// Runtime clone of weaponPanel. Each underscore panel field holds the instance Start creates,
	/// and the public field of the same name is the prefab it is cloned from.
	/// </summary>
	private UIPanel _weaponPanel;
	// panel "sélection des armes"
	public UIPanel weaponPanel;
	
	private UIPanel _upgradePanel; 	// panel "upgrade"
	public UIPanel upgradePanel;
	
	// panel "information sur les armes"
	private WeaponHUD _tapweaponStuff;
	/// <summary>
	/// HUD picked in Start for each input slot. The shell and cooldown callbacks write only to
	/// these four fields, never to the per-weapon fields.
	/// </summary>
	private WeaponHUD _longpressweaponStuff;
	private WeaponHUD _doublelongpressweaponStuff;
	private WeaponHUD _doubleslideweaponStuff;
	
	private UIPanel _airSupportMenuPanel; 	// panel "Air support de la partie"
	public UIPanel airSupportPanel;
	
	private UIPanel _bannerTop; // banner "Topbanner"
	public UIPanel bannerTop;
	
	private UIPanel _pausePanel; 	// panel "Menu Pause"
	public UIPanel pausePanel;
	
	private UIPanel _resultScreenPanel; 	// panel "Ecran de resultats"
	public UIPanel resultScreenPanel;
	public AbstractValbezoPopup PopupConfirmSurrender; 	// popup permettant de confirmer une surrender…
	public AbstractValbezoPopup PopupConfirmExitGame; 	// popup permettant de confirmer la sortie du jeu
	public AbstractValbezoPopup medalPopup; 	// medaille gagnée
	
	public UIPanel refPanelForBorderIcons;
	public AbstractValbezoPopup freeAirSupportPopup;
	
	/// <summary>
	/// Shown when the rescue team starts; while it is active in the hierarchy, PauseButtonClick
	/// returns without pausing.
	/// </summary>
	public GameObject rescueTeamButton;
	public GameObject rescueTeam_skipButton;
	/// <summary>
	/// Set to one minus WaveManager's rescue-team timer ratio, so it drains from 1 to 0 as the
	/// countdown runs.
	/// </summary>
	[SerializeField] private UISprite _rescueTeamFillSprite;
	
	[SerializeField] private GameObject _victoryPanel;
	
	/// <summary>
	/// Set when a victory is announced. PanelCommon hides the victory panel, and Update uses this
	/// flag to show it again once the panel pause ends.
	/// </summary>
	private bool _displayingVictoryPanel = false;
	public UIButton AirSupportButton;
    /// <summary>
    /// Pools of floating "+N" labels. Start parents them to permanentPanel, and each label goes
    /// back to its pool when its position tween finishes.
    /// </summary>
    public Pool scoreLabelsPool;
    public Pool coinLabelsPool;
	/// <summary>
	/// Start offsets cycled in order for successive score labels: with three entries, the 1st, 4th
	/// and 7th labels all start from entry 0.
	/// </summary>
	public List<Vector3> scoreTweenStartPositionOffsets;
	/// <summary>
	/// Offset from the score label at which every floating label ends its tween.
	/// </summary>
	public Vector3 scoreTweenOffset;
	public List<Vector3> dollarTweenStartPositionOffsets;
	public Vector3 dollarTweenOffset;
	/// <summary>
	/// Counters that only grow; their remainder by the offset list size picks the next start
	/// offset.
	/// </summary>
	private int _scoreTweenOffsetCounter;
	private int _dollarTweenOffsetCounter;
	
    // Fill amount of the airstrike button
    [SerializeField] private UISprite _airSupportFilledSprite;

    /// <summary>
    /// True while a HUD panel has paused the game. Update watches it to resume the scene once the
    /// panels close.
    /// </summary>
    private bool _panelPause = false;
	
	/// <summary>
	/// UIRoot found in Start. ScreenRect, HUDRect and the multiplier splash read its activeHeight,
	/// so they need Start to have run with RefSpriteForHUDWidth set.
	/// </summary>
	private UIRoot _root;
	public UIRoot HUDRoot
	{
		get { return _root; }
	}
	/// <summary>
	/// Fraction of the screen width taken by the HUD strip, computed in Start; it stays 0 when
	/// RefSpriteForHUDWidth is missing.
	/// </summary>
	private float _relativeHUDSize;
	
	/// <summary>
	/// Write-only. Forwards a 0..1 ratio to the fill of the bunker life sprite when that sprite
	/// exists.
	/// </summary>
	private float bunkerLifeRatio
	{
		set
		{ 
			if (_BunkerLifeSprite) {
				_BunkerLifeSprite.fillAmount = value; 
			}
		}
	}
	
	/// <summary>
	/// Write-only. Sets the shield fill and picks one of two fixed colors: the first below 0.3, the
	/// second from 0.3 up.
	/// </summary>
	private float bunkerShieldRatio
	{
		set {
			if (_BunkerShieldSprite)
            {
                _BunkerShieldSprite.fillAmount = value;
                _BunkerShieldSprite.color = value < 0.3f ? new Color32(255, 30, 30, 255) : new Color32(112, 198, 234, 255);
            }
		}
	}

        /// <summary>
        /// Shortcut to the bunker singleton, which may be null; Start logs an error in that case.
        /// </summary>
        private static Bunker BunkerInstance
        {
            get
            {
                return Bunker.Instance;
            }
        }
	
    // Privates variables for the ResultScreen
    private bool _highscoreBeaten;
    /// <summary>
    /// _highscoreBeaten latches true on the first frame the score passes the stored high score.
    /// _highscoreTime keeps the Time.time of that frame and opens the 5-second window for the
    /// new-high-score banner.
    /// </summary>
    private float _highscoreTime;
	
	/// <summary>
	/// Control side read from the user settings in Start, "Left" when nothing is stored. Only
	/// "Right" flips the layout; any other value counts as left.
	/// </summary>
	private string _screenControl;
	public string ScreenControlStatic { get { return _screenControl;}}
	
	/// <summary>
	/// Runs the scene-exit cleanup here if the exit event never fired, and logs any exception
	/// instead of rethrowing it. It then dismisses and clears the accessor, after which Instance
	/// returns null.
	/// </summary>
	private void OnDestroy()
	{
		// On a pas eu d'appel aux callbacks, procédons manuellement
		if(_registeredOnExitScene)
		{
            try
            {
                OnStartExitScene();
            }
            catch
            {
                //At this point, we must have quitted the app, proceeding with processing is harmful.
                //This should only happen during tuto.
                ValbezoDebug.LogError("HUDInGameBFFControl: error. Should only happen when quitting the app during tutorial.");
            }
			
		}
		
		_accessor.DismissAccessor();
		_accessor = null;
	}
	
	// Handle to external use

	/// <summary>
	/// Instance of HudInGame
	/// </summary>
	/// <value>
	/// The instance.
	/// </value>
	public static HUDInGameBFFControl Instance
	{
		// Goes through the scene accessor, so it returns whichever HUD the scene last registered.
		get { return _accessor == null ? null : _accessor.InGameSceneInstance.HudInGameInstance; }
	}

    #region Callbacks

	/// <summary>
	/// Static handle shared with Instance; Awake sets it and OnDestroy releases it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor;
	/// <summary>
	/// Registers this HUD on the scene in Awake, so other components can reach it through Instance
	/// before any Start runs. It empties the air-support fill and subscribes to the scene events.
	/// _registeredOnExitScene records that OnStartExitScene still has to run.
	/// </summary>
	void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.HudInGameInstance = this;
		_airSupportFilledSprite.fillAmount = 0.0f;

		//Register to global events
		InGameScene.PauseEvent += OnPause;
		InGameScene.ResumeEvent += OnResume;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
    }

    /// <summary>
	/// Cleanup...
	/// </summary>
    void OnStartExitScene()
    {
		//hp et shield
		if (BunkerInstance)
		{
			// Detaches the bunker hit-point handler that Start added; the check covers a bunker
			// that is already gone.
			BunkerInstance.HitPointHasChanged -= OnBunkerHitPointChanged;
		}
		
		// Callbacks pauses et resume
		
		InGameScene.PauseEvent -= OnPause;		
		InGameScene.ResumeEvent -= OnResume;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		// Cleared here so OnDestroy does not run this cleanup a second time.
		_registeredOnExitScene = false;
		
		// callback de fin de mission
		
		WaveManager.RescueTeamHasStartedEvent -= HandleRescueTeamHasStartedEvent;
		WaveManager.MissionHasReallyFinishedEvent -= DisplayResultScreen;
		WaveManager.MissionHasFinishedEvent -= DisplayVictoryIfVictory;
        
		// Callbacks pour les compteurs d'armes.
		
		AbstractWeapon weaponDoubleLongPress = AbstractWeapon.GetInstance(MissionVariables.EquippedDoubleLongPressWeapon);
		// Looks up each slot's weapon again by its equipped type and removes the magazine handlers
		// Start added. The double long press and double slide slots also drop their max-count
		// handlers.
		if (weaponDoubleLongPress != null)
		{
			AbstractMagazine magazine = weaponDoubleLongPress.Magazine;
			weaponDoubleLongPress.Magazine.magazineProperties.maxBulletCountChanged -= ResetMachineGunAdapter;
			magazine.magazineProperties.bulletCountChanged -= OnDoubleLongPressWeaponShellChanged;
			magazine.CooldownProgress -= OnDoubleLongPressWeaponCooldownProgress;
		}
		
		AbstractWeapon weaponTap = AbstractWeapon.GetInstance(MissionVariables.EquippedTapWeapon);
		if (weaponTap != null)
		{
			AbstractMagazine magazine = weaponTap.Magazine;						
			magazine.magazineProperties.bulletCountChanged -= OnTapWeaponShellChanged;						
			magazine.CooldownProgress -= OnTapWeaponCooldownProgress;
		}
		
		AbstractWeapon weaponLongPress = AbstractWeapon.GetInstance(MissionVariables.EquippedLongPressWeapon);
		if (weaponLongPress != null)
		{				
			AbstractMagazine magazine = weaponLongPress.Magazine;
			magazine.magazineProperties.bulletCountChanged -= OnLongPressWeaponShellChanged;			
			magazine.CooldownProgress -= OnLongPressWeaponCooldownProgress;
		}
		
		AbstractWeapon weaponDoubleSlide = AbstractWeapon.GetInstance(MissionVariables.EquippedDoubleFingerSlideWeapon);
		if (weaponDoubleSlide != null)
		{				
			AbstractMagazine magazine = weaponDoubleSlide.Magazine;
			magazine.magazineProperties.maxBulletCountChanged -= MaxShellDoubleSlideHasBeenChanged;
			magazine.magazineProperties.bulletCountChanged -= OnDoubleSlideWeaponShellChanged;			
			magazine.CooldownProgress -= OnDoubleSlideCooldownProgress;
		}
		
		// Callbacks score et money du HUD
		
		ScoreManager.Instance.DollarsHaveBeenEarnedEvent -= HandleScoreManagerDollarsHaveBeenEarnedEvent;
                    ScoreManager.Instance.PointsHaveBeenEarnedEvent -= HandleScoreManagerPointsHaveBeenEarnedEvent;
		ScoreManager.Instance.MultiplierHasChangedEvent -= HandleScoreManagerMultiplierHasChangedEvent;
		
		// Stops the skip-button countdown.
		_rescueTeamTimer = -1;
    }
	
	
	/// <summary>
	/// Returns true when there is no shop, so no free air-support gift is offered in that case.
	/// Otherwise it returns true as soon as one of the five air-support items is owned.
	/// </summary>
	private bool hasAtLeastOneAirSupport()
	{
		if(Valbezo.Shop.Instance == null)
		{
			ValbezoDebug.Log("No shop, can't determine airsupport number");
			return true;
		}
		return ShopItemExistAndIsOwned(StaticGameData.airSupportAmmoRecovery) || ShopItemExistAndIsOwned(StaticGameData.airSupportAreaBombing) ||
            ShopItemExistAndIsOwned(StaticGameData.airSupportFieldRepair) || ShopItemExistAndIsOwned(StaticGameData.airSupportSupplies) ||
            ShopItemExistAndIsOwned(StaticGameData.airSupportIncendiaryBombing);
	}
	
	/// <summary>
	/// An item missing from the shop counts as not owned.
	/// </summary>
	private static bool ShopItemExistAndIsOwned(string shopItemName)
	{
		Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem(shopItemName);
		if(item == null)
		{
			return false;
		}
		
		return item.IsOwned;
	}
	
	/// <summary>
	/// Turns off each widget of a weapon slot that is present and skips the missing ones, so a
	/// partly wired WeaponHUD works.
	/// </summary>
	private void DisableAWeaponHud(WeaponHUD weaponHUD)
	{
		if (weaponHUD.SlotSprite)
            weaponHUD.SlotSprite.enabled = false;

		if (weaponHUD.AmmoCount)
            weaponHUD.AmmoCount.enabled = false;

		if (weaponHUD.AmmoSprite)
            weaponHUD.AmmoSprite.enabled = false;

		if (weaponHUD.WeaponActive)
            weaponHUD.WeaponActive.enabled = false;

		if (weaponHUD.WeaponInactive)
            weaponHUD.WeaponInactive.enabled = false;

		if (weaponHUD.WeaponLoadingBar)
            weaponHUD.WeaponLoadingBar.enabled = false;

		if (weaponHUD.WeaponLoadingBarBackground)
            weaponHUD.WeaponLoadingBarBackground.enabled = false;
	}
	
    /// <summary>
    /// Hides the HUD currently assigned to an input type; any type outside the four switch cases is
    /// ignored.
    /// </summary>
    public void HideAWeaponHud(AbstractWeapon.EWeaponType eWeaponType)
    {
        switch (eWeaponType)
		{
			case AbstractWeapon.EWeaponType.E_TAP:
				DisableAWeaponHud(_tapweaponStuff);
				break;
			case AbstractWeapon.EWeaponType.E_LONGPRESS:
				DisableAWeaponHud(_longpressweaponStuff);
				break;
			case AbstractWeapon.EWeaponType.E_DOUBLELONGPRESS:
				DisableAWeaponHud(_doublelongpressweaponStuff);
				break;
			case AbstractWeapon.EWeaponType.E_DOUBLEFINGERSLIDE:
				DisableAWeaponHud(_doubleslideweaponStuff);
				break;
        }
    }
    /// <summary>
    /// Start relies on its order. The pools need permanentPanel. Each slot's handlers are attached
    /// before InitBulletCount runs. _screenControl is loaded before the layout step that reads it.
    /// The panels exist before the anchor and collider refresh at the end.
    /// </summary>
    void Start()
    {
		// Both pools create their instances under permanentPanel and use the basic activate and
		// deactivate functions to hand out and take back labels.
		scoreLabelsPool.Start(permanentPanel.gameObject,
            scoreLabelsPool.NGUIInstanciatorBasicFunction,
			Pool.DeactivateBasicFunction,
            Pool.ActivateBasicFunction,
			Pool.DeactivateBasicFunction);
		
		coinLabelsPool.Start(permanentPanel.gameObject,
            coinLabelsPool.NGUIInstanciatorBasicFunction,
			Pool.DeactivateBasicFunction,
            Pool.ActivateBasicFunction,
			Pool.DeactivateBasicFunction);
		
		
		
		// Met a jour automatiquement le hud des armes en fonction du nombre de tirs restants
		AbstractWeapon weaponTap = AbstractWeapon.GetInstance( MissionVariables.EquippedTapWeapon);
		// Tap slot: hooks the magazine, picks the rifle or shotgun HUD, hides the other one and
		// initializes the bullet count. With no tap weapon, both HUDs are hidden.
		if (weaponTap != null)
		{
			AbstractMagazine magazine = weaponTap.Magazine;	
			magazine.magazineProperties.bulletCountChanged += OnTapWeaponShellChanged;
						
			magazine.CooldownProgress += OnTapWeaponCooldownProgress;
			
			switch (MissionVariables.EquippedTapWeapon)
			{			
				case AbstractWeapon.EWeapon.E_SIMPLERIFLE:
					_tapweaponStuff = this.simpleRifleStuff;
					DisableAWeaponHud(ShotgunStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				case AbstractWeapon.EWeapon.E_SHOTGUN:
					_tapweaponStuff = this.ShotgunStuff;
					DisableAWeaponHud(simpleRifleStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				default:
					_tapweaponStuff = null;
					break;
				}
			// Starts the slot in its active look.
			_tapweaponStuff.WeaponInactive.enabled = false; // par défaut, pas d arme en cooldown au début
		}
		else
		{
			DisableAWeaponHud(ShotgunStuff);
			DisableAWeaponHud(simpleRifleStuff);
		}
		
		AbstractWeapon weaponLongPress = AbstractWeapon.GetInstance( MissionVariables.EquippedLongPressWeapon);
		if (weaponLongPress)
		{
			AbstractMagazine magazine = weaponLongPress.Magazine;
			
			magazine.magazineProperties.bulletCountChanged += OnLongPressWeaponShellChanged;			
			magazine.CooldownProgress += OnLongPressWeaponCooldownProgress;
			
			switch (MissionVariables.EquippedLongPressWeapon)
			{			
				case AbstractWeapon.EWeapon.E_MORTAR:
					_longpressweaponStuff = this.mortarStuff;
					DisableAWeaponHud(grenadeStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				case AbstractWeapon.EWeapon.E_GRENADE:
					_longpressweaponStuff = this.grenadeStuff;
					DisableAWeaponHud(mortarStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				default:
					_longpressweaponStuff = null;
					break;
				}
			_longpressweaponStuff.WeaponInactive.enabled = false; // par défaut, pas d arme en cooldown au début
		}
		else
		{
			DisableAWeaponHud(grenadeStuff);
			DisableAWeaponHud(mortarStuff);
		}
		
		// ATTENTION si on fait double up des deux double j'ai peur que ça ne marche pas...
		AbstractWeapon weaponDoubleLongPress = AbstractWeapon.GetInstance( MissionVariables.EquippedDoubleLongPressWeapon);
		// The double long press slot does not call InitBulletCount here. When the magazine's
		// maximum changes, ResetMachineGun redraws the fill from the magazine's current counts.
		if (weaponDoubleLongPress != null)
		{
			AbstractMagazine magazine = weaponDoubleLongPress.Magazine;
			
			magazine.magazineProperties.bulletCountChanged += OnDoubleLongPressWeaponShellChanged;			
			magazine.magazineProperties.maxBulletCountChanged += ResetMachineGunAdapter;
			magazine.CooldownProgress += OnDoubleLongPressWeaponCooldownProgress;
			
			switch (MissionVariables.EquippedDoubleLongPressWeapon)
			{			
				case AbstractWeapon.EWeapon.E_MACHINEGUN:
					_doublelongpressweaponStuff = this.machinegunStuff;
					DisableAWeaponHud(flamethrowerStuff);
					break;
				case AbstractWeapon.EWeapon.E_FLAMETHROWER:
					_doublelongpressweaponStuff = this.flamethrowerStuff;
					DisableAWeaponHud(machinegunStuff);
					break;
				default:
					_doublelongpressweaponStuff = null;
					break;
				}
			_doublelongpressweaponStuff.WeaponInactive.enabled = false; // par défaut, pas d arme en cooldown au début
		}
		else
		{
			DisableAWeaponHud(flamethrowerStuff);
			DisableAWeaponHud(machinegunStuff);
		}
		
		AbstractWeapon weaponDoubleSlide = AbstractWeapon.GetInstance( MissionVariables.EquippedDoubleFingerSlideWeapon);
		// The double slide slot has three candidates. The chosen one's slot frame is forced
		// visible, and ChangeSlotDoubleSlideWeapon then picks that frame's sprite from the
		// magazine size.
		if (weaponDoubleSlide)
		{
			AbstractMagazine magazine = weaponDoubleSlide.Magazine;
			
			magazine.magazineProperties.maxBulletCountChanged += MaxShellDoubleSlideHasBeenChanged;
			magazine.magazineProperties.bulletCountChanged += OnDoubleSlideWeaponShellChanged;			
			magazine.CooldownProgress+= OnDoubleSlideCooldownProgress;
			switch (MissionVariables.EquippedDoubleFingerSlideWeapon)
			{
				case AbstractWeapon.EWeapon.E_NAPALM:
					_doubleslideweaponStuff = this.napalmStuff;
					_doubleslideweaponStuff.SlotSprite.enabled = true;
					DisableAWeaponHud(bombtrailStuff);
					DisableAWeaponHud(mineDropperStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				case AbstractWeapon.EWeapon.E_BOMBTRAIL:
					_doubleslideweaponStuff = this.bombtrailStuff;
					_doubleslideweaponStuff.SlotSprite.enabled = true;
					DisableAWeaponHud(napalmStuff);
					DisableAWeaponHud(mineDropperStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				case AbstractWeapon.EWeapon.E_MINESDROPER:
					_doubleslideweaponStuff = this.mineDropperStuff;
					_doubleslideweaponStuff.SlotSprite.enabled = true;
					DisableAWeaponHud(bombtrailStuff);
					DisableAWeaponHud(napalmStuff);
					magazine.magazineProperties.InitBulletCount();
					break;
				default:
					_doubleslideweaponStuff = null;
					break;
				}	
			
			ChangeSlotDoubleSlideWeapon(weaponDoubleSlide);
		
			_doubleslideweaponStuff.WeaponInactive.enabled = false; // par défaut, pas d arme en cooldown au début
		}
		else
		{
			DisableAWeaponHud(bombtrailStuff);
			DisableAWeaponHud(napalmStuff);
			DisableAWeaponHud(mineDropperStuff);
		}	
		
		// Met à jour automatiquement le hud des healthbar et shieldbar
		if (BunkerInstance != null)
		{
			// Subscribes first, then calls the handler once, so the bars show the bunker's current
			// state immediately.
			BunkerInstance.HitPointHasChanged += OnBunkerHitPointChanged;
			OnBunkerHitPointChanged(BunkerInstance);
		}
		else
		{
			ValbezoDebug.LogError("[HUDInGameBFFControl] No bunker instance!");	
		}
		
		
		if (ScoreManager.Instance != null)
		{
			// Seeds both counters from ScoreManager and hides every multiplier badge, the cup and
			// the high-score banner until events or Update turn them on.
			scoreHud.scorePoint.text = ScoreManager.Instance.NbPoints.ToString();
			scoreHud.dollarAmount.text = ScoreManager.Instance.NbDollarsEarnedThisMission.ToString();
			
			scoreHud.multiplier2.gameObject.SetActive(false);
			scoreHud.multiplier3.gameObject.SetActive(false);
			scoreHud.multiplier4.gameObject.SetActive(false);
			scoreHud.multiplier5.gameObject.SetActive(false);
			scoreHud.multiplierCombo.gameObject.SetActive(false);
			
			scoreHud.cup.gameObject.SetActive(false);
			scoreHud.newHighScore.gameObject.SetActive(false);
			
			ScoreManager.Instance.DollarsHaveBeenEarnedEvent += HandleScoreManagerDollarsHaveBeenEarnedEvent;
			ScoreManager.Instance.PointsHaveBeenEarnedEvent += HandleScoreManagerPointsHaveBeenEarnedEvent;
			ScoreManager.Instance.MultiplierHasChangedEvent += HandleScoreManagerMultiplierHasChangedEvent;
		}
		
		rescueTeamButton.gameObject.SetActive(false);
		_victoryPanel.gameObject.SetActive(false);
		
		// Reads the stored control side; when the key is absent, the out value is replaced with
		// "Left".
		if(!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_GLOBAL, "ScreenControl", out _screenControl))
		{
			_screenControl = "Left";
		}
		
		// Mission-end events: start of the rescue team, announcement of the outcome, and the final
		// result screen.
		WaveManager.RescueTeamHasStartedEvent += HandleRescueTeamHasStartedEvent;
		WaveManager.MissionHasFinishedEvent += DisplayVictoryIfVictory;
		WaveManager.MissionHasReallyFinishedEvent += DisplayResultScreen;
			
		// Ajustement de la taille de l'UI.
		if (RefSpriteForHUDWidth)
        {
			CameraController camController = (CameraController)FindObjectOfType(typeof(CameraController));
			UnityEngine.Camera cameraGame = camController.GetComponent<UnityEngine.Camera>();
			_root = (UIRoot) FindObjectOfType(typeof(UIRoot));
			int h  = _root.activeHeight;
			float a = cameraGame.aspect;
			// On calcule la taille relative du HUD en fonction du rapport hauteur resolution/largeur du sprite
			_relativeHUDSize = (RefSpriteForHUDWidth.width-SAFEMARGINPIXEL)/(h*a);
				
			if (_screenControl == "Right")
			{
				// Right layout: the game camera keeps the left part of the viewport, and input is
				// limited to the same pixel area. With 0.208 on a 1920-pixel-wide screen, the
				// playable width is about 1520 pixels.
				cameraGame.rect = new Rect(0.0f,0.0f,1.0f-_relativeHUDSize,1.0f);
                InGameInputController.PlayableRect = new Rect(0.0f, 0.0f, Screen.width*(1.0f-_relativeHUDSize), Screen.height);

				// The new-high-score banner gets a right pivot. Its tween with no delay slides in
				// from x 240, the delayed ones start at -20, and all of them end at -20.
				scoreHud.newHighScore.pivot = UIWidget.Pivot.Right;

				foreach (TweenPosition tween in scoreHud.newHighScore.GetComponents<TweenPosition>())
				{
					if(tween.delay == 0)
					{
						tween.from.x = 240;
					}
					else
					{					
						tween.from.x = -20;
					}
					
					tween.to.x = -20;
				}
			}
			else
			{
				// Left layout: the camera viewport starts at the HUD fraction, and the playable
				// input rectangle begins that many pixels from the left.
				cameraGame.rect = new Rect(_relativeHUDSize,0.0f,1.0f,1.0f);
				InGameInputController.PlayableRect = new Rect(_relativeHUDSize*Screen.width, 0.0f, Screen.width * (1.0f - _relativeHUDSize), Screen.height);
			}
		}

		
		// Installation de panels
		
		_upgradePanel = Instantiate(upgradePanel) as UIPanel;
		// Each panel is cloned from its prefab, parented under refAnchorForPanels with unit scale,
		// and deactivated through NavigationManager until a button opens it.
		_upgradePanel.transform.parent = refAnchorForPanels.transform;
		_upgradePanel.transform.localScale = Vector3.one;
		NavigationManager.SetActiveState(_upgradePanel.transform, false);
		
		_weaponPanel = Instantiate(weaponPanel) as UIPanel;
		_weaponPanel.transform.parent = refAnchorForPanels.transform;
		_weaponPanel.transform.localScale = Vector3.one;
		
		// Ajout dynamique du panel d'upgrade dans le weaponPanel
		UpgradeScreenBFF _upgradePanelCos = _upgradePanel.GetComponent<UpgradeScreenBFF>();		
		WeaponPanelBFF _weaponPanelCos = _weaponPanel.GetComponent<WeaponPanelBFF>();
		// Links the cloned upgrade screen into the weapon panel. The weapon panel then becomes the
		// upgrade screen's back destination.
		_weaponPanelCos.upgradePanel = _upgradePanelCos; 
		
		NavigationManager.SetActiveState(_weaponPanel.transform, false);
		_upgradePanelCos.backButtonDestination = _weaponPanel;
		
		_airSupportMenuPanel = Instantiate(airSupportPanel) as UIPanel;
		_airSupportMenuPanel.transform.parent = refAnchorForPanels.transform;
		_airSupportMenuPanel.transform.localScale = Vector3.one;
		NavigationManager.SetActiveState(_airSupportMenuPanel.transform, false);
		
		_bannerTop = Instantiate(bannerTop) as UIPanel;
		// The banner is deactivated before it is parented, then named "BannerTop" and centred on
		// the anchor.
		NavigationManager.SetActiveState(_bannerTop.transform, false);
		_bannerTop.name="BannerTop";
		_bannerTop.transform.parent = refAnchorForPanels.transform;
        _bannerTop.transform.localScale = Vector3.one;
		_bannerTop.transform.localPosition = Vector3.zero;
		
		_pausePanel = Instantiate(pausePanel) as UIPanel;
		_pausePanel.transform.parent = refAnchorForPanels.transform;
		_pausePanel.transform.localScale = Vector3.one;
		
		BriefPanelBFF pausePanelCos = _pausePanel.GetComponent<BriefPanelBFF>();
		// Adds a UIButtonMessage to the pause panel's surrender button so that pressing it calls
		// ConfirmExit on this object.
		pausePanelCos.surrenderButton.AddComponent<UIButtonMessage>();
		pausePanelCos.surrenderButton.GetComponent<UIButtonMessage>().target = this.gameObject;
		pausePanelCos.surrenderButton.GetComponent<UIButtonMessage>().functionName = "ConfirmExit";
		NavigationManager.SetActiveState(_pausePanel.transform, false);		
		_resultScreenPanel = Instantiate(resultScreenPanel) as UIPanel;
		_resultScreenPanel.transform.localPosition = new Vector3(0,0,-0.5f); // hack : le panel doit apparaitre devant le cadre
		_resultScreenPanel.transform.parent = refAnchorForPanels.transform;
		_resultScreenPanel.transform.localScale = Vector3.one;
		NavigationManager.SetActiveState(_resultScreenPanel.transform, false);
		
		// Offers the map's air-support gift popup only when the player owns no air support and the
		// current map is listed as giving an item. The item's name is the third popup argument.
		if(!hasAtLeastOneAirSupport() &&
           StaticGameData.mapInfoByMapName.ContainsKey(LoadingSceneManager.CurrentLevelName) &&
           StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].GivingAirSupportItem)
		{
			string[] args = new string[3];
			args[0] = "AirSupportGiftPopup_Title";
			args[1] = "AirSupportGiftPopup_Desc";
			args[2] = StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].GivenAirSupportItem.ToString();
			NotificationsManager.AskForPopup(freeAirSupportPopup, args);
		}
		
		
		// Apply de la position de l'anchor en fonction de la configuration des contrôles 
		if ((_screenControl == "Right") && controlAnchor)
		{
			// Right-handed controls: the control anchor moves to the right side, the background is
			// mirrored by negating its x scale, and the control panel shifts left by the HUD
			// width.
			controlAnchor.side = UIAnchor.Side.Right;
			controlAnchor.enabled = true;
			
			
			if (_backgroundSpriteParent != null && _backgroundSpriteParent.GetComponentInChildren<UISprite>() != null)
			{
				Vector3 _backgroundScale = _backgroundSpriteParent.transform.localScale;
				_backgroundScale.x = -_backgroundScale.x;
				_backgroundSpriteParent.transform.localScale = _backgroundScale;
				_backgroundSpriteParent.GetComponentInChildren<UISprite>().pivot = UIWidget.Pivot.Right;
				_backgroundSpriteParent.transform.localPosition = Vector3.zero;
				_backgroundSpriteParent.GetComponentInChildren<UISprite>().transform.localPosition = Vector3.zero;
			}
			
			UIPanel panel = controlAnchor.GetComponentInChildren<UIPanel>();
			float z = panel.transform.localPosition.z;
			panel.transform.localPosition = new Vector3(-RefSpriteForHUDWidth.width,0,z);
			
		}
		
		// After the layout changes, refreshes this object's widget colliders and initializes every
		// AnchorCenterViewport script under the parent.
		NGUITools.UpdateWidgetCollider (gameObject);
		foreach(AnchorCenterViewport anchorScript in transform.parent.GetComponentsInChildren<AnchorCenterViewport>())
		{
			anchorScript.Init();
		}
		
		if(TutoManager.Instance != null && TutoManager.Instance.MissionIsATuto)
		{
			// Tutorial missions hide the air-support button.
			AirSupportButton.gameObject.SetActive(false);	
		}

        // Ajout pour palier le bug bizarre qui l'air de faire qu'à grande gravité les tweenroty ont du mal. Du coup, on les remet manuellement.
        TweenRotation[] tweenRotations = _airSupportFilledSprite.GetComponents<TweenRotation>();

        // Acts only when exactly two rotation tweens exist and the medium gravity factor equals 1.
        // The tweens are disabled, given their durations, then enabled again so they restart.
        if (tweenRotations.Length == 2)
        {
            //Attention, l'ordre est considéré important ici : on part du principe que le 1er tweenrotation est le cercle qui se remplit; le 2eme correspond à celui qui créé l'effet ripple
            if (StaticGameData.MediumGravityEffectFactor == 1.0f)
            {
                //Valeurs : 0.3 et 0.6s de durée pour les tweners
                tweenRotations[0].enabled = false;
                tweenRotations[1].enabled = false;

                tweenRotations[0].duration = 0.3f;
                tweenRotations[1].duration = 0.6f;

                tweenRotations[0].enabled = true;
                tweenRotations[1].enabled = true;
            }
        }
    }

	/// <summary>
	/// When the double slide magazine's maximum changes, reloads the magazine and picks the
	/// matching slot frame.
	/// </summary>
	private void MaxShellDoubleSlideHasBeenChanged(int nb, int max)
	{
		AbstractWeapon weaponDoubleSlide = AbstractWeapon.GetInstance( MissionVariables.EquippedDoubleFingerSlideWeapon);
		AbstractMagazine magazine = weaponDoubleSlide.Magazine;
		magazine.magazineProperties.Reload();
		ChangeSlotDoubleSlideWeapon(weaponDoubleSlide);			
	}
	
	/// <summary>
	/// A maximum above 5 shells selects the ten-slot frame, otherwise the five-slot frame: a
	/// maximum of 6 gives ten slots, and 5 gives five.
	/// </summary>
	private void ChangeSlotDoubleSlideWeapon(AbstractWeapon doubleslideWeapon)
	{
		if(doubleslideWeapon.Magazine.magazineProperties.maxShells > 5)
		{
			_doubleslideweaponStuff.SlotSprite.spriteName = "InGame_AmmoTenSlots";
			_doubleslideweaponStuff.SlotSprite.MakePixelPerfect();
		}
		else
		{
			_doubleslideweaponStuff.SlotSprite.spriteName = "InGame_AmmoFiveSlots";
			_doubleslideweaponStuff.SlotSprite.MakePixelPerfect();
		}
	}
	
	/// <summary>
	/// A defeat does nothing. A victory shows the panel and records it, so Update can show it again
	/// after a pause.
	/// </summary>
	private void DisplayVictoryIfVictory(bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		if(bVictory && _victoryPanel != null)
		{
			_displayingVictoryPanel = true;
			_victoryPanel.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Adapts the (current, max) event signature to ResetMachineGun.
	/// </summary>
	private void ResetMachineGunAdapter(int currentNbShell, int maxNbShell)
	{
		ResetMachineGun();
	}
	
	/// <summary>
	/// Reads the double long press magazine again and passes its current and maximum shells to the
	/// fill handler.
	/// </summary>
	private void ResetMachineGun()
	{
		AbstractWeapon weaponDoubleLongPress = AbstractWeapon.GetInstance( MissionVariables.EquippedDoubleLongPressWeapon);
		AbstractMagazine	 magazine = weaponDoubleLongPress.Magazine;
		OnDoubleLongPressWeaponShellChanged(magazine.magazineProperties.currentNbShells, magazine.magazineProperties.maxShells);
	}
	
	/// <summary>
	/// Adapts a GameObject callback to ResetSimpleRifle, which redraws the tap slot from its
	/// magazine.
	/// </summary>
	private void ResetSimpleRifleAdapter(GameObject go)
	{
		ResetSimpleRifle();
	}
	
	private void ResetSimpleRifle()
	{
		AbstractWeapon weaponSimple = AbstractWeapon.GetInstance(MissionVariables.EquippedTapWeapon);
		AbstractMagazine magazine = weaponSimple.Magazine;
		OnTapWeaponShellChanged(magazine.magazineProperties.currentNbShells, magazine.magazineProperties.maxShells);
	}

    /// <summary>
    /// Shows the combo label only for multipliers 2 to 5, then shows only the badge for the new
    /// value and plays its splash. Any other value, such as 1, leaves every badge hidden and plays
    /// nothing.
    /// </summary>
    void HandleScoreManagerMultiplierHasChangedEvent(int oldMultiplier, int newMultiplier)
    {
		if(newMultiplier >= 2 
			&& newMultiplier <= 5)
		{
			scoreHud.multiplierCombo.gameObject.SetActive(true);
		}
		else
		{
			scoreHud.multiplierCombo.gameObject.SetActive(false);
		}

		scoreHud.multiplier2.gameObject.SetActive(false);
		scoreHud.multiplier3.gameObject.SetActive(false);
		scoreHud.multiplier4.gameObject.SetActive(false);
		scoreHud.multiplier5.gameObject.SetActive(false);
        GameObject splash = null;
        switch ((int)newMultiplier)
        {
			case 2:
				scoreHud.multiplier2.gameObject.SetActive(true);
				splash = scoreHud.multiplier2Splash.gameObject;
				break;
            case 3:
                scoreHud.multiplier3.gameObject.SetActive(true);
                splash = scoreHud.multiplier3Splash.gameObject;
                break;
            case 4:
                scoreHud.multiplier4.gameObject.SetActive(true);
                splash = scoreHud.multiplier4Splash.gameObject;
                break;
            case 5:
                scoreHud.multiplier5.gameObject.SetActive(true);
                splash = scoreHud.multiplier5Splash.gameObject;
                break;
            default:
                // could be invalid multiplier, doesn't matter in both cases
                break;
        }
		
        // Play all the tween on all the element of the splash
        if (splash != null)
        {
            NGUITools.SetActive(splash, true);
            // Restarts every tweener on the splash. Each finish adds to a shared count, and the
            // splash hides once that count equals the number of tweeners.
            Component[] tweens = splash.GetComponents(typeof(UITweener));
            UITweener tween;
            int numberOfPlayedTweens = 0;
            for (int i = 0; i < tweens.Length; ++i)
            {
                tween = (UITweener)tweens[i];
                tween.ResetToBeginning();
				
				
                // numberOfPlayedTweens is captured by every lambda, so with three tweeners it is
                // the third finish that hides the splash.
                EventDelegate.Add(tween.onFinished, () =>
                    {
                        numberOfPlayedTweens++;
                        if (splash.GetComponents(typeof(UITweener)).Length == numberOfPlayedTweens)
                        {
                            // We Have played all the tweens
                            NGUITools.SetActive(splash, false);
                        }
						
                    });
                tween.Play(true);
            }
            TweenPosition tweenPos = (TweenPosition)splash.GetComponentInChildren<TweenPosition>();
            if (tweenPos != null)
            {
                // The splash slides in from half a screen width away, on the HUD's side. With
                // activeHeight 768 and aspect 1.5, it starts at x 576 for a left HUD or -576 for a
                // right one.
                float factor = HUDLeft?1:-1;
                tweenPos.from = new Vector3(factor*_root.activeHeight * Camera_HUD.aspect*0.5f, tweenPos.from.y, tweenPos.from.z);
            }
		}
	}
	
	/// <summary>
	/// Refreshes the total from ScoreManager, then takes a "+N" label from the pool, restarts its
	/// fade and scale, and tweens it from a cycled offset into the score label.
	/// ScoreCountTweenFinished gives it back. When the pool returns null, only the animation is
	/// skipped.
	/// </summary>
	void HandleScoreManagerPointsHaveBeenEarnedEvent(int nbPoints, int currentMultipler, Hittable deadObject)
	{
		UILabel pointLabel = scoreHud.scorePoint;
			pointLabel.text = ScoreManager.Instance.NbPoints.ToString();
		
		GameObject tmp = scoreLabelsPool.GetInstance();
		
		if(tmp != null)
		{
			TweenAlpha tweenAlpha = tmp.GetComponent<TweenAlpha>();
			
			if(tweenAlpha != null)
			{
				tweenAlpha.ResetToBeginning();
				tweenAlpha.Play(true);
			}
			
			TweenScale tweenScale = tmp.GetComponent<TweenScale>();
			
			if(tweenScale != null)
			{
				tweenScale.ResetToBeginning();
				tweenScale.Play(true);
			}
			
			TweenPosition tweenPosition = tmp.GetComponent<TweenPosition>();
			
			if(tweenPosition != null)
			{
				tweenPosition.ResetToBeginning();
				tweenPosition.callWhenFinished = "ScoreCountTweenFinished";
				tweenPosition.eventReceiver = gameObject;
				// With two offsets, calls one to four use entries 0, 1, 0, 1, because the counter
				// is taken modulo the list size before it increments.
				Vector3 origin = scoreTweenStartPositionOffsets[_scoreTweenOffsetCounter++%scoreTweenStartPositionOffsets.Count];
				tweenPosition.from = scoreHud.scorePoint.transform.localPosition + scoreTweenOffset + origin;
				tweenPosition.to = scoreHud.scorePoint.transform.localPosition + scoreTweenOffset;
				tweenPosition.Play(true);
			}
			
			tmp.GetComponent<UILabel>().text = "+" + nbPoints;
		}
	}

	/// <summary>
	/// Receives the tween's finish message and returns the label to the score pool.
	/// </summary>
	private void ScoreCountTweenFinished(UITweener tweener)
	{	
		scoreLabelsPool.DisposeInstance(tweener.gameObject);
	}
	
	/// <summary>
	/// Same flow as the points handler, but it uses the coin pool, the dollar offsets and the
	/// dollar label.
	/// </summary>
	private void HandleScoreManagerDollarsHaveBeenEarnedEvent(int nbDollars, Crate sender)
	{
		UILabel dollarLabel = scoreHud.dollarAmount;
		dollarLabel.text = ScoreManager.Instance.NbDollarsEarnedThisMission.ToString();

		GameObject tmp = coinLabelsPool.GetInstance();
		
		if(tmp != null)
		{
			TweenAlpha tweenAlpha = tmp.GetComponent<TweenAlpha>();
			
			if(tweenAlpha != null)
			{
				tweenAlpha.ResetToBeginning();
				tweenAlpha.Play(true);
			}
			
			TweenScale tweenScale = tmp.GetComponent<TweenScale>();
			
			if(tweenScale != null)
			{
				tweenScale.ResetToBeginning();
				tweenScale.Play(true);
			}
			
			TweenPosition tweenPosition = tmp.GetComponent<TweenPosition>();
			
			if(tweenPosition != null)
			{
				tweenPosition.ResetToBeginning();
				tweenPosition.callWhenFinished = "CoinCountTweenFinished";
				tweenPosition.eventReceiver = gameObject;
				Vector3 origin = dollarTweenStartPositionOffsets[_dollarTweenOffsetCounter++%dollarTweenStartPositionOffsets.Count];
				tweenPosition.from = scoreHud.dollarAmount.transform.localPosition + dollarTweenOffset + origin;
				tweenPosition.to = scoreHud.dollarAmount.transform.localPosition + dollarTweenOffset;
				tweenPosition.Play(true);
			}
			
			tmp.GetComponent<UILabel>().text = "+" + nbDollars;
		}
	}

    /// <summary>
    /// Receives the finish message of a coin label and returns it to the coin pool.
    /// </summary>
    void CoinCountTweenFinished(UITweener tweener)
	{
		coinLabelsPool.DisposeInstance(tweener.gameObject);
	}
	
    //callback functions on the counter
    void OnTapWeaponShellChanged(int nb, int max)
    {
        // For the simple rifle, only the ammo sprite is shown, with no count or state change.
        // Other tap weapons show "x" plus the count and switch to the inactive look at zero.
        if (MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_SIMPLERIFLE)
        {
            if (_tapweaponStuff.AmmoSprite)
                _tapweaponStuff.AmmoSprite.enabled = true;
            return;
        }

        if (_tapweaponStuff.AmmoCount)
            _tapweaponStuff.AmmoCount.text = "x"+nb;

        
        if (nb == 0)
		{	
			_tapweaponStuff.WeaponActive.enabled=false;
			_tapweaponStuff.WeaponInactive.enabled=true;
		}
		else
		{	
			_tapweaponStuff.WeaponActive.enabled=true;
			_tapweaponStuff.WeaponInactive.enabled=false;
		}
    }


    void OnTapWeaponCooldownProgress(float percent)
    {
    }

    /// <summary>
    /// Shows "x" plus the remaining count, for example "x3", and picks the active or inactive look
    /// depending on whether any shell remains.
    /// </summary>
    void OnLongPressWeaponShellChanged(int nb, int max)
    {
        _longpressweaponStuff.AmmoCount.text = "x" + nb;

        
        if (nb == 0)
		{	
			_longpressweaponStuff.WeaponActive.enabled=false;
			_longpressweaponStuff.WeaponInactive.enabled=true;
		}
		else
		{	
			_longpressweaponStuff.WeaponActive.enabled=true;
			_longpressweaponStuff.WeaponInactive.enabled=false;
		}
    }

    void OnLongPressWeaponCooldownProgress(float ratio)
    {
    }

    /// <summary>
    /// The fill is current over maximum: 30 of 120 gives 0.25. At zero shells the inactive look is
    /// shown.
    /// </summary>
    void OnDoubleLongPressWeaponShellChanged(int nb, int max)
    {
        _doublelongpressweaponStuff.WeaponLoadingBar.fillAmount = (float)nb/(float)max;

        
        if (nb == 0)
		{	
			_doublelongpressweaponStuff.WeaponActive.enabled=false;
			_doublelongpressweaponStuff.WeaponInactive.enabled=true;
		}
		else
		{	
			_doublelongpressweaponStuff.WeaponActive.enabled=true;
			_doublelongpressweaponStuff.WeaponInactive.enabled=false;
		}
    }

    void OnDoubleLongPressWeaponCooldownProgress(float ratio)
    {
    }

    /// <summary>
    /// Draws current over maximum, and forces the inactive look whenever the bar is below full.
    /// Switching back to the active look is left to OnDoubleSlideCooldownProgress.
    /// </summary>
    void OnDoubleSlideWeaponShellChanged(int nb, int max)
    {
    	_doubleslideweaponStuff.WeaponLoadingBar.fillAmount = (float)nb/(float)max;
    	
    	if (_doubleslideweaponStuff.WeaponLoadingBar.fillAmount < 1)
        {	
			_doubleslideweaponStuff.WeaponActive.enabled=false;
			_doubleslideweaponStuff.WeaponInactive.enabled=true;
		}
    }

    /// <summary>
    /// Uses the cooldown ratio directly as the fill; only a full bar shows the active look.
    /// </summary>
    void OnDoubleSlideCooldownProgress(float percent)
    {
    	_doubleslideweaponStuff.WeaponLoadingBar.fillAmount = percent;
    	if (_doubleslideweaponStuff.WeaponLoadingBar.fillAmount < 1)
        {	
			_doubleslideweaponStuff.WeaponActive.enabled=false;
			_doubleslideweaponStuff.WeaponInactive.enabled=true;
		}
		else
		{	
			_doubleslideweaponStuff.WeaponActive.enabled=true;
			_doubleslideweaponStuff.WeaponInactive.enabled=false;
		}
	}

    /// <summary>
    /// The air-support fill updates every frame, even while paused. The shortcuts, timer, high
    /// score and rescue countdown update only when the game is not paused and a ScoreManager
    /// exists. The panel-resume check comes last.
    /// </summary>
    void Update()
    {
        // Advance the airstrike button
		if (_airSupportFilledSprite != null && AirSupportManager.Instance != null)
		{
		    _airSupportFilledSprite.fillAmount = AirSupportManager.Instance.WaitingRatio;
		}
		
		// Pas de mise à jour du score s'il n'existe pas...
		if (InGameScene.Paused == false && ScoreManager.Instance != null)
		{				
			if(!NotificationsManager.DisplayingPopup)
			{
				// Escape or any of four joystick buttons pauses. Three other joystick buttons open
				// the shield popup, air support or the weapon menu, with one action per frame.
				if (Input.GetKeyDown(KeyCode.Escape) ||
					Input.GetKeyDown(KeyCode.Joystick1Button6) ||
					Input.GetKeyDown(KeyCode.Joystick1Button7) ||
					Input.GetKeyDown(KeyCode.Joystick1Button10) ||
					Input.GetKeyDown(KeyCode.Joystick1Button11)
					)
				{
					PauseButtonClick();	
				}
				else if (Input.GetKeyDown(KeyCode.Joystick1Button1))
				{
					BunkerShieldButtonClick();
				}
                else if (Input.GetKeyDown(KeyCode.Joystick1Button2))
				{
					AirSupportButtonClick();
				}
				else if (Input.GetKeyDown(KeyCode.Joystick1Button3))
				{
					OnWeaponMenuButtonClick();
				}

			}
            float timer = ScoreManager.Instance.MissionTime;
            // Formats minutes and seconds: 125.7 s gives floor(2.09) = 2 and 125 % 60 = 5, shown
            // as "02:05".
            scoreHud.missionTimer.text = string.Format("{0:00}:{1:00}", Mathf.Floor(timer / 60), Mathf.Floor(timer) % 60);



            // On change de Cup quand on depasse le highscore
            int highScore = ScoreManager.HighScore(LoadingSceneManager.CurrentLevelName, WaveManager.Instance.CurrentMissionType);

            // Si le highScore n'a jamais été définit, il est à zero. On fait pas de vérif dans ce cas là.
            if (highScore <= 0)
                highScore = int.MaxValue;

            // Because an unset high score becomes int.MaxValue, only a high score that has
            // actually been set can be beaten.
            int currentScore = (int)ScoreManager.Instance.NbPoints;


            // Runs once per mission, since the latch is never cleared here: it shows the cup,
            // hides the no-cup icon and stamps the time.
            if (!_highscoreBeaten && currentScore > highScore)
            {
                scoreHud.cup.gameObject.SetActive(true);
				scoreHud.noCup.gameObject.SetActive(false);

                // Play the newhighscore banner
                _highscoreBeaten = true;

                _highscoreTime = Time.time;
            }
			
            // We are in the 5 seconds of new high score display, we give a default value to scoreHudHUD.cup and look if the 5 secondes is passed. then we reset the highscore bool to false
            if (_highscoreBeaten)
            {
				// The banner stays on while fewer than 5 seconds have passed since the record was
				// beaten, then turns off. The cup stays shown.
				if ((_highscoreTime + 5) > Time.time)
            	{                	
            		scoreHud.newHighScore.gameObject.SetActive(true);
            	} else
            	{
            		scoreHud.newHighScore.gameObject.SetActive(false);
            	}
            }
			
			// Logique d'affichage des boutons spécifiques à l'écran de compte à rebours pour l'avecement de la team de secours.
			if(WaveManager.Instance.WaitingForRescueTeam == true)
			{
				// A timer ratio of 0.25 fills the sprite to 0.75.
				_rescueTeamFillSprite.fillAmount = (1.0f - WaveManager.Instance.RescueTeamTimerRatio);
				
				// Affichage du skip après 0.8s
				if(_rescueTeamTimer != -1)
				{
					_rescueTeamTimer += Time.deltaTime;
					
					if(_rescueTeamTimer > _rescueTeamDuration)
					{
						rescueTeam_skipButton.SetActive(true);
						_rescueTeamTimer = -1;
					}
				}
				
			}
		}
		
		// Ends the panel pause once the top banner is the only UIPanel left under the panel
		// anchor, meaning every opened panel has closed. It then hides the banner, resumes the
		// scene and shows the victory panel again if one was announced.
		if (_panelPause)
		{
			if (refAnchorForPanels.GetComponentsInChildren<UIPanel>().Length == 1 
				&& refAnchorForPanels.GetComponentsInChildren<UIPanel>()[0] == this._bannerTop)
			{
				NavigationManager.SetActiveState(_bannerTop.transform, false);
				
				InGameScene.Resume();
				_panelPause = false;
				
                if (_displayingVictoryPanel)
                {
                    _victoryPanel.SetActive(true);
                }
			}

		}

      }

    /// <summary>
    /// Passes both bunker ratios to the setters, which update the fills and the shield color.
    /// </summary>
    void OnBunkerHitPointChanged(Bunker obj)
    {
        bunkerLifeRatio = obj.hitPointProperties.HitPointRatio;
        bunkerShieldRatio = obj.shieldPointProperties.HitPointRatio;
    }

    #endregion

    #region UI callbacks

    /// <summary>
    /// Toggles the zoom through the TouchInputController on the camera's object.
    /// </summary>
    public void onAskZoom()
    {
        GameObject go = CameraController.Instance.gameObject;
        TouchInputController tic = go.GetComponent<TouchInputController>();
        tic.ToggleZoom();
    }

	/// <summary>
	/// Shows the top banner. On first use it also points the banner's popup anchor at the panel
	/// anchor and gives every child UIAnchor the HUD camera.
	/// </summary>
	void AskTopBanner()
	{
		NavigationManager.SetActiveState(_bannerTop.transform, true);
		if(_bAskForBannerFirstTime == true)
		{
			_bAskForBannerFirstTime = false;
			_bannerTop.GetComponent<TopBannerScreenEvents>().refAnchorForPopup = refAnchorForPanels;
			UIAnchor[] tab = _bannerTop.GetComponentsInChildren<UIAnchor>();
			foreach(UIAnchor anchor in tab)
			{
				anchor.uiCamera = Camera_HUD;
			}
			
		}
	}

    /// <summary>
    /// Moves the camera to the bunker, but only while the mission runs and the game reports being
    /// in game.
    /// </summary>
    public void BunkerLifeButtonClick()
    {
		if (!WaveManager.Instance.MissionIsFinished)
		{
        	GameObject go = CameraController.Instance.gameObject;
        	TouchInputController tic = go.GetComponent<TouchInputController>();
			
			if(ValbezoGame.IsInGame())
			{
	        	tic.GoTo(Bunker.Instance.transform.position);
			}
		}
    }

    /// <summary>
    /// Opens the shield popup while the mission runs, if that popup is assigned.
    /// </summary>
    public void BunkerShieldButtonClick()
    {
		if (!WaveManager.Instance.MissionIsFinished 
			&& _bunkerShieldPopup != null)
		{
			string[] args = new string[0];
			NotificationsManager.AskForPopup(_bunkerShieldPopup, args);
		}
    }

    /// <summary>
    /// Ignored once the mission has finished or while the rescue-team button is shown. Otherwise it
    /// pauses through PanelCommon and slides the pause panel in from the left.
    /// </summary>
    public void PauseButtonClick()
    {
        if (WaveManager.Instance.MissionIsFinished ||
            rescueTeamButton.gameObject.activeInHierarchy == true)
            return;

        // The game is paused
        PanelCommon();
        NavigationManager.LaunchSwitchStatic(null, _pausePanel, ETransitionType.FromLeft);
    }
	
	/// <summary>
	/// Shared opening step of every pausing panel: hides the victory panel, sets the panel pause
	/// that Update later clears, pauses the scene and shows the top banner.
	/// </summary>
	private void PanelCommon()
	{
		_victoryPanel.SetActive(false);
		_panelPause = true;
		InGameScene.Pause();
		AskTopBanner();
	}

    /// <summary>
    /// Refused when the mission is over, when there is no air-support manager, or when air support
    /// is launched or waiting.
    /// </summary>
    public void AirSupportButtonClick()
    {
        if (WaveManager.Instance.MissionIsFinished || AirSupportManager.Instance == null || AirSupportManager.Instance.LaunchedOrWaiting == true)
            return;
		
        PanelCommon();
        NavigationManager.LaunchSwitchStatic(null, _airSupportMenuPanel, ETransitionType.FromLeft);
    }

	/// <summary>
	/// When the mission can be lost (no tutorial, or a losable one), asks for surrender with
	/// "PrematuredMissionFinish" as the fourth argument, the name of the method below. Otherwise it
	/// asks to exit the game with a null fourth argument. The third argument is this object's name.
	/// </summary>
	public void ConfirmExit()
	{
		if(TutoManager.Instance == null || TutoManager.Instance.MissionIsNotLoosable == false)
		{
			string[] args = new string[4];
			args[0] = "ExitConfirmPopup_Title";
			args[1] = "ExitConfirmPopup_Desc";
			args[2] = name;
			args[3] = "PrematuredMissionFinish";
			
			NotificationsManager.AskForPopup(this.PopupConfirmSurrender, args);
		}
		else
		{
			string[] args = new string[4];
			args[0] = "ExitGameConfirmPopup_Title";
			args[1] = "ExitGameConfirmPopup_Desc";
			args[2] = name;
			args[3] = null;
			
			NotificationsManager.AskForPopup(this.PopupConfirmExitGame, args);
		}
	}
	
	/// <summary>
	/// Loads the MainMenu level.
	/// </summary>
	public void ExitToMenu()
	{
		LoadingSceneManager.StartLoadingLevel("MainMenu");
	}

    /// <summary>
    /// Refused after the mission ends, and during an active tutorial until the rifle has been
    /// upgraded.
    /// </summary>
    public void OnWeaponMenuButtonClick()
    {
        if (WaveManager.Instance.MissionIsFinished || (TutoManager.TutoDeactivated == false && TutoManager.HasUpgradedRifle == false))
            return;

        PanelCommon();
        NavigationManager.LaunchSwitchStatic(null, _weaponPanel, ETransitionType.FromLeft);
    }
	
    /// <summary>
    /// Opens the upgrade screen directly on the equipped tap weapon's type, without going through
    /// the weapon panel.
    /// </summary>
    public void OnCoverTutoArmory()
    {
        if (WaveManager.Instance.MissionIsFinished)
            return;

        PanelCommon();
		UpgradeScreenBFF upgradePanelScreen = _upgradePanel.GetComponent<UpgradeScreenBFF>();
		upgradePanelScreen.Init(AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).Type);
        NavigationManager.LaunchSwitchStatic(null, _upgradePanel, ETransitionType.FromLeft);
    }

    void OnTapHelp()
    {
        // Deselects the pressed help button before asking for the tap help popup; the three help
        // handlers below do the same for their own slots.
        UICamera.selectedObject = null;
        // Pas pendant un popup ni lorsqu'on a pas d'arme de ce type (la popup reste affichée lorsqu'on change d'arme)
        if (NotificationsManager.DisplayingPopup == false && AbstractWeapon.GetInstance(MissionVariables.EquippedTapWeapon) != null)
		{
            NotificationsManager.AskForPopup(this._helpTapPopup, null);
        }
    }

    void OnLongPressHelp()
    {
        UICamera.selectedObject = null;
        // Pas pendant un popup ni lorsqu'on a pas d'arme de ce type (la popup reste affichée lorsqu'on change d'arme)
        if (NotificationsManager.DisplayingPopup == false && AbstractWeapon.GetInstance(MissionVariables.EquippedLongPressWeapon) != null)
        {
            NotificationsManager.AskForPopup(this._helpLongPressPopup, null);
        }
    }

    void OnDoubleLongPressHelp()
    {
        UICamera.selectedObject = null;
        // Pas pendant un popup ni lorsqu'on a pas d'arme de ce type (la popup reste affichée lorsqu'on change d'arme)
        if (NotificationsManager.DisplayingPopup == false && AbstractWeapon.GetInstance(MissionVariables.EquippedDoubleLongPressWeapon) != null)
        {
            NotificationsManager.AskForPopup(this._helpDoubleLongPressPopup, null);
        }
    }

    void OnDoubleSlideHelp()
    {
        UICamera.selectedObject = null;
        // Pas pendant un popup ni lorsqu'on a pas d'arme de ce type (la popup reste affichée lorsqu'on change d'arme)
        if (NotificationsManager.DisplayingPopup == false && AbstractWeapon.GetInstance(MissionVariables.EquippedDoubleFingerSlideWeapon) != null)
        {
            NotificationsManager.AskForPopup(this._helpDoubleSlidePopup, null);
        }
    }

	/// <summary>
	/// Hides the pause panel and surrenders the mission through the WaveManager.
	/// </summary>
	void PrematuredMissionFinish()
	{
		
		NavigationManager.SetActiveState(_pausePanel.transform, false);
		WaveManager.Instance.SurrenderMission();
	}
	
	/// <summary>
	/// Shows the top banner and a full rescue-team button, hides the skip button, and starts its
	/// timer at 0 so Update can show the skip button after 0.8 seconds.
	/// </summary>
	void HandleRescueTeamHasStartedEvent(bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		AskTopBanner();
		rescueTeamButton.gameObject.SetActive(true);
		rescueTeamButton.GetComponentInChildren<UISprite>().fillAmount = 1;
		rescueTeam_skipButton.SetActive(false);
		_rescueTeamFillSprite.fillAmount = 1.0f;
		_rescueTeamTimer = 0;
	}
	
	/// <summary>
	/// Forwards to WaveManager.SkipCutscene.
	/// </summary>
	void OnSkipCutscene()
	{
		WaveManager.Instance.SkipCutscene();
	}
	
	/// <summary>
	/// Hides the top banner only; it neither resumes the scene nor clears the panel pause.
	/// </summary>
	public void EndRescueTeam()
	{
		NavigationManager.SetActiveState(_bannerTop.transform, false);
	}
	
	/// <summary>
	/// Pauses through PanelCommon and shows the result panel with no transition. It fills the panel
	/// from the cached ScoreManager and the map info, unlocks any achievements that qualify, and
	/// starts the panel's animation last.
	/// </summary>
	void DisplayResultScreen(bool bVictory, WaveManager.MissionDescription missionDescription)
	{		
		ScoreManager scoreManagerCache = ScoreManager.Instance;
		PanelCommon();
		NavigationManager.LaunchSwitchStatic(null, _resultScreenPanel, ETransitionType.None);
		_resultScreenPanel.transform.localPosition = new Vector3(0,0,-0.5f); // hack : le panel doit apparaitre devant le cadre
		
		ResultPanelBFF resultScreenScript = _resultScreenPanel.GetComponent<ResultPanelBFF>();
		
		resultScreenScript.setWinState(bVictory);
		
		float timer = scoreManagerCache.MissionTime;
        resultScreenScript.TimeCount = string.Format("{0:00}:{1:00}", Mathf.Floor(timer / 60), Mathf.Floor(timer) % 60);
		
		// Endless missions compare survival seconds with the map's medal amount in minutes, so 5
		// becomes a 300-second goal. Other missions use the bunker shield percentage: 45 of 60
		// points gives 75.
		if (missionDescription.victoryCondition == WaveManager.EVictoryCondition.E_VICTORY_CONDITION_ENDLESS)
		{
			resultScreenScript.BunkerStatusCount = (int)scoreManagerCache.MissionTime;
			resultScreenScript.BunkerStatusGoal = StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].soldierMedalAmount * 60;
		}
		else
		{
			resultScreenScript.BunkerStatusCount = (int)(100.0f * (Bunker.Instance.shieldPointProperties.hitPoint / (float)Bunker.Instance.shieldPointProperties.maxHitPoint));
			resultScreenScript.BunkerStatusGoal = StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].soldierMedalAmount;
		}
		
		resultScreenScript.EnemiesCount = scoreManagerCache.NbKilledThisMission;
		
		resultScreenScript.ScoreCount = scoreManagerCache.NbPoints;
		//SET reward boolean
		resultScreenScript.SetWarGoodyEarned(scoreManagerCache.HasEarnedWarGoodyInThisMission, scoreManagerCache.WonWarGoodyCollectionIndex, scoreManagerCache.WonWarGoodyIndex);		
		
		resultScreenScript.MoneyWon = scoreManagerCache.NbBonusDollarsEarnedThisMission;
		
		// Each medal first gets its earned-this-mission flag here, then its already-earned flag
		// after the goals are set.
		foreach (ScoreManager.EMedal enumValue in System.Enum.GetValues(typeof(ScoreManager.EMedal)))
	    {
			resultScreenScript.JustWonMedal(enumValue, scoreManagerCache.IsMedalEarnedThisMission(enumValue));
		}
		
		resultScreenScript.ShareButton.isEnabled = scoreManagerCache.HasBeenPromotedThisMission;
		
		// Easy and tutorial missions both show the easy label.
		if (missionDescription.missionType == WaveManager.EMission.E_MISSION_EASY || missionDescription.missionType ==  WaveManager.EMission.E_MISSION_TUTO)
		{
			resultScreenScript.MissionDifficulty.text = Valbezo.ValbezoLocManager.GetLocalisation("BriefingMenu_Easy");
		}
		else
		{
			resultScreenScript.MissionDifficulty.text = Valbezo.ValbezoLocManager.GetLocalisation("BriefingMenu_Hard");
		}
		
		resultScreenScript.EnemiesGoal = StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].serviceCrossAmount;
		resultScreenScript.ScoreGoal = StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].serviceStarAmount;
				
		resultScreenScript.HighScoreCount = scoreManagerCache.HighScoreForThisMission;
		resultScreenScript.isHighScore = scoreManagerCache.IsHighScore;
		
		foreach (ScoreManager.EMedal enumValue in System.Enum.GetValues(typeof(ScoreManager.EMedal)))
	    {
			resultScreenScript.SetAlreadyWonMedal(enumValue, scoreManagerCache.IsMedalEarned(enumValue));
		}
		
		resultScreenScript.ActOnShareButton();
        // The title key is the mission variables' next map when they are initialized, else the
        // current level, with "_Title" appended.
        string missionName =
            (MissionVariables.Instance != null && MissionVariables.Instance.Init) ?
            MissionVariables.Instance.nextMap : LoadingSceneManager.CurrentLevelName;
		resultScreenScript.MissionTitle.text = Valbezo.ValbezoLocManager.GetLocalisation(missionName + "_Title");
		
		// Achievements cover endless survival past the configured minutes, dollars earned,
		// victories on two configured maps or on any hard mission, and a loadout of shotgun,
		// grenade and flamethrower with a bomb trail or mine dropper.
		if (missionDescription.victoryCondition == WaveManager.EVictoryCondition.E_VICTORY_CONDITION_ENDLESS 
			&& scoreManagerCache.MissionTime >= 60 * StaticGameData.achievement10minutetime)
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_10);
		}
		
		if(scoreManagerCache.NbDollarsEarnedThisMission >= StaticGameData.achievement06money)
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_06);
		}
		
		if(bVictory && LoadingSceneManager.CurrentLevelName.Equals(StaticGameData.achievement01map))
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_01);
		}
		
		if(bVictory && LoadingSceneManager.CurrentLevelName.Equals(StaticGameData.achievement09map))
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_09);
		}
		
		if(bVictory && missionDescription.missionType == WaveManager.EMission.E_MISSION_HARD)
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_07);
		}
		
		if(MissionVariables.EquippedTapWeapon == AbstractWeapon.EWeapon.E_SHOTGUN &&
			MissionVariables.EquippedLongPressWeapon == AbstractWeapon.EWeapon.E_GRENADE &&
			MissionVariables.EquippedDoubleLongPressWeapon == AbstractWeapon.EWeapon.E_FLAMETHROWER &&
			(MissionVariables.EquippedDoubleFingerSlideWeapon == AbstractWeapon.EWeapon.E_BOMBTRAIL || MissionVariables.EquippedDoubleFingerSlideWeapon == AbstractWeapon.EWeapon.E_MINESDROPER))
		{
			UserGameCenterBFF.Instance.UnlockAchievements(EAchievementsBFF.E_ACHIEVEMENT_05);			
		}
		
		resultScreenScript.StartMenuAnimation();
	}
	
	//Operations
	// doit renvoyer un RectInPixel HorizontalLeftSide pour l'input interdit a gauche du HUD
	public Rect ScreenRect
	{
		// Full HUD-space rectangle centred on the origin: with height 768 and aspect 1.5 it spans
		// x from -576 to 576 and y from -384 to 384.
		get { return new Rect(-(_root.activeHeight *Camera_HUD.aspect)*0.5f, -_root.activeHeight*0.5f, _root.activeHeight *Camera_HUD.aspect , _root.activeHeight);}
	}
	
	public Rect HUDRect
	{
		get	
		{
			// The HUD strip on the control side. For a left HUD with width 1152 and fraction
			// 0.208, it runs from x -576 to about -336. For a right HUD, it ends at 576.
			float screenWidth = _root.activeHeight *Camera_HUD.aspect;
			return HUDLeft? new Rect(-screenWidth*0.5f, -_root.activeHeight*0.5f, _relativeHUDSize*screenWidth, _root.activeHeight): 
				new Rect(screenWidth*0.5f-_relativeHUDSize*screenWidth, -_root.activeHeight*0.5f, _relativeHUDSize*screenWidth, _root.activeHeight);
		}
	}
	
	/// <summary>
	/// Any stored value other than "Right" counts as left, including the "Left" default.
	/// </summary>
	public bool HUDLeft
	{ get{ return _screenControl != "Right";}}
	#endregion
	//Opérations
	//sert à cacher les éléments du HUD quand on est en pause aurrêt, à affciher quand on résume la partie
	public void OnPause()
    {
        // Disables every button and button message under the permanent panel so the HUD controls
        // ignore input while paused.
        UIButton[] tabButton = permanentPanel.GetComponentsInChildren<UIButton>();
        foreach (UIButton but in tabButton)
        {
			but.isEnabled = false;
        }
        UIButtonMessage[] tabButtonMessage = permanentPanel.GetComponentsInChildren<UIButtonMessage>();
        foreach (UIButtonMessage butMessage in tabButtonMessage)
        {
			butMessage.enabled = false;
        }
    }

    /// <summary>
    /// Re-enables every button and button message under the permanent panel that OnPause turned
    /// off.
    /// </summary>
    public void OnResume()
    {
        UIButton[] tabButton = permanentPanel.GetComponentsInChildren<UIButton>();
        foreach (UIButton but in tabButton)
        {
            but.isEnabled = true;
        }
        UIButtonMessage[] tabButtonMessage = permanentPanel.GetComponentsInChildren<UIButtonMessage>();
        foreach (UIButtonMessage butMessage in tabButtonMessage)
        {
            butMessage.enabled = true;
        }
    }

	private void OnApplicationPause(bool pause)
	{
		// When the app is paused by the system while the game is running, opens the pause menu,
		// unless the scene is already paused. PauseButtonClick's own checks can still refuse.
		if (pause && !InGameScene.Paused)
		{
            PauseButtonClick();
        }
	}
	
	/// <summary>
	/// True from Awake's subscriptions until OnStartExitScene; OnDestroy checks it to decide
	/// whether the cleanup still has to run.
	/// </summary>
	bool _registeredOnExitScene = false;
}
