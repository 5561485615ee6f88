/*
 * Keeps a weapon's shell count with two timers. A short shell cooldown spaces out shots, and a
 * looping reload timer ends by calling Tick, which adds one shell until the magazine is full.
 * UseABullet removes a shell, fires BulletHasBeenUsedEvent and starts both timers. Update advances
 * the timers on each frame that is not paused and reports reload progress. Start must run first:
 * it sets durations, fills the magazine and subscribes to ammo rewards and scene exit. Destroy
 * unsubscribes, and OnDestroy calls it only if Start subscribed.
 */
using System.Linq;
using UnityEngine;


[System.Serializable]
public class SimpleMagazineController : AbstractMagazine
{
	/// <summary>
	/// Lets OnDestroy skip unsubscribing when Start never ran or Destroy already did.
	/// </summary>
	private bool _registeredOnExitScene = false;

	private GameplayTimer _shellCooldown;
	private GameplayLoopTimer _magazineReloadCooldown;

	[SerializeField]private float reloadTime = 2.0f;
    public float ReloadTime
    {
        get { return reloadTime; }
        set { reloadTime = value; }
    }		

	[SerializeField]private float cooldownBetweenTwoShells = 0.200f;

	void OnDestroy()
	{
		if ( _registeredOnExitScene )
			Destroy();
	}

    public float CooldownBetweenTwoShells
    {
        get
        {
            return cooldownBetweenTwoShells;
        }
        set
        {
            // Goes through the lazy getter, so this works even before Start has created the timer.
            shellCooldown.TimerDuration = value;
            cooldownBetweenTwoShells = value;
        }
    }

	private GameplayTimer shellCooldown
	{
		get
		{
			if( _shellCooldown == null )
				_shellCooldown = new GameplayTimer();
			return _shellCooldown;
		}
	}
	private GameplayLoopTimer magazineReloadCooldown
	{
		get 
		{
			if (_magazineReloadCooldown == null )
				_magazineReloadCooldown = new GameplayLoopTimer();
			return _magazineReloadCooldown;
		}
	}

	public void ResetForUpgrade()
	{
		// Carries the reload progress over to a changed reload time; for example, ratio 0.5 with
		// reloadTime 4 sets timerTime to 2.
		float ratio = magazineReloadCooldown.timerRatio;							
		
		magazineReloadCooldown.timerTime = ratio * reloadTime;
		magazineReloadCooldown.TimerDuration = reloadTime;		
	}
	public void ResetShellForUpgrade()
	{
		float ratio = shellCooldown.timerRatio;							
		
		shellCooldown.timerTime = ratio * cooldownBetweenTwoShells;
		shellCooldown.TimerDuration = cooldownBetweenTwoShells;	
	}
	public void Start () 
	{
		magazineReloadCooldown.TimerDuration = reloadTime;
		magazineReloadCooldown.Init();
		// Each end of the looping timer calls Tick, so one shell comes back per reloadTime.
		magazineReloadCooldown.timerEndedEvent += Tick;	

		shellCooldown.TimerDuration = cooldownBetweenTwoShells;
		shellCooldown.Init();
		
		magazineProperties.Reload();

		Crate.RewardHasBeenEarnedEvent += RewardHasBeenEarned;

		// Leaving the in-game scene unsubscribes from these static events, so they do not keep
		// calling this object after the scene closes.
		InGameScene.StartExitInGameSceneEvent += Destroy;	
     
		_registeredOnExitScene = true;
	}


	public void Destroy()
	{		
		Crate.RewardHasBeenEarnedEvent -= RewardHasBeenEarned;
		InGameScene.StartExitInGameSceneEvent -= Destroy;
		_registeredOnExitScene = false;
	}
	
	/// <summary>
	/// Tick() used by magazineCooldown timerEndEvent
	/// add a bullet to magazine until magazine is full
	/// </summary>
	public void Tick()
	{
		magazineProperties.currentNbShells++;

		// Stops the loop once the count reaches maxShells.
		if ( magazineProperties.currentNbShells == magazineProperties.maxShells )
			magazineReloadCooldown.Stop();
	}

	void RewardHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		if ( eRewardType == CratePattern.ERewardType.REWARD_TYPE_AMMO )
		{
			// Stops the reload loop first, so a later Tick does not add a shell on top of the full
			// reload.
			magazineReloadCooldown.Stop();			
		
			//reload bullets
			magazineProperties.Reload();
		}
	}


	/// <summary>
	/// deal with cooldown for CooldownBarWatcher usage
	/// </summary>
	public void Update()
	{	
		if( InGameScene.Paused )
			return;

		shellCooldown.Update();
		magazineReloadCooldown.Update();
		
		if ( magazineReloadCooldown.inTimer)
		{
			// Reports 0 when no reload is running, so a watching bar shows empty.
			CooldownProgressEvent(magazineReloadCooldown.timerRatio);
		}
		else
		{
			CooldownProgressEvent(0.0f);
		}
	}


	/// <summary>
	/// when 3d linear is active, cooldown timers are only updated if class player is not updated
	/// </summary>
	public void UpdateShellCooldownOnly()
	{
		if( InGameScene.Paused )
			return;
		shellCooldown.Update();		
	}

	private void StartShellCooldown()
	{
		shellCooldown.StartTimer();
	}

	private void StartMagazineCooldown()
	{
		magazineReloadCooldown.StartTimer();
	}
	
	public bool UseABullet()
	{
		// Returns false during the shell cooldown or when the magazine is empty, and nothing
		// changes.
		if(!CanShoot())return false;

		//check if you have enough bullets to shoot
		if(magazineProperties.Empty)			
			return false;

		magazineProperties.currentNbShells--;		

		//feedback Use bullet						
        BulletHasBeenUsedEvent();
		
		// Every shot starts the reload loop, so spent shells begin coming back one per reloadTime.
		magazineReloadCooldown.StartTimer();
		
		//call cooldown from shot
		StartShellCooldown();
		
		return true;
	}

	/// <summary>
	/// Reload the magazine
	/// </summary>
	public void Reload()
	{				
		// Refuses to reload while the shell cooldown runs or the magazine is empty.
		if(!CanShoot())return;				
		StartMagazineCooldown();
	}

	public bool CanShoot()
	{
		return !shellCooldown.inTimer && !magazineProperties.Empty;
	}

	public bool IsInMagazineCooldown()
	{
		return magazineReloadCooldown.inTimer;
	}

	public bool IsInShellCooldown()
	{
		return shellCooldown.inTimer;
	}


}
