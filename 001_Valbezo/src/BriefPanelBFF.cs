/*
 * Runs a mission briefing panel. Init, called through onSwitchMiddle during a panel switch, sets
 * up the buttons for three cases: a running game, the TutoSecondMission fake brief, or the menu.
 * It then shows earned medals, localized map texts and the easy high score. Tab clicks write
 * MissionVariables.Instance.nextMission and swap the tab visuals, with hard gated on _medalCount,
 * which Init rebuilds through SetAlreadyWonMedal. In the fake brief, PopupArmorPurchase.fakeBrief
 * points back at this panel while the armor is unowned, and HasExitedArmorPurchase re-enables
 * play.
 */
using System;
using UnityEngine;
using Valbezo;

public class BriefPanelBFF : MonoBehaviour
{
	public	AbstractValbezoPopup	medalPopup;
	public	AbstractValbezoPopup	simpleTextPopup;
	public	AbstractValbezoPopup	armorTutoPopup;

	public	UIButton			playButton;
	public	GameObject			surrenderButton;
	public	GameObject			continueButton;
	public	GameObject			easyButton;
	public	GameObject			hardButton;

	public	UILabel				mapTitle;
	public	UILabel				highScoreCount;
	public	UILabel				missionTitle;
	public	UILabel				missionGoal;
	public	UILabel				missionDesc;

    [SerializeField]
    private UIPanel             _armorTutoArrow;

    private int					_medalCount;
    
	private UISprite			_serviceCross;
	private UISprite			_serviceCrossNo;
	private UISprite			_serviceStar;
	private UISprite			_serviceStarNo;
	private UISprite			_soldierMedal;
	private UISprite			_soldierMedalNo;
	
	private bool				_serviceStarWon		= false;
	private bool				_serviceCrossWon	= false;
	private bool				_soldierMedalWon	= false;
	
	/// <summary>
	/// Uses the queued next map once MissionVariables exists and is initialised, otherwise the
	/// level currently loaded; every localisation key, score lookup and map info lookup below is
	/// built from it.
	/// </summary>
	public string LevelName 
	{
		get
		{
			return (MissionVariables.Instance != null && MissionVariables.Instance.Init) ? MissionVariables.Instance.nextMap : LoadingSceneManager.CurrentLevelName;
		}
	}

	/// <summary>
	/// Runs when the panel switch ends; the armor tutorial popup opens only if Init left this panel
	/// registered as fakeBrief, which happens only while the armor item is not owned.
	/// </summary>
	void onSwitchFinished()
	{
        if (IsInFakeBrief && PopupArmorPurchase.fakeBrief == this)
		{
			string[] args = new string[0];
			NotificationsManager.AskForPopup(armorTutoPopup, args);
		}
	}

	void onSwitchMiddle()
	{
		Init();
	}

	/// <summary>
	/// Compares the exact runtime type, so a manager of a class derived from TutoSecondMission does
	/// not count as the fake brief.
	/// </summary>
	private bool IsInFakeBrief
	{
		get {
			return TutoManager.Instance != null
					&& TutoManager.Instance.GetType() == typeof(TutoSecondMission)
					&& ((TutoSecondMission)TutoManager.Instance).DisplayFakeBrief;
		}
	}

