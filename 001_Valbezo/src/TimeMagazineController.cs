using System.Linq;
using UnityEngine;

[System.Serializable]
public class TimeMagazineController : AbstractMagazine
{
	private GameplayTimer _magazineReloadCooldown;

	[SerializeField]private float reloadTime = 2.0f;
    public float ReloadTime
    {
        get { return reloadTime; }
        set { reloadTime = value; }
    }		


	[SerializeField]private bool autoReload = true;

	private GameplayTimer magazineReloadCooldown
	{
		get 
		{
			if (_magazineReloadCooldown == null )
				_magazineReloadCooldown = new GameplayTimer();
			return _magazineReloadCooldown;
		}
	}


	float _localTimer = 0.0f;
	
	public void Start () 
	{	
		magazineReloadCooldown.Init();
		
		magazineProperties.Reload();

		Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;

		InGameScene.StartExitInGameSceneEvent += Destroy;		
	}
	
	public void Destroy()
	{		
		Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
		InGameScene.StartExitInGameSceneEvent -= Destroy;


	}

	/// <summary>
	/// deal with cooldown for CooldownBarWatcher usage
	/// </summary>
	public void Update()
	{	
		if( InGameScene.Paused )
			return;

		magazineReloadCooldown.Update();
		
		if ( magazineReloadCooldown.inTimer)
		{
			float wholeDuration = _localTimer / reloadTime;
			float localStart = 1.0f - wholeDuration;			
			float ratio = localStart + wholeDuration * magazineReloadCooldown.timerRatio;

			CooldownProgressEvent(ratio);
		}
	}


	void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		if ( eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO )
		{
			//if magazine is already moving to be full, we just stop reloading
			if( magazineReloadCooldown.inTimer )
			{
				magazineReloadCooldown.Stop();
				endMagazineCooldown();
			}
			//reload bullets
			magazineProperties.Reload();
		}
	}

	/// <summary>
	/// Start the time before reloading
	/// You can't shoot
	/// </summary>
	protected void StartMagazineCooldown()
	{		
		float magazineShell = magazineProperties.maxShells - magazineProperties.currentNbShells;	
		_localTimer =  magazineShell * reloadTime / magazineProperties.maxShells ;

		magazineReloadCooldown.TimerDuration = _localTimer;
		magazineReloadCooldown.Init();
		magazineReloadCooldown.StartTimer();
		magazineReloadCooldown.timerEndedEvent -= endMagazineCooldown;
		magazineReloadCooldown.timerEndedEvent += endMagazineCooldown;

	}

	/// <summary>
	/// called by magazineReloadCooldown.timerEndEvent to reload the magazine
	/// </summary>
	private void endMagazineCooldown()
	{
		CooldownProgressEvent(1.0f);
		magazineProperties.Reload();
	}

	/// <summary>
	/// Use a bullet from the magazine
	/// If the magazine is empty and auto reload is on, then we reload the magazine
	/// </summary>
	public bool UseABullet()
	{
		if(!CanShoot())return false;

		//check if you have enough bullets to shoot
		if(magazineProperties.Empty)			
			return false;

		magazineProperties.currentNbShells--;
			

		//feedback Use bullet						
        BulletHasBeenUsedEvent();
		
		//if magazine empty and auto reload is on, we reload the magazine		
		if (magazineProperties.Empty && autoReload)
			Reload();

		return true;
	}

	/// <summary>
	/// Reload the magazine
	/// </summary>
	public void Reload()
	{				
		if(!CanShoot())return;
		StartMagazineCooldown();
	}

	/// <summary>
	/// return true if can shoot
	/// If the reload timer is not running, then we can shoot
	/// </summary>
	public bool CanShoot()
	{
		return !magazineReloadCooldown.inTimer;
	}

	/// <summary>
	/// Called to know if the magazine is already reloading
	/// If it is, we can't reload again
	/// </summary>
	public bool Reloading()
	{
		return magazineReloadCooldown.inTimer;
	}
}
