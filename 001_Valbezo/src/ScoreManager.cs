/*
 * Tracks one mission's score, kill streak, score multiplier, crate money and kill counts, then
 * turns them into saved progress when the mission ends. Scene and gameplay events come in through
 * handlers subscribed in Awake: each scoring death adds points at the current multiplier and
 * extends a kill streak, and two GameplayTimers advanced in Update decide how long the streak and
 * the raised multiplier last. When WaveManager reports the end, EndMission writes best times, high
 * scores, bonus money, XP, lifetime totals and medals to the current save in a fixed order, then
 * saves. The static members read and write the same save store, so menus can query progress with
 * no live instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ScoreManager : MonoBehaviour
{
    /// <summary>
    /// Raised from UpdateCurrentMultiplier only when the multiplier value actually changes, with
    /// the old and new values.
    /// </summary>
    public event MultiplierHasChanged						MultiplierHasChangedEvent;
    public event PointsHaveBeenEarned						PointsHaveBeenEarnedEvent;
    public event DollarsHaveBeenEarned						DollarsHaveBeenEarnedEvent;
    /// <summary>
    /// Raised with a localization id when the kill streak exactly reaches a threshold listed in
    /// killStreakMentions.
    /// </summary>
    public event killStreakMentionHaveBeenEarned			killStreakMentionHaveBeenEarnedEvent;

	/// <summary>
	/// Counts Character deaths, not scoring Hittable deaths; it feeds the service cross medal and
	/// the lifetime enemy total.
	/// </summary>
	private int												_nbKilledThisMission 					= 0;
	/// <summary>
	/// Sum of each scoring kill's points times the multiplier at that kill; EndMission doubles it
	/// on victory before anything else reads it.
	/// </summary>
	private int												_nbPoints 								= 0;
	private int 											_nbUsedContinues 						= 0;
	private bool 											_missionHasBeenSurrendered 				= false;
	
	/// <summary>
	/// Holds int.MinValue until CheckHighScore runs; afterwards it is either the stored best or
	/// this mission's score when that score is a new best.
	/// </summary>
	private int 											_highScoreInThisMission					= int.MinValue;
	private bool 											_isHighScore							= false;

	/// <summary>
	/// Crate dollars picked up this mission; they are given to the player at pickup and again at
	/// the end when the coin doubler is owned.
	/// </summary>
	private int												_nbDollarsInCrate						= 0;
	/// <summary>
	/// Added to, never reset, in GiveMoneyInBonus: bonus dollars plus crate dollars.
	/// </summary>
	private int												_nbAllBonus								= 0;
	private int 											_nbBonusDollars							= 0;

	private int												_nbXpEarned 							= 0;
	/// <summary>
	/// Level snapshot taken at the end of the mission, before any XP is given, so screens can
	/// compare it with the level after.
	/// </summary>
	private LevelInfo										_previousLevelInfo;
	
	public LevelInfo PreviousLevelInfo { get { return _previousLevelInfo; } set { _previousLevelInfo = value; } }


	/// <summary>
	/// Starts at 1 and is recomputed by UpdateCurrentMultiplier from the kill streak length.
	/// </summary>
	private int												_currentMultiplicator					= 1;
	
	private int												_currentKillStreak						= 0;
	
	/// <summary>
	/// Restarted by every scoring kill; when it runs out the streak resets and the multiplier timer
	/// starts.
	/// </summary>
	[SerializeField] private GameplayTimer					killStreakTimer							= new GameplayTimer();
	/// <summary>
	/// Keeps a raised multiplier alive after a streak ends; when it finishes the multiplier is
	/// recomputed.
	/// </summary>
	[SerializeField] private GameplayTimer					multiplierTimer							= new GameplayTimer();

	/// <summary>
	/// Entry 0 plays on reaching x2, entry 1 on x3, and so on; multipliers past the array length
	/// play nothing.
	/// </summary>
	[SerializeField] private AudioClip[]					_multipliersSounds						= new AudioClip[0];


	
	private float 											_missionTime;
	public float MissionTime { get { return _missionTime; } }

	public int NbPoints { get { return _nbPoints; } }
	public int NbAllBonus { get { return _nbAllBonus; } }

	/// <summary>
	/// These end-of-mission getters only log an error when read too early, and still return
	/// whatever value the field holds.
	/// </summary>
	public int HighScoreForThisMission { get { LogIfMissionHasNotEnded("HighScoreForThisMission"); return _highScoreInThisMission; } }

	public bool IsHighScore { get { LogIfMissionHasNotEnded("IsHighScore"); return _isHighScore; } }

	public int NbDollarsEarnedThisMission { get { return _nbDollarsInCrate; } }
	public int NbBonusDollarsEarnedThisMission { get { LogIfMissionHasNotEnded("NbBonusDollarsEarnedThisMission"); return _nbBonusDollars; } }

	public int NbKilledThisMission { get { return _nbKilledThisMission; } }

	/// <summary>
	/// Whether the medal is stored as earned on this level, either from before or from this
	/// mission; refreshed by CheckMedals.
	/// </summary>
	private bool											_hasEarnedServiceCross					= false;
	private bool											_hasEarnedServiceStar					= false;
	private bool											_hasEarnedSoldierMedal					= false;

	/// <summary>
	/// True only when CheckMedals awarded the medal during this mission's end.
	/// </summary>
	private bool											_hasJustEarnedServiceCross				= false;
	private bool											_hasJustEarnedServiceStar				= false;
	private bool											_hasJustEarnedSoldierMedal				= false;

	/// <summary>
	/// Set at the start of EndMission; LogIfMissionHasNotEnded checks it.
	/// </summary>
	private bool											_hasProcessEndMission					= false;

	/// <summary>
	/// Any value outside the three known medals reads as not earned.
	/// </summary>
	public bool IsMedalEarned(EMedal eMedal)
	{
		LogIfMissionHasNotEnded("IsMedalEarned");
		switch (eMedal)
		{
			case EMedal.E_MEDAL_SERVICE_CROSS:
				return _hasEarnedServiceCross;
			case EMedal.E_MEDAL_SERVICE_STAR:
				return _hasEarnedServiceStar;
			case EMedal.E_MEDAL_SOLDIER_MEDAL:
				return _hasEarnedSoldierMedal;
			default:
				return false;
				
		}
	}

	public bool IsMedalEarnedThisMission(EMedal eMedal)
	{
		LogIfMissionHasNotEnded("IsMedalEarnedThisMission");
		switch (eMedal)
		{
			case EMedal.E_MEDAL_SERVICE_CROSS:
				return _hasJustEarnedServiceCross;
			case EMedal.E_MEDAL_SERVICE_STAR:
				return _hasJustEarnedServiceStar;
			case EMedal.E_MEDAL_SOLDIER_MEDAL:
				return _hasJustEarnedSoldierMedal;
			default:
				return false;
				
		}
	}

	private bool 											_hasBeenPromotedThisMission				= false;
	public bool HasBeenPromotedThisMission { get { LogIfMissionHasNotEnded("HasBeenPromotedThisMission"); return _hasBeenPromotedThisMission; } }

	public int CurrentMultiplier { get { return _currentMultiplicator; } }
	/// <summary>
	/// Share of the kill streak window still left, for a gauge: 0 while the multiplier is in its
	/// lingering phase or when no streak runs, otherwise 1 minus the kill streak timer's ratio.
	/// </summary>
	public float KillStreakRatio
	{
		get
		{
			if (multiplierTimer.inTimer)
				return 0.0f;
			else if (killStreakTimer.inTimer)
				return 1.0f - killStreakTimer.timerRatio;
			else
				return 0.0f ;
		}
	}

	/// <summary>
	/// Full while a streak keeps the multiplier up, 1 minus the multiplier timer's ratio while it
	/// lingers, and 0 whenever the multiplier is 1.
	/// </summary>
	public float MultiplierRatio
	{
		get
		{
			if (multiplierTimer.inTimer && _currentMultiplicator > 1)
				return 1.0f - multiplierTimer.timerRatio;
			else if (killStreakTimer.inTimer && _currentMultiplicator > 1)
				return 1.0f;
			else
				return 0.0f ;
		}
	}

	public int NbXpEarned { get { LogIfMissionHasNotEnded("NbXpEarned"); return _nbXpEarned; } }

    /// <summary>
    /// When false, UpdateCurrentMultiplier leaves the multiplier and its sounds and events
    /// untouched.
    /// </summary>
    private bool useMultiplier = true;

	[Serializable]
	private class KillStreakMention
	{
		public int killStreakThreshold;
		public string localizationId						= "locId";
	}

    /// <summary>
    /// Read in list order by MultiplierFromKillStreak; each leading entry the streak has reached
    /// adds one to the multiplier.
    /// </summary>
    [SerializeField] private List<int>                      killStreakThresholds                             		= new List<int>();
    [SerializeField] private List<KillStreakMention>        killStreakMentions                                      = new List<KillStreakMention>();
	/// <summary>
	/// Built in Awake from killStreakMentions so each kill can look its streak count up directly.
	/// </summary>
	private Dictionary<int, string>							killStreakMentionsByThreshold							= new Dictionary<int, string>();
    
    private bool                                            _hasEarnedWarGoodyInThisMission;
    /// <summary>
    /// Both indices stay -1 until a war goody is earned in this mission.
    /// </summary>
    private int                                             _warGoodyCollectionIndex                                = -1;
	private int                                             _warGoodyIndex                                          = -1;
	public bool HasEarnedWarGoodyInThisMission {
		get {
			return _hasEarnedWarGoodyInThisMission;
		}
	}
	public int WonWarGoodyCollectionIndex {
		get {
			return _warGoodyCollectionIndex;
		}
	}
	public int WonWarGoodyIndex {
		get {
			return _warGoodyIndex;
		}
	}
	
    #region storedData
    
    /// <summary>
    /// Reads the persisted medal flag for any level, with no instance needed.
    /// </summary>
    public static bool HasEarnedMedal(string levelName, EMedal eMedal)
    {
        return HasAlreadyEarnedMedal(levelName, eMedal);
    }

    /// <summary>
    /// Tutorial results share the easy key, so asking for the tutorial returns the easy score; -1
    /// means no score is stored.
    /// </summary>
    public static int HighScore(string levelName, WaveManager.EMission eMission)
    {   
        int highScore       = 0;
        
        // The stored key is the level name followed by the enum value's name, the same pattern
        // EndMission writes.
        eMission            = eMission == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : eMission;
        
        string key          = levelName + eMission + "HighScore";
        
        if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, out highScore))
        {
            highScore       = -1;
        }               

        return highScore;
    }

    /// <summary>
    /// True only when the flag exists and is set; the tutorial again maps to easy.
    /// </summary>
    public static bool MissionIsWon(string levelName, WaveManager.EMission eMission)
    {
        bool victory;

        eMission            = eMission == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : eMission;

        string key          = levelName + eMission;
        
        return Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, out victory) && victory;
    }
    
    /// <summary>
    /// Lifetime totals written by SaveTotalScore at each mission end.
    /// </summary>
    public static float TotalTimePlayed
    {
        get
        {
            float           totalTime;
            
            Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalTimePlayed", out totalTime);
            
            return totalTime;
        }
    }
    
    public static int TotalScore
    {
        get
        {
            int             totalScore;
            
            Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalScore", out totalScore);
            
            return totalScore;
        }
    }
    
    public static int TotalEnemiesKilled
    {
        get
        {
            int             enemiesKilled;
            
            Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalEnemiesKilled", out enemiesKilled);
            
            return enemiesKilled;
        }
    }
    
    #endregion
    
    #region singleton implementation
    
	private bool _registeredOnExitScene = false;

    /// <summary>
    /// If the scene exit event never fired, the handlers are removed here so static events do not
    /// keep calling a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
		if (_registeredOnExitScene)
			OnStartExitScene();

		_accessor.DismissAccessor();
		_accessor = null;
    }

	private static InGameScene.InGameSceneAccessor _accessor = null;
    /// <summary>
    /// Resolves through the in-game scene accessor rather than a static field, and is null before
    /// Awake or after OnDestroy.
    /// </summary>
    public static ScoreManager Instance { get { return _accessor == null ? null : _accessor.InGameSceneInstance.ScoreManagerInstance; } }
    
    /// <summary>
    /// Registers itself with the in-game scene so Instance resolves, then hooks every gameplay
    /// event it scores from.
    /// </summary>
    private void Awake()
    {
		_accessor = InGameScene.GetInGameSceneAccessor();

        _accessor.InGameSceneInstance.ScoreManagerInstance = this;


		// Dictionary.Add throws on a repeated key, so two mentions with the same threshold stop
		// Awake here.
		foreach(KillStreakMention killStreakMention in killStreakMentions)
		{
			killStreakMentionsByThreshold.Add(killStreakMention.killStreakThreshold, killStreakMention.localizationId);
		}

        Hittable.onHittableDiedGlobalEvent              += SomethingHasDied;
        killStreakTimer.timerEndedEvent                 += KillStreakTimerHasEnded;
        multiplierTimer.timerEndedEvent                 += MultiplierTimerHasEnded;
        Crate.RewardHasBeenEarnedEvent                  += EarnDollars;
        
        WaveManager.MissionHasReallyFinishedEarlyEvent  += EndMission;
        WaveManager.ContinueHasBeenUsedEvent            += ContinueHasBeenUsed;
        WaveManager.MissionHasBeenSurrendered           += MissionHasBeenSurrendered;

		Character.SomethingHappenToAnyCharacter 		+= HandleCharacterSomethingHappenToAnyCharacter;
        
        WarGoodiesManager.WarGoodyHasBeenEarned         += HandleWarGoodyHasBeenEarned;

		WaveManager.SceneIsReadyEvent					+= HandleSceneIsReady;

		InGameScene.StartExitInGameSceneEvent			+= OnStartExitScene;
		
		// Lets OnDestroy know the handlers are still attached.
		_registeredOnExitScene = true;


        // Both timers start idle, so the mission begins with no streak and a multiplier of 1.
        multiplierTimer.Stop();
        killStreakTimer.Stop();
    }

    /// <summary>
    /// Only the most recent goody of the mission is kept.
    /// </summary>
    private void HandleWarGoodyHasBeenEarned(int collectionIndex, int warGoodyIndex)
    {
        _hasEarnedWarGoodyInThisMission     = true;
        _warGoodyCollectionIndex            = collectionIndex;
        _warGoodyIndex                      = warGoodyIndex;
    }

	/// <summary>
	/// Mission time restarts once the scene is ready; the handler removes itself so later ready
	/// events do not reset it.
	/// </summary>
	private void HandleSceneIsReady()
	{
		_missionTime						= 0.0f;

		WaveManager.SceneIsReadyEvent		-= HandleSceneIsReady;
	}

	/// <summary>
	/// Only DEATH events count: a per-character-type lifetime counter keyed "total" + type +
	/// "Killed" is incremented, starting at 1 when absent, along with the mission kill count.
	/// </summary>
	private void HandleCharacterSomethingHappenToAnyCharacter(GameObject character, Character.ECharacterEventType eEventType)
    {
		if (eEventType == Character.ECharacterEventType.DEATH)
		{
			Character characterComponent				= character.GetComponent<Character>();
			
			int characterTypeKilled;

			string key              = "total" + characterComponent.characterType.ToString() + "Killed";

			if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, out characterTypeKilled))
			{
				Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, characterTypeKilled + 1);
			}
			else
			{
				Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, 1);
			}

			++_nbKilledThisMission;
		}
    }

	/// <summary>
	/// Undoes the subscriptions made in Awake and clears the flag so OnDestroy does not repeat the
	/// work.
	/// </summary>
	void OnStartExitScene()
	{
		
        Hittable.onHittableDiedGlobalEvent              -= SomethingHasDied;
        killStreakTimer.timerEndedEvent                 -= KillStreakTimerHasEnded;
        multiplierTimer.timerEndedEvent                 -= MultiplierTimerHasEnded;
        Crate.RewardHasBeenEarnedEvent                  -= EarnDollars;
		
        WaveManager.MissionHasReallyFinishedEarlyEvent  
			-= EndMission;
        WaveManager.ContinueHasBeenUsedEvent           
			-= ContinueHasBeenUsed;
        WaveManager.MissionHasBeenSurrendered    
			-= MissionHasBeenSurrendered;

		InGameScene.StartExitInGameSceneEvent			-= OnStartExitScene;

		_registeredOnExitScene = false;

		Character.SomethingHappenToAnyCharacter			-= HandleCharacterSomethingHappenToAnyCharacter;

        WarGoodiesManager.WarGoodyHasBeenEarned         -= HandleWarGoodyHasBeenEarned;
	}
	
	/// <summary>
	/// Timers only advance while unpaused, so a pause freezes the streak and multiplier windows;
	/// mission time also stops once WaveManager reports the mission finished.
	/// </summary>
	private void Update()
	{
		if ( !InGameScene.Paused)
		{
			killStreakTimer.Update();
			multiplierTimer.Update();

			if (!WaveManager.Instance.MissionIsFinished)
				 _missionTime += Time.deltaTime;
		}
	}

    /// <summary>
    /// Crates raise this for every reward type; only dollar rewards are paid and reported here.
    /// </summary>
    private void EarnDollars(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.DOLLAR)
        {
			GiveMoneyInCrates(amount);			
            
            if (DollarsHaveBeenEarnedEvent != null)
			{
                DollarsHaveBeenEarnedEvent(amount, sender);
			}
        }
    }

	/// <summary>
	/// The money is given at once and also added to the lifetime crate total kept under
	/// "MoneyEarnsInCrates", which starts at 0 when missing.
	/// </summary>
	private void GiveMoneyInCrates(int amount)
	{
		Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(amount);

		_nbDollarsInCrate													+= amount;

		int totalFromCrates;

		if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "MoneyEarnsInCrates", out totalFromCrates) )
		{
			totalFromCrates													= 0;
		}
		
		Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "MoneyEarnsInCrates", totalFromCrates + amount);
	}

    private void ContinueHasBeenUsed()
    {
        ++_nbUsedContinues;
    }
    
    private void MissionHasBeenSurrendered()
    {
        _missionHasBeenSurrendered                      = true;
    }
        
    /// <summary>
    /// Settles the mission when WaveManager reports it over: the score is doubled on victory first,
    /// because the high score, bonus money, XP, lifetime totals and medals below all read
    /// _nbPoints.
    /// </summary>
    private void EndMission(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
		int additionalXp												= 0;

        _hasProcessEndMission											= true;
        // Flags for analytics whether this difficulty is won for the first time.
        bool firstTime													= false;
        string levelName												= LoadingSceneManager.CurrentLevelName;
        
        if (bVictory)
        {
           _nbPoints													*= 2; // Survival Bonus
           
          	WaveManager.EMission eMission								= missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY 
																										: missionDescription.missionType;
            
            bool victoryWithThisDifficulty;
            
            // Must be read before the victory flag is written below, or a first win would look
            // like a repeat.
            if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, levelName + eMission, out victoryWithThisDifficulty) || !victoryWithThisDifficulty)
            {
                firstTime												= true;
            }
            else
            {
                firstTime												= false;
            }
			
			bool victoryWithEasyDifficulty;

			// Bonus XP for a first win is granted when the easy flag is not yet set, so a first
			// hard win before any easy win also earns it.
			if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, levelName + WaveManager.EMission.E_MISSION_EASY, out victoryWithEasyDifficulty) || !victoryWithEasyDifficulty)
			{
				additionalXp =	StaticGameData.mapInfoByMapName[levelName].additionalXpAtFirstWin;
			}

            // Written before the hard count below so the current map is included in it.
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, levelName + eMission, true);

			// Counts maps whose hard flag is set; reaching StaticGameData.achievement12number
			// unlocks the achievement.
			if (eMission == WaveManager.EMission.E_MISSION_HARD)
			{
                int counter                     = 0;

                foreach (StaticGameData.MapInfo mapInfo in StaticGameData.mapInfos)
				{
                    string hardKey              = mapInfo.mapName + WaveManager.EMission.E_MISSION_HARD;
                    bool victoryWith            = false;
                    if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, hardKey, out victoryWith) && victoryWith)
                    {
                        ++counter;
                    }
				}

				if (counter >= StaticGameData.achievement12number)
				{
					Valbezo.UserGameCenterBFF.Instance.UnlockAchievements(Valbezo.EAchievementsBFF.E_ACHIEVEMENT_12);			
				}
			}
            
        }

        CheckTimes(levelName, missionDescription);
        CheckHighScore(levelName, missionDescription);
        
        // Gives the end bonus money; its return value is the unscaled bonus, added to the crate
        // dollars for analytics.
        int crateBonus                                          = GiveMoneyInBonus(_nbPoints, missionDescription.missionType);
        
        // Position of the level in StaticGameData.mapInfos, or -1 when no map has this name.
        int levelIndex                                          = Array.FindIndex(StaticGameData.mapInfos, (mapInfo) =>
                                                                                 {
                                                                                     return mapInfo.mapName.Equals(levelName);
                                                                                 }
                                                                                 );
        FlurryMissionEvents(missionDescription.missionType == WaveManager.EMission.E_MISSION_HARD, crateBonus + NbDollarsEarnedThisMission, NbPoints, _nbUsedContinues, 
                            bVictory, _missionHasBeenSurrendered, firstTime, levelIndex);
		
        // A defeat earns no XP and no promotion, but still records the level snapshot for the
        // result screen.
        if (!bVictory)
        {
            _nbXpEarned                                         = 0;
            _hasBeenPromotedThisMission                         = false;
            _previousLevelInfo									= GetCurrentLevelInfo();
        }
        else
        {
            ProcessXp(missionDescription.missionType, additionalXp);
        }

        SaveTotalScore();
        CheckMedals(bVictory, levelName, missionDescription);
    
        // Everything above only changed the in-memory save; this call writes it.
        Valbezo.UserSettingsSystem.Instance.Save();


		if (missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO && levelName.Equals(StaticGameData.mapInfos[0].mapName))
		{
			Valbezo.WinRTLiveTilesManagerBFF.Instance.UpdateTiles();
		}
    }

    /// <summary>
    /// Keeps the longest mission time as "BestTime", since any time above the stored one replaces
    /// it (0 when none is stored), and increments "TimesPlayed"; both keys use the tutorial-to-easy
    /// mapping.
    /// </summary>
    private void CheckTimes(string levelName, WaveManager.MissionDescription missionDescription)
    {
        string key                                              = levelName + (missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : missionDescription.missionType).ToString();

        string bestTimeKey                                      = key + "BestTime";
        float bestTime;

        if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, bestTimeKey, out bestTime))
        {
            bestTime                                            = 0.0f;
        }

        if (_missionTime > bestTime)
        {
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, bestTimeKey, _missionTime);
        }
        
        string timesPlayedKey                                   = key + "TimesPlayed";
        
        int timesPlayed;
        
        if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, timesPlayedKey, out timesPlayed))
        {
            timesPlayed                                         = 0;
        }

        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, timesPlayedKey, timesPlayed + 1);
    }

    /// <summary>
    /// Compares this score with the stored best for the level and difficulty; on a new best it
    /// stores it and adds the improvement to a running per-mode total that is submitted to a
    /// leaderboard.
    /// </summary>
    private void CheckHighScore(string levelName, WaveManager.MissionDescription missionDescription)
    {
        string key                                              = levelName + (missionDescription.missionType == WaveManager.EMission.E_MISSION_TUTO ? WaveManager.EMission.E_MISSION_EASY : missionDescription.missionType).ToString();
        
        string highScoreKey                                     = key + "HighScore";
        int newHighScore                                        = 0;

        
        // Loads the stored best straight into the field, so when the score is not a new best the
        // end screen shows the stored value.
        bool foundAValue                                        = Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, highScoreKey, out _highScoreInThisMission);                      


        if (!foundAValue || _nbPoints > _highScoreInThisMission)
        {
            _isHighScore                                        = true;
            
            // Only the gain is added to the mode total: stored 800, new 1000 gives 200; with no
            // stored score the whole 1000 counts.
            newHighScore                                        = foundAValue ? _nbPoints - _highScoreInThisMission : _nbPoints;
            
            _highScoreInThisMission                             = _nbPoints;
            
            Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, highScoreKey, _nbPoints);
            
			Valbezo.ELeaderboardsBFF leaderboard;
            string totalHighScoreForDifficultyKey;
            // Level names containing "Endless" or "endless" go to the survival total and
            // leaderboard whatever the difficulty.
            if (levelName.Contains("Endless") || levelName.Contains("endless"))
            {
				totalHighScoreForDifficultyKey					= "HighScoreSurvival";
				leaderboard										= Valbezo.ELeaderboardsBFF.E_LEADERBOARD_SURVIVAL;
            }
            else
				switch (missionDescription.missionType)
				{
					case WaveManager.EMission.E_MISSION_EASY:
					case WaveManager.EMission.E_MISSION_TUTO:
						totalHighScoreForDifficultyKey  		= "HighScoreCampaignEasy";
						leaderboard								= Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_EASY;
						break;
					case WaveManager.EMission.E_MISSION_HARD:
						totalHighScoreForDifficultyKey			= "HighScoreCampaignHard";
						leaderboard								= Valbezo.ELeaderboardsBFF.E_LEADERBOARD_CAMPAIGN_HARD;
						break;
					default:
						// An unknown mission type returns after the level's high score is already
						// stored, so no mode total or leaderboard is updated.
						ValbezoDebug.LogError("Unknown mission type...");
						return;
				}
            
            int totalHighScore;
            
			if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, totalHighScoreForDifficultyKey, out totalHighScore))
			{
				totalHighScore									= 0;
			}

			Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, totalHighScoreForDifficultyKey, totalHighScore + newHighScore);

			Valbezo.UserGameCenter.Instance.SubmitRanking(leaderboard.ToString(), totalHighScore + newHighScore, null);

        }
    }

    /// <summary>
    /// Adds this mission's time, score and Character kills to the lifetime counters; a missing
    /// counter is read through GetStoredValue's out value before adding.
    /// </summary>
    private void SaveTotalScore()
    {
        float totalTime                                         = 0.0f;
        Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalTimePlayed", out totalTime);
        totalTime                                               += _missionTime;
        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalTimePlayed", totalTime);
        
        int totalScore                                          = 0;
        Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalScore", out totalScore);
        totalScore                                              += _nbPoints;
        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalScore", totalScore);
        
        int enemiesKilled                                       = 0;
        Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalEnemiesKilled", out enemiesKilled);
        enemiesKilled                                           += _nbKilledThisMission;
        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "TotalEnemiesKilled", enemiesKilled);
    }

    /// <summary>
    /// Reloads each medal flag from the save, then awards a missing one when its threshold from the
    /// map data is met; the service cross and star can be earned on a defeat too.
    /// </summary>
    private void CheckMedals(bool bVictory, string levelName, WaveManager.MissionDescription missionDescription)
    {
        _hasEarnedServiceCross                                  = HasAlreadyEarnedMedal(levelName, EMedal.E_MEDAL_SERVICE_CROSS);
        _hasEarnedServiceStar                                   = HasAlreadyEarnedMedal(levelName, EMedal.E_MEDAL_SERVICE_STAR);
        _hasEarnedSoldierMedal                                  = HasAlreadyEarnedMedal(levelName, EMedal.E_MEDAL_SOLDIER_MEDAL);

        _hasJustEarnedServiceCross                              = false;
        if (!_hasEarnedServiceCross && _nbKilledThisMission >= StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].serviceCrossAmount)
        {
            _hasJustEarnedServiceCross                          = true;
            _hasEarnedServiceCross                              = true;
            GiveMedal(levelName, EMedal.E_MEDAL_SERVICE_CROSS);
        }

        _hasJustEarnedServiceStar                               = false;
        if (!_hasEarnedServiceStar && _nbPoints >= StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].serviceStarAmount)
        {
            _hasJustEarnedServiceStar                           = true;
            _hasEarnedServiceStar                               = true;
            GiveMedal(levelName, EMedal.E_MEDAL_SERVICE_STAR);
        }

        _hasJustEarnedSoldierMedal                              = false;
        // The bunker properties are fetched before the level kind is known, even though only the
        // non-endless branch reads them.
        if (!_hasEarnedSoldierMedal)
        {
            HittableProperties bunkerProperties                 = Bunker.Instance.shieldPointProperties;

            if (levelName.Contains("Endless") || levelName.Contains("endless"))
            {
                // Endless levels compare minutes survived: 330 s is 5.5 minutes, which meets a
                // threshold of 5.
                if (_missionTime / 60.0f >= StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].soldierMedalAmount)
                {
                    _hasJustEarnedSoldierMedal                  = true;
                    _hasEarnedSoldierMedal                      = true;
                    GiveMedal(levelName, EMedal.E_MEDAL_SOLDIER_MEDAL);
                }
            }
            else
            {
                // Other levels need a victory and the bunker's hit point ratio as a percent: a
                // ratio of 0.8 becomes 80.
                if (bVictory && bunkerProperties.HitPointRatio * 100.0f >= StaticGameData.mapInfoByMapName[LoadingSceneManager.CurrentLevelName].soldierMedalAmount)
                {
                    _hasJustEarnedSoldierMedal                  = true;
                    _hasEarnedSoldierMedal                      = true;
                    GiveMedal(levelName, EMedal.E_MEDAL_SOLDIER_MEDAL);
                }
            }
        }
    }

    /// <summary>
    /// Converts the score into bonus dollars with the difficulty's factor, rounding down: 1000
    /// points at 0.05 gives 50.
    /// </summary>
    private int GiveMoneyInBonus(int nbPoints, WaveManager.EMission eMission)
    {
		int multiplier																= 1;

		if (Valbezo.Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned)
		{
			multiplier																= 2;
		}

		// With the coin doubler owned, the crate dollars already paid at pickup are paid once
		// more, and the bonus below is paid twice.
		if (multiplier == 2)
		{
			Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(_nbDollarsInCrate);
		}

		float bonusFactor															= eMission == WaveManager.EMission.E_MISSION_HARD ? StaticGameData.scoreToDollarBonusFactorHard
																													: StaticGameData.scoreToDollarBonusFactorEasy;

		_nbBonusDollars                                                             = Mathf.FloorToInt(nbPoints * bonusFactor);

		if (multiplier == 2)
		{
			Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(_nbBonusDollars);
		}
        
		Valbezo.Shop.Instance.GetGameItem(Valbezo.Shop.Instance.MoneyName).Give(_nbBonusDollars);

        int bonus;

		if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "MoneyEarnsInBonus", out bonus) )
        {
            bonus                                                                   = 0;
        }
        
		_nbAllBonus                                                                 += _nbBonusDollars + _nbDollarsInCrate;

		// The lifetime bonus total counts the doubled amount, while the method returns the single
		// bonus.
		Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "MoneyEarnsInBonus", bonus + _nbBonusDollars * multiplier);

		return _nbBonusDollars;
    }

    /// <summary>
    /// Gives XP of the score times the difficulty factor, rounded down, plus any first-win XP, and
    /// flags a promotion when the level index rose.
    /// </summary>
    private void ProcessXp(WaveManager.EMission missionType, int additionalXp)
    {
			_previousLevelInfo											= GetCurrentLevelInfo();
            
            float scoreBonus                                            = missionType == WaveManager.EMission.E_MISSION_HARD ? StaticGameData.scoreToXpFactorHard : StaticGameData.scoreToXpFactorEasy;
            
            _nbXpEarned                                                 = Mathf.FloorToInt(_nbPoints * scoreBonus);
            
            // GiveXp may cut the amount at the next level, so the earned XP becomes what was
            // actually applied.
            _nbXpEarned                                                 = GiveXp(_nbXpEarned + additionalXp, true); 
            
           	LevelInfo newInfo                                           = GetCurrentLevelInfo();
            
            if (newInfo.levelIndex                                      > _previousLevelInfo.levelIndex)
            {
		    	_hasBeenPromotedThisMission                             = true;

			    // Stores the new level index and hands out that level's shop gifts.
			    StaticGameData.levels[newInfo.levelIndex].ThisLevelHasBeenReached(newInfo.levelIndex);
            }
    }

	/// <summary>
	/// Keys are the level name followed by the medal's enum name; a missing key counts as not
	/// earned.
	/// </summary>
	private static bool HasAlreadyEarnedMedal(string levelName, EMedal eMedal)
	{
		bool earnedMedal;

		string key                                                      = levelName + eMedal.ToString();

		if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, out earnedMedal))
		{
			return earnedMedal;
		}
		
		return false;
	}
    
    private void GiveMedal(string levelName, EMedal eMedal)
    {
        string key                                                      = levelName + eMedal.ToString();
        Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, key, true);
    }
    
    #endregion
    
	#region flurry
	
	/// <summary>
	/// Builds an event name such as "winEliteMission3" for a hard victory at levelIndex 2, with
	/// score, currency, continues and either FirstTimeWin on a win or Surrendered on a loss.
	/// </summary>
	private static void FlurryMissionEvents(bool hard, int totalMoneyOverMission, int score, int nbUseOfContinues, bool victory, bool surrendered, bool firstWin, int levelIndex)
	{
		string victoryPart 												= (victory ? "win" : "lose");
		string difficultyPart											= (hard ? "Elite" : "Rookie");
		string missionPart												= "Mission" + (levelIndex + 1);
		string sEvent													= victoryPart + difficultyPart + missionPart;
		
		Dictionary<string, string> des									= new Dictionary<string, string>();

		des.Add("Score", score.ToString());
	
		des.Add("CurrencyWon", totalMoneyOverMission.ToString());

		des.Add("NumberOfContinuesUsed", nbUseOfContinues.ToString());

		if (victory)
		{
			des.Add("FirstTimeWin", firstWin.ToString());
		}
		else
		{
			des.Add("Surrendered", surrendered.ToString());
		}
		
		Valbezo.Analytics.instance.LogEvent(sEvent, des);
	}
	
    private void LogIfMissionHasNotEnded(string sGetter)
    {
        if (!_hasProcessEndMission)
        {
            ValbezoDebug.LogError(sGetter + " should not be accessed before end mission has been processed!!!");
        }
    }
    
    #endregion

	/// <summary>
	/// Recomputes the multiplier from which timer is running, plays the sound for a raise, and
	/// raises MultiplierHasChangedEvent on any change.
	/// </summary>
	private void UpdateCurrentMultiplier()
	{
		if (useMultiplier)
		{
			int multiplierBeforeUpdate												= _currentMultiplicator;

			// While the multiplier lingers, a new streak only takes over once its own multiplier
			// catches up, which also stops the lingering timer; a lower one leaves the old
			// multiplier in place.
			if (multiplierTimer.inTimer)
			{
				int multiplierFromKillStreak										= MultiplierFromKillStreak();
				if (multiplierFromKillStreak >= _currentMultiplicator)
				{
					_currentMultiplicator											= multiplierFromKillStreak;
					multiplierTimer.Stop();
				}
			}
			else if (killStreakTimer.inTimer)
			{
				_currentMultiplicator											= MultiplierFromKillStreak();
			}
			else
			{
				// With neither timer running the multiplier falls back to 1.
				_currentMultiplicator											= 1;
			}
			
			// Sound index is the multiplier minus 2, so going from x2 to x3 plays entry 1.
			if (_currentMultiplicator > multiplierBeforeUpdate && _currentMultiplicator >= 2 && (_currentMultiplicator - 2) < _multipliersSounds.Length)
			{
				CameraController cameraController								= CameraController.Instance;
				AudioSource multiplierAudioSource								= AudioManager.Instance.PlaySoundAtPos(_multipliersSounds[_currentMultiplicator - 2],
																																cameraController.transform.position); 

				if (multiplierAudioSource != null)
				{
					// Parented to the camera so the sound follows the view.
					multiplierAudioSource.transform.parent						= cameraController.transform;
				}
			}

			if (_currentMultiplicator != multiplierBeforeUpdate)
			if (MultiplierHasChangedEvent != null)
			{
				MultiplierHasChangedEvent(multiplierBeforeUpdate, _currentMultiplicator);
			}
		}
	}

    /// <summary>
    /// Returns one more than the number of leading thresholds the streak has reached: thresholds 5,
    /// 10, 20 with a streak of 12 stop at 20 and give 3; a streak of 3 gives 1 and 25 gives 4.
    /// </summary>
    private int MultiplierFromKillStreak()
    {
        int i                                                               = 0;
        for (; i < killStreakThresholds.Count; ++i)
        {
            if (killStreakThresholds[i] > _currentKillStreak)
            {
                break;
            }
        }

        return i + 1;
    }
    
    /// <summary>
    /// Only Hittables that take part in scoring count; other deaths change nothing here.
    /// </summary>
    private void SomethingHasDied(Hittable deadHittable)
    {
        if (deadHittable.scoreProperties.participateInScore)
        {
            // Points use the multiplier before this kill updates it: 50 points at x2 give 100 even
            // if this kill raises it to x3.
            int nbPointsCollected                                           = _currentMultiplicator * deadHittable.scoreProperties.numberOfPoint;

            _nbPoints                                                       += nbPointsCollected;
                
            killStreakTimer.ResetTimer();
            ++_currentKillStreak;

			// Mentions match exact streak counts, so each fires once per streak.
			if (killStreakMentionsByThreshold.ContainsKey(_currentKillStreak))
			{
				if (killStreakMentionHaveBeenEarnedEvent != null)
					killStreakMentionHaveBeenEarnedEvent(killStreakMentionsByThreshold[_currentKillStreak]);
			}
                
			if (PointsHaveBeenEarnedEvent != null)
            {
				PointsHaveBeenEarnedEvent(nbPointsCollected, _currentMultiplicator, deadHittable);
			}
            UpdateCurrentMultiplier();
        }
            
        
    }
    
    /// <summary>
    /// A lapsed streak starts the lingering multiplier window, unless one is already running, and
    /// clears the streak.
    /// </summary>
    private void KillStreakTimerHasEnded()
    {
        if (!multiplierTimer.inTimer)
            multiplierTimer.ResetTimer();
        
        _currentKillStreak                                                  = 0;
    }
    
    private void MultiplierTimerHasEnded()
    {
        UpdateCurrentMultiplier();
    }
    
   	#region Mission
	
	/// <summary>
	/// Counts maps won on easy in list order, stopping at the first one not won, so the result is
	/// the index of the next map to play.
	/// </summary>
	private static int CurrentMissionIndex()
	{
		int i																= 0;

		foreach(StaticGameData.MapInfo mapInfo in StaticGameData.mapInfos)
		{
            bool victoryWithEasyDifficulty;

            if (!Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, mapInfo.mapName + WaveManager.EMission.E_MISSION_EASY, out victoryWithEasyDifficulty) || !victoryWithEasyDifficulty)
            {
                break;
            }

            ++i;
		}

		return i;
	}

	/// <summary>
	/// With every map won the index equals the map count, so it is clamped to the last map: 5 maps
	/// won of 5 gives the fifth map.
	/// </summary>
	public static string CurrentMissionName()
	{
		return StaticGameData.mapInfos[Mathf.Min(CurrentMissionIndex(), StaticGameData.mapInfos.Length - 1)].mapName;
	}
	
	public static int CurrentMissionNumber()
	{
		return CurrentMissionIndex() + 1;
	}
	
	#endregion
	
	#region level
	
    /// <summary>
    /// TotalXp holds XP inside the current level and nextLevelXp is the current level's threshold;
    /// returns the XP actually applied.
    /// </summary>
    static int GiveXp(int amount, bool clampAtNextLevel)
    {
		int totalXpBeforeUpdate													= TotalXp;
    	LevelInfo first															= GetCurrentLevelInfo();

        int newOut                                                              = 0;

        // Example: 80 of 100 plus 50 reaches the threshold; clamped, 20 is applied and TotalXp
        // resets to 0, unclamped 50 is applied and 30 carries over; either way the level goes up
        // by one.
        if (first.nextLevelXp                                                   <= totalXpBeforeUpdate + amount)
        {
            if (LevelIndex                                                      >= StaticGameData.levels.Length - 1)
            {
                // At the last level nothing is stored and 0 XP counts as applied.
                newOut                                                          = 0;
            }
            else
            {
                newOut                                                          = clampAtNextLevel ? first.nextLevelXp - totalXpBeforeUpdate : amount;

                TotalXp                                                         = clampAtNextLevel ? (0) : (amount + totalXpBeforeUpdate - first.nextLevelXp);

                LevelIndex                                                      = Mathf.Min(StaticGameData.levels.Length - 1, LevelIndex + 1);
            }
        }
        else
        { 
            newOut                                                              = amount;

            TotalXp                                                             = amount + totalXpBeforeUpdate;
        }

		return newOut;
    }

	/// <summary>
	/// Snapshot of the player's level built by GetCurrentLevelInfo; nextLevelXp is the current
	/// level's threshold and currentXp the XP held inside that level.
	/// </summary>
	public class LevelInfo
	{
		public string															keyLoc;

		public string															spriteName;
		
		public int																nextLevelXp;
		public int 																currentXp;

		public int																levelIndex;
		
		public override string ToString()
		{
			return "[LevelInfo] : " + keyLoc + " currentXp = " + currentXp + " progression = " + Progression;
		}
		
		public int																CurrentLevelDeltaXp	{ get { return nextLevelXp; } }
		/// <summary>
		/// Fraction of the threshold reached, clamped to 0..1: 30 of 100 gives 0.3; a threshold of
		/// 0 or less reads as complete.
		/// </summary>
		public float															Progression			{ get { return CurrentLevelDeltaXp <= 0 ? 1.0f : Mathf.Clamp01((float)currentXp / (float)nextLevelXp); } }
		public int																CurrentXpInLevel	{ get { return currentXp; } }
	}
	
	/// <summary>
	/// One entry of StaticGameData.levels: a localization key, sprite name, XP threshold and shop
	/// gifts given when the level is reached.
	/// </summary>
	public class Level
	{
		public 																	Level(string name, string spriteName, int upToXp, params KeyValuePair<string, int>[] shopItemGifts)
		{
			levelKeyLoc															= name;
			levelSpriteName														= spriteName;
			xpThreshold															= upToXp;

			// The gift pairs are copied into this level's own array.
			_shopGifts															= new KeyValuePair<string, int>[shopItemGifts.Length];

			for (int i															= 0; i < shopItemGifts.Length; ++i)
			{
				_shopGifts[i]													= new KeyValuePair<string, int>(shopItemGifts[i].Key, shopItemGifts[i].Value);
			}
		}

		/// <summary>
		/// Stores the reached index as the player's level and gives each gift; a gift naming an
		/// unknown shop item is logged and skipped.
		/// </summary>
		public void																ThisLevelHasBeenReached(int levelIndex)
		{
			Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "playerLevelIndex", levelIndex);

			foreach(KeyValuePair<string, int> shopGift in _shopGifts)
			{
                Valbezo.GameItem giftItem                                         = Valbezo.Shop.Instance.GetGameItem(shopGift.Key);
                if (giftItem != null)
                {
				    giftItem.Give(shopGift.Value);
                }
                else
                {
                    ValbezoDebug.LogError("[Level-Up] Unknown shop item for gift : " + shopGift.Key);
                }
			}
		}

		public string															levelKeyLoc;
		public string															levelSpriteName;
		public int																xpThreshold;

		private KeyValuePair<string, int>[]										_shopGifts							= new KeyValuePair<string, int>[0];
	}
	
	#endregion
	
	#region Player stats (level, etc)

	/// <summary>
	/// XP inside the current level, 0 when nothing is stored; only GiveXp writes it.
	/// </summary>
	public static int TotalXp
	{
		get
		{
			int																totalXp;
			
			if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "totalXp", out totalXp))
			{
				return totalXp;
			}
			
			return 0;
		}
		
		private set
		{
			Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "totalXp", value);
		}
	}
	
	/// <summary>
	/// Zero-based player level index, 0 when nothing is stored; GetCurrentLevel adds 1 for display.
	/// </summary>
	public static int LevelIndex
	{
		get
		{
			int																keyLevel;
			
			if (Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "playerLevelIndex", out keyLevel))
			{
				return keyLevel;
			}
			
			return 0;
		}
		
		private set
		{
			Valbezo.UserSettingsSystem.CurrentSave.SetStoredValue(Valbezo.EEnvDict.E_SCOPE_CURRENT_ENV, "playerLevelIndex", value);
		}
	}
	
	public static int GetCurrentLevel() {
		return LevelIndex + 1;
	}
	
	/// <summary>
	/// Builds a fresh snapshot from the stored index and XP each call; the stored index must be
	/// valid for StaticGameData.levels.
	/// </summary>
	public static LevelInfo GetCurrentLevelInfo()
	{
		LevelInfo info												        = new LevelInfo();
		Level lastLevel												        = StaticGameData.levels[LevelIndex];
		
		info.currentXp                                                      = TotalXp;
		info.levelIndex												        = LevelIndex;
		info.nextLevelXp											        = lastLevel.xpThreshold;
		info.keyLoc													        = lastLevel.levelKeyLoc;
		info.spriteName												        = lastLevel.levelSpriteName;
		
		return info;
	}
	
	#endregion
	
	public enum EMedal
	{
		E_MEDAL_SERVICE_CROSS												= 0,
		E_MEDAL_SERVICE_STAR												= 1,
		E_MEDAL_SOLDIER_MEDAL                                               = 2,
	};

	public delegate void													MultiplierHasChanged										(int oldMultiplier, int newMultiplier);
	public delegate void													PointsHaveBeenEarned										(int nbPoints, int currentMultipler, Hittable deadObject);
    public delegate void													DollarsHaveBeenEarned										(int nbDollars, Crate sender);
    public delegate void													killStreakMentionHaveBeenEarned                             (string locId);

}