	private void Init()
	{
		// Reset before the medal loop below, which adds one per won medal; without it a second
		// Init would count medals twice and could unlock hard.
		_medalCount = 0;
		
		// In a running game the play button reads as continue, and surrender shows only while the
		// mission is unfinished.
		if(ValbezoGame.IsInGame() && !IsInFakeBrief)
		{
			playButton.gameObject.SetActive(true);
			playButton.GetComponentInChildren<UILabel>().text = ValbezoLocManager.GetLocalisation("Menu_Continue");
			surrenderButton.SetActive(!WaveManager.Instance.MissionIsFinished);
            NavigationManager.SetActiveState(_armorTutoArrow.transform, false);
		}
		else if(ValbezoGame.IsInGame() && IsInFakeBrief)
		{
            // Play stays disabled and the arrow visible until the armor item is owned; registering
            // this panel as fakeBrief lets the purchase flow reach it through
            // HasExitedArmorPurchase.
            bool armorIsOwned = Valbezo.Shop.Instance.GetGameItem("ArmorAutoRepairItem").IsOwned;
            NavigationManager.SetActiveState(_armorTutoArrow.transform, !armorIsOwned);
			surrenderButton.SetActive(false);
			playButton.gameObject.SetActive(true);
			missionTitle.text  = ValbezoLocManager.GetLocalisation("Briefing");
			continueButton.SetActive(false);
			playButton.isEnabled = armorIsOwned;
            PopupArmorPurchase.fakeBrief = armorIsOwned ? null : this;
		}
		else
		{
			// Opened from the menu: shows the briefing tutorial overlay when tutorials are due and
			// hides the bottom banner.
			if(TutoManager.ShouldDisplayTutoMap)
			{
				TutoMenuManagerBFF.Instance.DisplayTuto(TutoMenuManagerBFF.ETuto.E_BRIEF);	
			}
			
			surrenderButton.SetActive(false);
			playButton.gameObject.SetActive(true);
			NavigationManager.Instance.AskForBannerChangeState(NavigationManager.EBanner.BottomBanner, false);
            NavigationManager.SetActiveState(_armorTutoArrow.transform, false);
		}
		
		// Caches the medal sprites by object name, won sprites hidden and "No" sprites shown; this
		// must precede the medal loop because SetAlreadyWonMedal writes through these fields. Only
		// Simple-type sprites are matched.
		UISprite[] uiSprites = this.GetComponentsInChildren<UISprite>();
		
		for(int i = 0; i < uiSprites.Length; ++i)
		{
			if(uiSprites[i].type != UIBasicSprite.Type.Simple)
			{
				continue;
			}
			if(uiSprites[i].name.Equals("SlicedSprite_ServiceCross"))
			{
				_serviceCross = uiSprites[i];
				_serviceCross.enabled = false;
			}
			else if(uiSprites[i].name.Equals("SlicedSprite_ServiceCrossNo"))
			{
				_serviceCrossNo = uiSprites[i];
				_serviceCrossNo.enabled = true;
			}
			else if(uiSprites[i].name.Equals("SlicedSprite_ServiceStar"))
			{
				_serviceStar = uiSprites[i];
				_serviceStar.enabled = false;
			}
			else if(uiSprites[i].name.Equals("SlicedSprite_ServiceStarNo"))
			{
				_serviceStarNo = uiSprites[i];
			}
			else if(uiSprites[i].name.Equals("SlicedSprite_SoldierMedal"))
			{
				_soldierMedal = uiSprites[i];
				_soldierMedal.enabled = false;
			}
			else if(uiSprites[i].name.Equals("SlicedSprite_SoldierMedalNo"))
			{
				_soldierMedalNo = uiSprites[i];
				_soldierMedalNo.enabled = true;
			}
		}
		
		// checking each state
		foreach(ScoreManager.EMedal enumMedal in Enum.GetValues(typeof(ScoreManager.EMedal)))
		{
			// EMedal values outside the three medal cases fall to the default branch and change
			// nothing.
			SetAlreadyWonMedal(enumMedal, ScoreManager.HasEarnedMedal(LevelName, enumMedal));
		}
		
		mapTitle.text  = ValbezoLocManager.GetLocalisation(LevelName + "_Title");
		missionDesc.text  = ValbezoLocManager.GetLocalisation(LevelName + "_Desc");
		missionGoal.text  = ValbezoLocManager.GetLocalisation(LevelName + "_Goal");

		// A high score of zero or less shows as "---". The briefing always opens on easy: the easy
		// tab gets the on sprite at depth 121, hard the off sprite at depth 1.
		int highScore = ScoreManager.HighScore(LevelName, WaveManager.EMission.E_MISSION_EASY);
		highScoreCount.text =  highScore <= 0 ? "---" : highScore.ToString();
		MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_EASY;
		
		if(easyButton.GetComponentInChildren<UISprite>() != null)
		{
			easyButton.GetComponentInChildren<UISprite>().spriteName = "BriefingMenu_TabOn";
			easyButton.GetComponentInChildren<UISprite>().depth = 121;
		}
		
		if(hardButton.GetComponentInChildren<UISprite>() != null)
		{
			hardButton.GetComponentInChildren<UISprite>().spriteName = "BriefingMenu_TabOff";
			hardButton.GetComponentInChildren<UISprite>().depth = 1;
		}
		
		StaticGameData.MapInfo mapInfo;
		// An unknown level name is logged and falls back to the first map info entry.
		if (!StaticGameData.mapInfoByMapName.ContainsKey(LevelName))
		{
			ValbezoDebug.LogError("Unknown Level name in brief screen \"" + LevelName + "\"");
			mapInfo = StaticGameData.mapInfos[0];
		}
		else
		{
			mapInfo = StaticGameData.mapInfoByMapName[LevelName];
		}
		
		// Hiding the tabs in a running game keeps the difficulty from changing mid-mission.
		if(ValbezoGame.IsInGame())
		{
			hardButton.gameObject.SetActive(false);
			easyButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Unlocks play and hides the tutorial arrow unconditionally.
	/// </summary>
	public void HasExitedArmorPurchase()
	{
		playButton.isEnabled = true;
        NavigationManager.SetActiveState(_armorTutoArrow.transform, false);
	}
	
	/// <summary>
	/// Keeps each won and not-won sprite pair mutually exclusive; OnHardClick needs the count at 3.
	/// </summary>
	public void SetAlreadyWonMedal(ScoreManager.EMedal medal, bool won)
	{
		switch(medal)
		{
		case ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS:
			if(won)
			{
				_medalCount++;
			}
			_serviceCrossWon = won;
			_serviceCross.enabled = won;
			_serviceCrossNo.enabled = !won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SERVICE_STAR:
			if(won)
			{
				_medalCount++;
			}
			_serviceStarWon = won;
			_serviceStar.enabled = won;
			_serviceStarNo.enabled = !won;
			break;
		case ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL:
			if(won)
			{
				_medalCount++;
			}
			_soldierMedalWon = won;
			_soldierMedal.enabled = won;
			_soldierMedalNo.enabled = !won;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Swaps sprite names and depths between the two tab sprites; since Init leaves one on and one
	/// off, each swap flips which looks selected. The click handlers return early on the
	/// already-selected mission so the visuals stay in step.
	/// </summary>
	private void SwitchTab()
	{
		string easySprite = easyButton.GetComponentInChildren<UISprite>().spriteName;
		int easyDepth = easyButton.GetComponentInChildren<UISprite>().depth;
		
		easyButton.GetComponentInChildren<UISprite>().spriteName = hardButton.GetComponentInChildren<UISprite>().spriteName;
		easyButton.GetComponentInChildren<UISprite>().depth = hardButton.GetComponentInChildren<UISprite>().depth;
		
		hardButton.GetComponentInChildren<UISprite>().spriteName = easySprite;
		hardButton.GetComponentInChildren<UISprite>().depth = easyDepth;
	}

	public void OnEasyClick()
	{
		if(MissionVariables.Instance.nextMission == WaveManager.EMission.E_MISSION_EASY)
		{
			return;
		}
		
		int highScore = ScoreManager.HighScore(LevelName, WaveManager.EMission.E_MISSION_EASY);
		highScoreCount.text =  highScore <= 0 ? "---" : highScore.ToString();
		MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_EASY;
		
		SwitchTab();
	}
	
	public void OnHardClick()
	{
		// Hard needs all three medals on this level; otherwise a requirements popup opens unless
		// another popup is already displayed.
		if(_medalCount < 3)
		{
			if(!NotificationsManager.DisplayingPopup)
			{
				string[] args = {"HardRequirementsPopup_Title", "HardRequirementsPopup_Desc"};
				
				NotificationsManager.AskForPopup(simpleTextPopup, args);
			}
			
			return;
		}
		
		if(MissionVariables.Instance.nextMission == WaveManager.EMission.E_MISSION_HARD)
		{
			return;
		}
		
		int highScore = ScoreManager.HighScore(LevelName, WaveManager.EMission.E_MISSION_HARD);
		highScoreCount.text =  highScore <= 0 ? "---" : highScore.ToString();
		MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
		SwitchTab();
	}
	
	public void OnServiceCrossClick()
	{
		// Arguments: title key, description key, medal enum name, earned as "True" or "False", and
		// the medal's amount from the map info. LevelName must be a key of mapInfoByMapName, as
		// there is no fallback here.
		string[] args = {	"MedalEnemies_Title",
							"MedalEnemies_Description",
							ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS.ToString(),
							ScoreManager.HasEarnedMedal(LevelName, ScoreManager.EMedal.E_MEDAL_SERVICE_CROSS).ToString(),
							StaticGameData.mapInfoByMapName[LevelName].serviceCrossAmount.ToString()
						};
		
		NotificationsManager.AskForPopup(medalPopup, args);
	}

	public void OnServiceStarClick()
	{
		string[] args = {	"MedalScore_Title",
							"MedalScore_Description",
							ScoreManager.EMedal.E_MEDAL_SERVICE_STAR.ToString(),
							ScoreManager.HasEarnedMedal(LevelName, ScoreManager.EMedal.E_MEDAL_SERVICE_STAR).ToString(),
							StaticGameData.mapInfoByMapName[LevelName].serviceStarAmount.ToString()
						};
		
		NotificationsManager.AskForPopup(medalPopup, args);
	}

	public void OnSoldierMedalClick()
	{
		// Names containing "Endless" or "endless" get the survival wording.
		bool endless = LevelName.Contains("Endless") || LevelName.Contains("endless");
		string[] args = {	"MedalBunker_Title",
							endless ? "MedalBunker_Description_Survival" : "ArmorMedalBunker_Description",
							ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL.ToString(),
							ScoreManager.HasEarnedMedal(LevelName, ScoreManager.EMedal.E_MEDAL_SOLDIER_MEDAL).ToString(),
							StaticGameData.mapInfoByMapName[LevelName].soldierMedalAmount.ToString()
						};
		
		NotificationsManager.AskForPopup(medalPopup, args);
	}

	/// <summary>
	/// In a running game or the fake brief the panel is switched out, from the top or the right,
	/// without loading; otherwise LevelName is loaded, hiding the briefing tutorial first when
	/// shown.
	/// </summary>
	public void onStartGame()
	{
		if(ValbezoGame.IsInGame())
		{
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.FromTop);
		}
		else if (IsInFakeBrief)
		{
			NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), null, ETransitionType.FromRight);
		}
		else if(TutoManager.ShouldDisplayTutoMap)
		{
			TutoMenuManagerBFF.Instance.HideTuto(TutoMenuManagerBFF.ETuto.E_BRIEF);
			LoadingSceneManager.StartLoadingLevel(LevelName);
		}
		else
		{
			LoadingSceneManager.StartLoadingLevel(LevelName);
		}
	}

    private void OnBackClick()
    {
        if (TutoManager.ShouldDisplayTutoMap)
        {
            TutoMenuManagerBFF.Instance.HideTuto(TutoMenuManagerBFF.ETuto.E_BRIEF);
        }
    }
}
