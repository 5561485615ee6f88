/*
 * Runs the end-of-mission result screen in a fixed order. It finds its child labels, buttons and
 * sprites by name, then receives the mission figures and medal flags from callers. After the intro
 * animation it chains popups and animated counters: tutorial or war-goody popup, bunker status,
 * enemies, score, money, then the top-banner XP. Each counter's end event (or a popup's OK
 * handler, named by string) starts the next stage. Buttons stay disabled until the XP animation
 * ends. After that come the level-up and rating popups, plus retry, menu and share actions.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

/// <summary>
/// Manages result panel and its menu
/// </summary>
#pragma warning disable 0618 
public class ResultPanelBFF : MonoBehaviour {	
	/// <summary>
	/// Popup prefabs and promos are assigned in the Inspector and handed to
	/// NotificationsManager.AskForPopup with a string or object argument array.
	/// </summary>
	[SerializeField] private AbstractValbezoPopup _raterPopup;
	[SerializeField] private AbstractValbezoPopup _medalPopup;
	[SerializeField] private AbstractValbezoPopup _newMedalPopup;
	[SerializeField] private AbstractValbezoPopup _bernardLaGachettePopup;
	[SerializeField] private AbstractValbezoPopup _dedeLaBraisePopup;
	[SerializeField] private PopupLevelUpPromo _levelUpPromo;
	[SerializeField] private PopupLevelUpPromo _retryPromo;
	/// <summary>
	/// Indexed by the new level index minus one when a promotion happens, so Init checks that it
	/// holds one entry fewer than StaticGameData.levels.
	/// </summary>
	[SerializeField] private AbstractValbezoPopup[] _levelUpPopups = new AbstractValbezoPopup[] { };
	/// <summary>
	/// One popup per war-goody collection, indexed directly by the collection index given to
	/// SetWarGoodyEarned.
	/// </summary>
	[SerializeField] private AbstractValbezoPopup[] _warGoodiesPopup = new AbstractValbezoPopup[] { };
	/// <summary>
	/// Moved sideways by ActOnShareButton depending on whether the share button is shown.
	/// </summary>
	[SerializeField] private GameObject _betterScore;
	/// <summary>
	/// Colliders for the three medal buttons; Update enables each one only after the animation ends
	/// and only for a medal already won.
	/// </summary>
	public UnityEngine.BoxCollider serviceStarButton;
	public UnityEngine.BoxCollider serviceCrossButton;
	public UnityEngine.BoxCollider soldierMedalButton;
	[SerializeField] private AudioClip _victoryAudioClip;
	[SerializeField] private AudioClip _defeatAudioClip;
	/// <summary>
	/// Held as a reference but not read anywhere in this class.
	/// </summary>
	[SerializeField] private UIPanel _dollarBoxFree;
	
	#region Logic
	
	#region Tweakers
	/// <summary>
	/// Duration handed to every TextCounter.StartCounting call, so each counter in the chain takes
	/// this long.
	/// </summary>
	public float countingTime = 2f;
	#endregion

	#region lifecycle
	
	#region engine
	/// <summary>
	/// Init can also be triggered first by setWinState; the flag makes sure the child lookup and
	/// resets run once.
	/// </summary>
	private void Start(){
		if (!_alreadyInit){
			Init();
		}
	}
	
	/// <summary>
	/// Init must run before any setter that writes a label, since those fields are only filled
	/// here.
	/// </summary>
	public void Init() {
        // Listens for a purchase of the coin doubler only while it is not owned; _hasSubscribed
        // tells OnDisable whether there is a handler to remove.
        if (!Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned) {
            _hasSubscribed = true;
            Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged += OnBuyCoinsDoubler;
        }

        // Reports the bunker's remaining hit points to the shield system when one exists.
        if (ShieldManager.Instance != null) {
            ShieldManager.Instance.MissionIsOver(Bunker.Instance.shieldPointProperties.hitPoint);   
        }
		
		// Example: 5 entries in StaticGameData.levels need 4 level-up popups; a mismatch is only
		// logged, not corrected.
		if (StaticGameData.levels.Length - 1 != _levelUpPopups.Length) {
			ValbezoDebug.LogError("[ResultScreenEvents] The number of level-up popups is not good : There is " + StaticGameData.levels.Length + " levels and there is " + _levelUpPopups.Length + " popups, there should be " + (StaticGameData.levels.Length - 1));
		}

		// GetComponentsInChildren without includeInactive skips inactive children, so a label
		// under an inactive object stays null here and its later use will throw.
		UILabel[] labels = GetComponentsInChildren<UILabel>();
		for (int i = 0; i < labels.Length; ++i) {
			if (labels[i].name.Equals("Label_EnemiesCount")) {
				_enemiesCountLabel = labels[i];
				_enemiesCountLabel.text = string.Empty;
			} else if (labels[i].name.Equals("Label_TimeTitleD")) {
				_timeTitleD = labels[i];
			} else if (labels[i].name.Equals("Label_TimeCountD")) {
				_timeCountD = labels[i];
			} else if (labels[i].name.Equals("Label_MoneyWonBonus")) {
                _moneyWonBonusLabel = labels[i];
			} else if (labels[i].name.Equals("Label_ScoreCount")) {
				_scoreCountLabel = labels[i];
				_scoreCountLabel.text = string.Empty;
			} else if (labels[i].name.Equals("Label_HighScoreCount")) {
				_highScoreCountLabel = labels[i];
				// A count below zero (the default -1) is shown as "--", meaning no high score has
				// been set yet.
				_highScoreCountLabel.text = _highScoreCount < 0 ? "--" : _highScoreCount.ToString();
			} else if (labels[i].name.Equals("Label_HighScoreTitle")) {
				_highScoreTitleLabel = labels[i];
				// Uses whatever _isHighScore holds now; the isHighScore setter rewrites this title
				// later.
				if (_isHighScore) {
					_highScoreTitleLabel.text = ValbezoLocManager.GetLocalisation("Menu_NewHighScore");
				} else {
					_highScoreTitleLabel.text = ValbezoLocManager.GetLocalisation("Menu_HighScore");
				}
			} else if (labels[i].name.Equals("Label_MoneyWon")) {
				_moneyWonLabel = labels[i];
				_moneyWonLabel.text = string.Empty;
			} else if (labels[i].name.Equals("Label_Difficulty")) {
				_missionDifficulty = labels[i];
			} else if (labels[i].name.Equals("Label_BunkerStatusTitle")) {
				_bunkerStatusTitleLabel = labels[i];
			} else if (labels[i].name.Equals("Label_BunkerStatusCount")) {
				_bunkerStatusCountLabel = labels[i];
				_bunkerStatusCountLabel.text = string.Empty;
			} else if (labels[i].name.Equals("Label_BunkerStatusGoal")) {
				_bunkerStatusGoalLabel = labels[i];
			} else if (labels[i].name.Equals("Label_EnemiesGoal")) {
				_enemiesGoalLabel = labels[i];
			} else if (labels[i].name.Equals("Label_ScoreGoal")) {
				_scoreGoalLabel = labels[i];
			} else if (labels[i].name.Equals("Label_MissionTitle")) {
				_missionTitle = labels[i];
            }
		}
		
		// Buttons are matched by name like the labels; the same lookup runs again in EnableButtons
		// to toggle them all.
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttons.Length; ++i) {
			if (buttons[i].name.Equals("Button_Action")) {
				_actionButton = buttons[i];
			} if (buttons[i].name.Equals("Button_Buy")) {
				_buyButton = buttons[i];
			} else if (buttons[i].name.Equals("Button_Navigation")) {
				_navigationButton = buttons[i];
			} else if (buttons[i].name.Equals("Button_ShareScore")) {
				_shareButton = buttons[i];
			}
		}
		
		UISprite[] sprites = GetComponentsInChildren<UISprite>();
		
		for (int i = 0; i < sprites.Length; ++i) {
            if (sprites[i].name.Equals("Sprite_BonusGold")) {
                _goldBonus = sprites[i];
            } else if (sprites[i].name.Equals("Sprite_x2")) {
                _x2 = sprites[i];
            } else if (sprites[i].name.Equals("SlicedSprite_ScoreBackground")) {
				_scoreBackGround = sprites[i];
            } else if (sprites[i].name.Equals("Sprite_Check")) {
                _check = sprites[i];
            } else if (sprites[i].name.Equals("SlicedSprite_Dollar")) {
				_dollars = sprites[i];
			} else if (sprites[i].name.Equals("SlicedSprite_ServiceCross")) {
				_serviceCross = sprites[i];
				// Each medal has a won and a not-won sprite, and exactly one of the pair is
				// enabled based on the flag held at Init time.
				_serviceCross.enabled = _serviceCrossWon;
			} else if (sprites[i].name.Equals("SlicedSprite_ServiceCrossNo")) {
				_serviceCrossNo = sprites[i];
				_serviceCrossNo.enabled = !_serviceCrossWon;
			} else if (sprites[i].name.Equals("SlicedSprite_ServiceStar")) {
				_serviceStar = sprites[i];
				_serviceStar.enabled = _serviceStarWon;
			} else if (sprites[i].name.Equals("SlicedSprite_ServiceStarNo")) {
				_serviceStarNo = sprites[i];
				_serviceStarNo.enabled = !_serviceStarWon;
			} else if (sprites[i].name.Equals("SlicedSprite_SoldierMedal")) {
				_soldierMedal = sprites[i];
				_soldierMedal.enabled = _soldierMedalWon;
			} else if (sprites[i].name.Equals("SlicedSprite_SoldierMedalNo")) {
				_soldierMedalNo = sprites[i];
				_soldierMedalNo.enabled = !_soldierMedalWon;
			} else if (sprites[i].name.Equals("Sprite_MissionTitleBG")) {
				_spriteTitle = sprites[i];
			}
		}
		
		// Buttons stay off during the result animation; FinishedAnimation turns them back on.
		EnableButtons(false);

		// The just-won flags are cleared here, so JustWonMedal must be called after Init (via
		// setWinState or Start) or its flags are lost.
		_justWonServiceStar = false;
		_justWonServiceCross = false;
		_justWonSoldierMedal = false;
		_animationIsFinished = false;
		_alreadyInit = true;
		
		_topBanner = TopBannerScreenEvents.Instance;
		// Gives the banner the level info from before this mission so the XP animation can start
		// from it.
		_topBanner.ManageXp(ScoreManager.Instance.PreviousLevelInfo);
        InitCoinsDoubler();
	}

    /// <summary>
    /// Removes the purchase handler if the item is still not owned; after a purchase the handler
    /// has already removed itself.
    /// </summary>
    void OnDisable()
    {
        if (!Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned && _hasSubscribed)
            Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged -= OnBuyCoinsDoubler;
    }

    #endregion
	#endregion
	
	public UILabel MissionTitle {
		get { return _missionTitle; }
		set { _missionTitle = value; }
	}

	public UIButton ShareButton {
		get { return _shareButton; }
		set { _shareButton = value; }
	}

	public UILabel MissionDifficulty {
		get { return _missionDifficulty; }
		set { _missionDifficulty = value; }
	}

	/// <summary>
	/// Sets only the stored value; StartCountingBunkerStatus uses it as the counter's target.
	/// </summary>
	public int BunkerStatusCount {
		get { return _bunkerStatusCount; }
		set { _bunkerStatusCount = value; }
	}

	public int BunkerStatusGoal {
        get { return _bunkerStatusGoal; }
        // The setter dereferences the goal label, so Init has to have found Label_BunkerStatusGoal
        // first.
        set
        {
            _bunkerStatusGoalLabel.text = string.Empty;
            if (IsEndless)
            {
                // In endless levels the goal is a time in seconds shown as whole minutes, e.g. 180
                // gives "3:00" and 90 gives "1:00".
                _bunkerStatusGoalLabel.text = (value / 60) + ":00";
                _bunkerStatusGoal = value;
            }
            else
            {
                // Otherwise the goal is a bunker health percentage, e.g. 75 gives "75%".
                _bunkerStatusGoalLabel.text = value + "%";
                _bunkerStatusGoal = value;
            }
        }
	}

	public int EnemiesGoal {
		get { return _enemiesGoal; }
		set {
			_enemiesGoalLabel.text = value.ToString();
			_enemiesGoal = value;
		}
	}

	public int ScoreGoal {
		get { return _scoreGoal; }
		set {
			_scoreGoalLabel.text = value.ToString();
			_scoreGoal = value;
		}
	}
	
	public int EnemiesCount {
		get { return _enemiesCount; }
		set { _enemiesCount = value; }
	}
	
	/// <summary>
	/// This is the only label setter that tolerates Init not having run, because it checks the
	/// label for null.
	/// </summary>
	public int HighScoreCount {
		get { return _highScoreCount; }
		set {
			if (_highScoreCountLabel != null) {
				_highScoreCountLabel.text = value.ToString();
			}
			
			_highScoreCount = value;
		}
	}
	
	/// <summary>
	/// Write-only; it also stores the flag so a later Init picks the same title text.
	/// </summary>
	public bool isHighScore {
		set {
			if (value) {
				_highScoreTitleLabel.text = ValbezoLocManager.GetLocalisation("Menu_NewHighScore");
			} else {
				_highScoreTitleLabel.text = ValbezoLocManager.GetLocalisation("Menu_HighScore");
			}
			
			_isHighScore = value;
		}
	}
	
	public int MoneyWon {
		get { return _moneyWon; }
		set { _moneyWon = value; }
	}
	
	/// <summary>
	/// Write-only; the value is the target for the score counter and the score placed into the
	/// share text.
	/// </summary>
	public int ScoreCount {
		set {
			_scoreCount = value;
		}
	}
	
	/// <summary>
	/// Writes the time label directly; Init must have run before it is set.
	/// </summary>
	public string TimeCount {
		set {
			_timeCountD.text = value;
		}
	}
	#endregion
	
	#region Callbacks
	
	/// <summary>
	/// Entry point from the mission end: stores the outcome, which OnActionClick and
	/// CheckDisplayRater read later, then styles the panel for victory or defeat.
	/// </summary>
	public void setWinState(bool victory) {
		_win = victory;
		
		// Init runs here if Start has not run yet, so the label and sprite fields below are not
		// null.
		if (!_alreadyInit) {
			Init();
		}
		
		_timeCountD.gameObject.SetActive(true);
		_timeTitleD.gameObject.SetActive(true);
		
		if (victory) {			
			if (AudioManager.Instance != null) {
				AudioManager.Instance.PlaySoundAtPos(_victoryAudioClip, transform.position);
			}
			
			// no return to main menu available
			_navigationButton.gameObject.SetActive(false);
			
			_scoreBackGround.spriteName = "ResultMenu_VictoryBg";
			_spriteTitle.color = _victoryColor;
			
			_actionButton.GetComponentInChildren<UILabel>().text = ValbezoLocManager.GetLocalisation("Menu_Play");
		} else {
			if (AudioManager.Instance != null) {
				AudioManager.Instance.PlaySoundAtPos(_defeatAudioClip, transform.position);
			}
			
            // A tutorial mission flagged as not losable hides the route back to the menu, leaving
            // only Retry.
            if (TutoManager.Instance != null && TutoManager.Instance.MissionIsNotLoosable)
            {
                _navigationButton.gameObject.SetActive(false);
            }
            else
            {
                _navigationButton.gameObject.SetActive(true);
            }
			
			_actionButton.GetComponentInChildren<UILabel>().text = ValbezoLocManager.GetLocalisation("Menu_Retry");
			_scoreBackGround.spriteName = "ResultMenu_DefeatBg";
			_spriteTitle.color = _defeatColor;
			_timeCountD.gameObject.SetActive(true);
			_timeTitleD.gameObject.SetActive(true);
			
			// The bunker stat caption changes in endless levels, where the stat is a survival time
			// and not a health percentage.
			_bunkerStatusTitleLabel.text =  ValbezoLocManager.GetLocalisation(IsEndless ? "ResultMenu_Bunker_Endless" : "ResultMenu_Bunker");
		}
	}

    /// <summary>
    /// Case-sensitive match on the current level name, so only names containing "Endless" with a
    /// capital E count here.
    /// </summary>
    bool IsEndless
    {
        get
        {
            return LoadingSceneManager.CurrentLevelName.Contains("Endless");
        }
    }
	
	/// <summary>
	/// Sharing is offered only for a new high score while logged in to Facebook; the better-score
	/// badge shifts left (-69.9) to make room, or sits at 23.3 when the share button is hidden.
	/// </summary>
	public void ActOnShareButton() {
		if (ScoreManager.Instance.IsHighScore && FacebookSystem.Instance.IsLoggedIn) {
			_shareButton.gameObject.SetActive(true);
			_betterScore.transform.localPosition = new Vector3(-69.9f, 0f, 0f);
		} else {
			_shareButton.gameObject.SetActive(false);
			_betterScore.transform.localPosition = new Vector3(23.3f, 0f, 0f);
		}
	}
	
	/// <summary>
	/// Marks a medal as earned in this mission. The flag decides whether its counter stops at the
	/// goal and opens a popup, and which end handler is later unsubscribed, so it must not change
	/// once the chain has started.
	/// </summary>
	public void JustWonMedal(ScoreManager.EMedal medal, bool won) {
		switch (medal) {
		case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
			_justWonServiceCross = won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
			_justWonServiceStar = won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
			_justWonSoldierMedal = won;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Records a medal earned in an earlier mission and swaps its sprite pair immediately; the
	/// sprites must already be found by Init.
	/// </summary>
	public void SetAlreadyWonMedal(ScoreManager.EMedal medal, bool won) {
		switch (medal) {
		case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
			_serviceCrossWon = won;
			_serviceCross.enabled = won;
			_serviceCrossNo.enabled = !won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
			_serviceStarWon = won;
			_serviceStar.enabled = won;
			_serviceStarNo.enabled = !won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
			_soldierMedalWon = won;
			_soldierMedal.enabled = won;
			_soldierMedalNo.enabled = !won;
			break;
		default:
			break;
		}
	}

    /// <summary>
    /// The collection index picks the popup in _warGoodiesPopup, so it must lie within that array.
    /// </summary>
    public void SetWarGoodyEarned(bool won, int collectionIndex, int warGoodyIndex)
    {
        _justWonWarGoody = won;
        _wonWarGoodyCollectionIndex = collectionIndex;
        _wonWarGoodyIndex = warGoodyIndex;
    }
	
	// The animation signal its ended, start the animation of the service steps
	public void StartMenuAnimation() {

        #region Tutorial - Dede la Braise & Bernard la Gachette
        // Tutorial popups only follow a win; if the granted power is already owned the popup is
        // skipped and its OK handler runs directly, so the chain continues either way.
        if (_win && TutoDedeLaBraise.DedeLaBraise)
        {
            if (!Shop.Instance.GetGameItem("PowerFlamethrower").IsOwned)
            {
                DisplayDedeLaBraisePopup();
            }
            else
            {
                OnDedeLaBraisePopupOkClick();
            }
        }
        else if (_win && TutoMachineGun.BernardLaGachette)
        {
            if (!Shop.Instance.GetGameItem("PowerMachineGun").IsOwned)
            {
                DisplayBernardLaGachettePopup();
            }
            else
            {
                OnBernardLaGachettePopupOkClick();
            }
        }
        else if (_justWonWarGoody)
        {
            DisplayWarGoodyPopup();
        }
        else
        {
            StartCountingBunkerStatus();
        } 
        #endregion
	}

    #region Tutorial Bernard la Gachette

    private void DisplayBernardLaGachettePopup()
    {
        // The last two entries are this object's name and the handler method name that the popup
        // uses to report OK.
        string[] popupMessage = new string[]
		{
			"MedalBunker_Title",
			"MedalBunker_Description_Survival",
			ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
			"false",
			"42",
			name,
			"OnBernardLaGachettePopupOkClick"
		};

        NotificationsManager.AskForPopup(_bernardLaGachettePopup, popupMessage);
    }

    private void OnBernardLaGachettePopupOkClick()
    {
        // Logs the tutorial completion, then resumes the same chain as StartMenuAnimation would
        // have taken without the tutorial.
        Valbezo.Analytics.instance.LogEvent("tutorialMachineGunComplete", new Dictionary<string, string>());

        if (_justWonWarGoody)
        {
            DisplayWarGoodyPopup();
        }
        else
        {
            StartCountingBunkerStatus();
        }
    }

    #endregion

    #region Tutorial Dede la Braise

    private void DisplayDedeLaBraisePopup()
    {
        string[] popupMessage = new string[]
		{
			"MedalBunker_Title",
			"MedalBunker_Description_Survival",
			ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
			"false",
			"42",
			name,
			"OnDedeLaBraisePopupOkClick"
		};

        NotificationsManager.AskForPopup(_dedeLaBraisePopup, popupMessage);
    }

    private void OnDedeLaBraisePopupOkClick()
    {
        Valbezo.Analytics.instance.LogEvent("tutorialFlamethrowerComplete", new Dictionary<string, string>());

        if (_justWonWarGoody)
        {
            DisplayWarGoodyPopup();
        }
        else
        {
            StartCountingBunkerStatus();
        }
    }
    #endregion


    #region War Goody Popup


    private void DisplayWarGoodyPopup()
    {
        // Only four arguments: collection index, goody index, this object's name and the callback
        // name.
        string[] popupMessage = new string[]
		{
            _wonWarGoodyCollectionIndex.ToString(),
            _wonWarGoodyIndex.ToString(),
			gameObject.name,
			"OnWarGoodyPopupOkClick"
		};
        NotificationsManager.AskForPopup(_warGoodiesPopup[_wonWarGoodyCollectionIndex], popupMessage);
    }

    private void OnWarGoodyPopupOkClick()
    {
		// Keeps the panel's buttons disabled while the counters continue after the popup.
		EnableButtons(false);
        StartCountingBunkerStatus();
    }

    private void StartCountingBunkerStatus()
    {
        // The counter on the bunker label drives the first stage. Its end event gets the medal
        // popup if the soldier medal was just won, otherwise it goes straight to the enemies
        // stage.
        TextCounter textCounter = _bunkerStatusCountLabel.GetComponent<TextCounter>();
        // int.MaxValue stands in for "no goal" when no medal was just won; with a medal, the
        // counter is given the bunker goal instead.
        int goal = int.MaxValue;
        if (_justWonSoldierMedal)
        {
            textCounter.EndTextCounting += DisplaySoldierMedalWonPopup;
            goal = BunkerStatusGoal;
        }
        else
        {
            textCounter.EndTextCounting += StartCountingEnemies;
        }

        // The same integer is shown as a time in endless levels and as a percentage elsewhere,
        // matching the goal label format.
        if (IsEndless)
            textCounter.StartCounting(0, _bunkerStatusCount, countingTime, goal, new TextCounter.TimeFormatter());
        else
            textCounter.StartCounting(0, _bunkerStatusCount, countingTime, goal, new TextCounter.PercentageFormatter());
    }
    #endregion

    /// <summary>
    /// Runs when the coin doubler is bought on this screen: detaches itself, shows the x2 icons,
    /// then gives NbAllBonus a second time. For example, a bonus of 150 grants another 150.
    /// </summary>
    void OnBuyCoinsDoubler(Valbezo.GameItem item, int old, int newCount)
    {
        Shop.Instance.GetGameItem("CoinDoublerItem").OwnedCountHasChanged -= OnBuyCoinsDoubler;
        InitCoinsDoubler();
        Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(ScoreManager.Instance.NbAllBonus);
    }

    void InitCoinsDoubler()
    {
        // Shows the owned-doubler icons; the bonus label stays hidden until DisplayMoneyWon counts
        // it up.
        bool hasItem = Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned;
        _check.enabled = hasItem;
        _goldBonus.enabled = hasItem;
        _x2.enabled = hasItem;
        _moneyWonBonusLabel.enabled = false;
    }

    private void DisplaySoldierMedalWonPopup() {
		string name = LoadingSceneManager.CurrentLevelName;
        // Accepts either capitalization of "endless" to choose between the survival and armor
        // descriptions.
        bool isEndless = name.Contains("Endless") || name.Contains("endless");
		string[] popupMessage = new string[] {
			"MedalBunker_Title",
            isEndless ? "MedalBunker_Description_Survival" : "ArmorMedalBunker_Description",
			ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL).ToString(),
			StaticGameData.mapInfoByMapName[name].soldierMedalAmount.ToString(),
			gameObject.name,
			"OnSoldierMedalPopupOkClick"
		};
		NotificationsManager.AskForPopup(_newMedalPopup, popupMessage);
	}
	
	private void OnSoldierMedalPopupOkClick() {
		EnableButtons(false);
		StartCountingEnemies();
	}

	/// <summary>
	/// Removes the handler attached in StartCountingBunkerStatus, picking it with the same just-won
	/// flag so the bunker counter does not fire this stage again.
	/// </summary>
	private void StartCountingEnemies() {
		TextCounter textCounter = _bunkerStatusCountLabel.GetComponent<TextCounter>();
		if (_justWonSoldierMedal) {
			textCounter.EndTextCounting -= DisplaySoldierMedalWonPopup;
		} else {
			textCounter.EndTextCounting -= StartCountingEnemies;
		}
		
		TextCounter textCounter2 = _enemiesCountLabel.GetComponent<TextCounter>();
		int goal = int.MaxValue;
		// Same pattern as the bunker stage: with a just-won service cross the counter gets the
		// enemies goal and ends in its popup, otherwise it chains to the score stage.
		if (_justWonServiceCross) {
			textCounter2.EndTextCounting += DisplayServiceCrossWonPopup;
			goal = EnemiesGoal;
		} else {
			textCounter2.EndTextCounting += StartCountingScore;
		}
		
		
		textCounter2.StartCounting(0, _enemiesCount, countingTime, goal);
	}

	
	private void DisplayServiceCrossWonPopup() {
		string name = LoadingSceneManager.CurrentLevelName;
		string[] popupMessage = new string[] {
			"MedalEnemies_Title",
			"MedalEnemies_Description",
			ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS).ToString(),
			StaticGameData.mapInfoByMapName[name].serviceCrossAmount.ToString(),
			gameObject.name,
			"OnServiceCrosslPopupOkClick"
		};
		NotificationsManager.AskForPopup(_newMedalPopup, popupMessage);
	}
	
	private void OnServiceCrosslPopupOkClick() {
		EnableButtons(false);
		StartCountingScore();
	}

	
	/// <summary>
	/// Detaches the enemies-stage handler chosen by the same flag, then starts the score counter,
	/// which ends either in the service-star popup or in the money stage.
	/// </summary>
	private void StartCountingScore() {
		TextCounter textCounter = _enemiesCountLabel.GetComponent<TextCounter>();
		if (_justWonServiceCross) {
			textCounter.EndTextCounting -= DisplayServiceCrossWonPopup;
		} else {
			textCounter.EndTextCounting -= StartCountingScore;
		}
		
		TextCounter textCounter2 = _scoreCountLabel.GetComponent<TextCounter>();
		int goal = int.MaxValue;
		if (_justWonServiceStar) {
			textCounter2.EndTextCounting += DisplayServiceStarWonPopup;
			goal = ScoreGoal;
		} else {
			textCounter2.EndTextCounting += DisplayMoneyWon;
		}
		textCounter2.StartCounting(0, _scoreCount, countingTime, goal);
	}
	
	/// <summary>
	/// Called by name from the service-star popup; resumes the chain at the money stage with
	/// buttons kept off.
	/// </summary>
	private void OnServiceStarlPopupOkClick() {
		EnableButtons(false);
		DisplayMoneyWon();
	}

	private void DisplayServiceStarWonPopup() {
		string name = LoadingSceneManager.CurrentLevelName;
		string[] popupMessage = new string[] {
			"MedalScore_Title",
			"MedalScore_Description",
			ScoreManager.EMedal.E_MEDAL_SERVICE_STAR.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR).ToString(),
			StaticGameData.mapInfoByMapName[name].serviceStarAmount.ToString(),
			gameObject.name,
			"OnServiceStarlPopupOkClick"
		};
		NotificationsManager.AskForPopup(_newMedalPopup, popupMessage);
	}

	/**
	 * Callback from "medals" popup
	 */
	public void OnServiceCrossClick() {
		string name = LoadingSceneManager.CurrentLevelName;
		string[] popupMessage = new string[] {
			"MedalEnemies_Title",
			"MedalEnemies_Description",
			ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS).ToString(),
			StaticGameData.mapInfoByMapName[name].serviceCrossAmount.ToString()
		};
		NotificationsManager.AskForPopup(_medalPopup, popupMessage);
	}
	
	/**
	 *  Callback from "medals" popup
	 */
	public void OnServiceStarClick() {
		string name = LoadingSceneManager.CurrentLevelName;
		string[] popupMessage = new string[] {
			"MedalScore_Title",
			"MedalScore_Description",
			ScoreManager.EMedal.E_MEDAL_SERVICE_STAR.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR).ToString(),
			StaticGameData.mapInfoByMapName[name].serviceStarAmount.ToString()
		};
		NotificationsManager.AskForPopup(_medalPopup, popupMessage);
	}

	/**
	 *  Callback from "medals" popup
	 */
	public void OnSoldierMedalClick() {
		string name = LoadingSceneManager.CurrentLevelName;
        bool isEndless = name.Contains("Endless") || name.Contains("endless");
        string[] popupMessage = new string[] {
			"MedalBunker_Title",
            isEndless ? "MedalBunker_Description_Survival" : "ArmorMedalBunker_Description",
			ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
			ScoreManager.HasEarnedMedal(name, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL).ToString(),
			StaticGameData.mapInfoByMapName[name].soldierMedalAmount.ToString()
		};
		NotificationsManager.AskForPopup(_medalPopup, popupMessage);
	}

	/// <summary>
	/// Last counter stage: detaches the score handler, then counts the mission bonus up from 0 with
	/// a leading "+".
	/// </summary>
	private void DisplayMoneyWon() {
		TextCounter textCounter = _scoreCountLabel.GetComponent<TextCounter>();
		if (_justWonServiceStar) {
			textCounter.EndTextCounting -= DisplayServiceStarWonPopup;	
		} else {
			textCounter.EndTextCounting -= DisplayMoneyWon;
		}
		
		_moneyWonLabel.text = "+";
		TextCounter textCounter2 = _moneyWonLabel.GetComponent<TextCounter>();
        textCounter2.StartCounting(0, ScoreManager.Instance.NbAllBonus, countingTime);

        // With the doubler owned a second label counts the same bonus, showing the doubled share
        // next to the base amount.
        if (Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned)
        {            
            _moneyWonBonusLabel.enabled = Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned;
            _moneyWonBonusLabel.text = "+";
            _moneyWonBonusLabel.GetComponent<TextCounter>().StartCounting(0, ScoreManager.Instance.NbAllBonus, countingTime);
        }

	    // Only the main money counter drives the next step, the top-banner XP animation.
	    textCounter2.EndTextCounting += AnimateTopBannerXp;
	}
	
	/// <summary>
	/// Detaches itself, then waits for the banner's XP animation event before finishing.
	/// </summary>
	private void AnimateTopBannerXp() {
		TextCounter textCounter = _moneyWonLabel.GetComponent<TextCounter>();
		textCounter.EndTextCounting -= AnimateTopBannerXp;
		
		_topBanner.DisplayXPAnimation();
		_topBanner.XpAnimationFinished += FinishedTopBannerXpAnimation;
	}

	private void EnableButtons(bool enable) {
		UIButton[] buttons = GetComponentsInChildren<UIButton>();
		for (int i = 0; i < buttons.Length; ++i) {
			buttons[i].isEnabled = enable;
		}
	}
	
	/// <summary>
	/// Final step of the chain: buttons are enabled first, then the promotion and rating popups are
	/// requested.
	/// </summary>
	private void FinishedTopBannerXpAnimation() {
		_topBanner.XpAnimationFinished -= FinishedTopBannerXpAnimation;
		
		FinishedAnimation();
		
		// Check Level Up
		if (ScoreManager.Instance.HasBeenPromotedThisMission) {
			string[] popupMessage = new string[] {
				"Promoted",
				"CongratsPRomotion"
			};
			
			// Example: a new level index of 3 picks _levelUpPopups[2].
			NotificationsManager.AskForPopup(_levelUpPopups[ScoreManager.GetCurrentLevelInfo().levelIndex - 1], popupMessage);

			bool hasFinishTutoUpgrade = false;			
			// True only when the stored value is found and is itself true; a missing key counts as
			// not finished.
			hasFinishTutoUpgrade = UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict.Global, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) && hasFinishTutoUpgrade;
            // A build whose application type variable equals "premium" in any letter case never
            // gets the level-up promo.
            bool isAmazon = BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type") && BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0;
			if (TutoManager.TutoDeactivated || hasFinishTutoUpgrade) {
                if (!isAmazon)
                {
                    object[] levelUpPopupArguments = new object[] {
                        gameObject,
                        "ToMenuClick",
                        true,
                        string.Empty
                    };
                    NotificationsManager.AskForPopup(_levelUpPromo, levelUpPopupArguments);
                }
			}
		}
		
		// Rate This App
		if (RateThisApp.Instance.IsEnable()) {
			// The rating popup is offered only on these three maps, each checked against the
			// current level.
			if (CheckDisplayRater("Map_03b") || CheckDisplayRater("Map_06a") || CheckDisplayRater("Map_10b")){
				NotificationsManager.AskForPopup(_raterPopup);
			}
		}
	}
	
	/// <summary>
	/// Returns true when the current level is this map and neither lookup succeeds (the per-map
	/// asked flag or the global RateDone), and only after a win. It stores the per-map flag before
	/// returning, so the next lookup finds it.
	/// </summary>
	private bool CheckDisplayRater(string map){
		if(LoadingSceneManager.CurrentLevelName == map){
			bool rateDone = false;
			if(!UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict.Global, "hasAskedRater" + map, out rateDone) && !UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict.Global, "RateDone", out rateDone) && _win){
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Global, "hasAskedRater" + map, true);
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Unlocks the buttons, decides on the share button, and lets Update enable the medal
	/// colliders.
	/// </summary>
	private void FinishedAnimation() {
		EnableButtons(true);
		ActOnShareButton();
		_animationIsFinished = true;
	}
	
	#endregion
	#region private:
	#region Update
	/// <summary>
	/// Medal colliders follow the won flags each frame once the animation is finished, so only
	/// earned medals are clickable.
	/// </summary>
	void Update() {
		if (_animationIsFinished) {
			serviceCrossButton.enabled = _serviceCrossWon;
			serviceStarButton.enabled = _serviceStarWon;
			soldierMedalButton.enabled = _soldierMedalWon;
		}
		
		// Escape and two joystick buttons act as back. While a popup is shown they do nothing;
		// otherwise they go to the menu when the navigation button is visible, or else press the
		// action button.
		if ( Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button6) || Input.GetKeyDown(KeyCode.Joystick1Button1)) {
			if (!NotificationsManager.DisplayingPopup) {
				if (_navigationButton.gameObject.activeInHierarchy) {
					ToMenuClick();
				} else {
					OnActionClick();
				}
			}
		}
	}
	#endregion

	#region private vars
	#region Labels
	private UILabel _bunkerStatusTitleLabel;
	/// <summary>
	/// Each count label carries a TextCounter component; the chain subscribes and unsubscribes its
	/// end events.
	/// </summary>
	private UILabel _bunkerStatusCountLabel;
	private UILabel _enemiesCountLabel;
	private UILabel _scoreCountLabel;
	private UILabel _missionTitle;
	
	private int _bunkerStatusCount = 0;
	private int _enemiesCount = 0;
	private int _scoreCount = 0;
	
	private UILabel _highScoreTitleLabel;
	private UILabel _highScoreCountLabel;
	private UILabel _timeTitleD;
    private UILabel _timeCountD;
    private UILabel _moneyWonBonusLabel;
    private UISprite _goldBonus;
    private UISprite _x2;
	
	/// <summary>
	/// -1 means no high score; Init shows it as "--".
	/// </summary>
	private int _highScoreCount = - 1;
	
	private UILabel _bunkerStatusGoalLabel;
	private int _bunkerStatusGoal = 0;
	private UILabel _enemiesGoalLabel;
	private int _enemiesGoal = 0;
	private UILabel _scoreGoalLabel;
	private int _scoreGoal = 0;
	
	private UILabel _moneyWonLabel;
	private int _moneyWon = 0;
	
	private UILabel _missionDifficulty;
	
	private UIButton _actionButton;
	private UIButton _buyButton;
	private UIButton _navigationButton;
	private UIButton _shareButton;
	
	#endregion
	
	#region Sprites
	private UISprite _scoreBackGround;
	
	private UISprite _serviceCross;
	private UISprite _dollars;
	private UISprite _serviceCrossNo;
	private UISprite _serviceStar;
	private UISprite _serviceStarNo;
	private UISprite _soldierMedal;
	private UISprite _soldierMedalNo;
		
	private UISprite _spriteTitle;
    private UISprite _check;
	#endregion
	
	#region Misc
	#region Color
	[SerializeField] private Color _victoryColor = Color.blue;
	[SerializeField] private Color _defeatColor = Color.red;
	#endregion
	
	/// <summary>
	/// Guards Init so it runs once, whichever of Start or setWinState comes first.
	/// </summary>
	private bool _alreadyInit = false;
	private bool _win = false;
	
	private bool _serviceStarWon = false;
	private bool _serviceCrossWon = false;
	private bool _soldierMedalWon = false;
	
	/// <summary>
	/// Cleared by Init and set by JustWonMedal; each one picks both the counter goal and the
	/// handler that must later be removed.
	/// </summary>
	private bool _justWonServiceStar = false;
	private bool _justWonServiceCross = false;
	private bool _justWonSoldierMedal = false;
    private bool _hasSubscribed = false;
	
	/// <summary>
	/// Set by FinishedAnimation; until then Update leaves the medal colliders alone.
	/// </summary>
	private bool _animationIsFinished = false;
	
	/// <summary>
	/// _retry stops a second reload once the level has started loading; _alreadySeenRetryPopup
	/// limits the retry promo to one showing.
	/// </summary>
	private bool _retry = false;
	private bool _alreadySeenRetryPopup = false;
	
	private TopBannerScreenEvents _topBanner;
	
	private bool _isHighScore;

	private bool _justWonWarGoody;
	private int _wonWarGoodyCollectionIndex;
	private int _wonWarGoodyIndex;
	#endregion
	
	#endregion

	#region delegates
	
	private void OnShareScoreClick() {
		string description = ValbezoLocManager.GetLocalisation("Facebook_ScoreFeed_Caption");
		string missionName = ValbezoLocManager.GetLocalisation(LoadingSceneManager.CurrentLevelName + "_Title");
		
		description = description.Replace("@Score@", _scoreCount.ToString());
		description = description.Replace("@MissionName@", missionName);

        FacebookSystem.Instance.Feed(string.Empty, 
                                     ValbezoLocManager.GetLocalisation("Facebook_ScoreFeed_LinkAddress"), 
                                     ValbezoLocManager.GetLocalisation("Facebook_ScoreFeed_LinkName"), 
                                     description, 
                                     string.Empty, 
                                     ValbezoLocManager.GetLocalisation("Facebook_ScoreFeed_ImageAddress"));
		
		Dictionary<string, string> eventCustomParams = new Dictionary<string, string>();
		eventCustomParams.Add("Category", "HighScore");
		// The played mission is the 1-based position in mapInfos. Example: index 4 becomes "5",
		// and a level not in the table (index -1) becomes "0".
		eventCustomParams.Add("PlayedMission", (Array.FindIndex(StaticGameData.mapInfos, info => info.mapName == LoadingSceneManager.CurrentLevelName) + 1).ToString());
		eventCustomParams.Add("CurrentMission", ScoreManager.CurrentMissionNumber().ToString());
		eventCustomParams.Add("XPLevel", ScoreManager.GetCurrentLevel().ToString());
	}
	
	/// <summary>
	/// On a win it leaves through the tutorial manager when present, or loads MainMenu.
	/// </summary>
	private void OnActionClick() {
		if (_win) {
            if (TutoManager.Instance != null) {
                TutoManager.Instance.ResultScreenAction();
            } else {
                LoadingSceneManager.StartLoadingLevel("MainMenu");    
            }
		} else {
			// On a loss, the first press may open the retry promo, which carries "OnActionClick"
			// as its callback; a later press reloads the current level with the same mission type.
			if (!_retry) {
            bool hasFinishTutoUpgrade = false;
			hasFinishTutoUpgrade = UserSettingsSystem.CurrentSave.GetStoredValue<bool>(EEnvDict.Global, "hasFinishTutoUpgrade", out hasFinishTutoUpgrade) && hasFinishTutoUpgrade;
            bool isAmazon = BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type") && BuildConfigVariables.Instance.GetVariable("valbezo.application.type").ToLower().CompareTo("premium") == 0;
			if (!_alreadySeenRetryPopup && !isAmazon && (TutoManager.TutoDeactivated || hasFinishTutoUpgrade)) {
					object[] retryActionArguments = new object[] {
							gameObject,
							"ToMenuClick",
							false,
							"OnActionClick"
					};
					NotificationsManager.AskForPopup(_retryPromo, retryActionArguments);
					_alreadySeenRetryPopup = true;
				} else {
					MissionVariables.Instance.nextMission = WaveManager.Instance.CurrentMissionType;
					LoadingSceneManager.StartLoadingLevel(LoadingSceneManager.CurrentLevelName);
					_retry = true;
				}
			}
			
		}
		// Settings are saved on every press, whichever branch ran.
		UserSettingsSystem.Instance.Save();
	}
	
	/// <summary>
	/// Same exit as a winning action press: the tutorial manager handles it when present, otherwise
	/// MainMenu is loaded, then settings are saved.
	/// </summary>
	private void ToMenuClick() {
        if (TutoManager.Instance != null) {
            TutoManager.Instance.ResultScreenAction();
        } else {
            LoadingSceneManager.StartLoadingLevel("MainMenu");    
        }
		UserSettingsSystem.Instance.Save();
	}
	
	#endregion
	#endregion
}
