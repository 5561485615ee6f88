using UnityEngine;

/// <summary>
/// Weapon slide zone.
/// </summary>
public abstract class WeaponSlideZone : AbstractWeapon
{
					#region Subclasses
	public enum EInGameInputContext
	{
		E_POWER_LONG_PRESS_LOADING,
		E_POWER_LONG_PRESS_LOADED,
		E_NONE
	}
					#endregion
	
					#region Variables	
	/// <summary>
	/// Loading prefab feedback.
	/// </summary>
	[SerializeField] private GameObject _longPressLoadingFeedbackPrefab;
	
	/// <summary>
	/// Moving feedback prefab.
	/// </summary>
	[SerializeField] private SimpleFx _movingFeedbackPrefab;
	
	/// <summary>
	/// Sound fx prefab.
	/// </summary>
	[SerializeField] protected SimpleFx _soundFxPrefab;
	
	/// <summary>
	/// The no visibility projector.
	/// </summary>
	[SerializeField] private GameObject _noVisibilityProjector;
	
	/// <summary>
	/// Input collider prefab.
	/// </summary>
	[SerializeField] private GameObject _inputColliderPrefab;
	
	#region Instances
	/// <summary>
	/// The local long press loading feedback.
	/// </summary>
	private GameObject _localLongPressLoadingFeedback;
	
	/// <summary>
	/// The local moving feedback.
	/// </summary>
	private SimpleFx _localMovingFeedback;
	
	/// <summary>
	/// The local sound fx.
	/// </summary>
	protected SimpleFx _localSoundFx;
	
	/// <summary>
	/// The local no visibility projector.
	/// </summary>
	private GameObject _localNoVisibilityProjector;
	
	/// <summary>
	/// The local input collider.
	/// </summary>
	private GameObject _localInputCollider;
	#endregion

	
	
	[SerializeField] private GameObject _booleanDetectionPrefab;
	 protected BooleanTriggerAreaDetection _hittableDetector;
	
	/// <summary>
	/// The has updgrade fire control.
	/// </summary>
	protected bool hasUpdgradeFireControl = false;
	
	/// <summary>
	/// True if the inputs are enabled to be used by this weapon.
	/// </summary>
	private bool _inputsEnabled = false;
	
	/// <summary>
	/// True if the animation speed has been upgraded for the loading anim.
	/// </summary>
	private bool _animationSpeedSet = false;
	
	/// <summary>
	/// Notify if the call to DoubleLongPressShoot() will be undertaken.
	/// </summary>
	public System.Action doubleLongPressShoot;
	public System.Action doubleLongPressEnded;
	
	/// <summary>
	/// True if we are currently waiting for the end of the drag to shoot.
	/// </summary>
	private bool _isDraggingPower;
	#endregion
	
					#region Configuration
	/// <summary>
	/// Longpress loading delay.
	/// </summary>
	[SerializeField] private float _longpressLoadingDelay = 1.0f;
	
	/// <summary>
	/// Magazine.
	/// </summary>
	[SerializeField] protected SimpleMagazineController _magazine = new SimpleMagazineController();
	
	/// <summary>
	/// Damage.
	/// </summary>
	[SerializeField] protected DamageProperties _damage = new DamageProperties();
	
	/// <summary>
	/// Range.
	/// </summary>
	[SerializeField] protected RangeProperties _range = new RangeProperties();
	
	/// <summary>
	/// Detection area radius
	/// </summary>
	[SerializeField] protected float _detectionRadius = 8.0f;
					#endregion
	
					#region Conditions
	private bool _registeredOnExitSceneExtra = false;
	
	/// <summary>
	/// The curr context.
	/// </summary>
	private EInGameInputContext _currContext = EInGameInputContext.E_NONE;
	
	/// <summary>
	/// True if the projectable area is visble from the start.
	/// </summary>
	private bool _visibility = true;
	
	/// <summary>
	/// Automatically shoot when the hittable enter the detection
	/// rane while the fire control upgrade has been bought.
	/// </summary>
	private bool _autoFireAuthorizeShooting = true;
	#endregion
	
					#region To implement
	/// <summary>
	/// Extra starts.
	/// </summary>
	protected abstract void ExtraStart();
	
	/// <summary>
	/// Extra updates.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	protected abstract void ExtraUpdate(Vector3 target);
	
	/// <summary>
	/// Processes the shooting.
	/// </summary>
	/// <param name='target'>
	/// Target.
	/// </param>
	protected abstract void ProcessShooting(Vector3 target);
	
	/// <summary>
	/// Extras the power end.
	/// </summary>
	protected abstract void ExtraPowerEnd();
	
						#region Inherited Methods
	/// <summary>
	/// Extras the loading over.
	/// </summary>
	protected abstract void ExtraLoadingOver();
	#endregion
	
					#region Overridable
	protected virtual void ExtraExtraOnDestroy() {}
					#endregion
					#endregion
	
					#region Inherited Methods
	public override AbstractMagazine Magazine
	{
		get
		{
			return _magazine;
		}
	}
	
	/// <summary>
	/// Extras the on destroy.
	/// </summary>
	protected override void ExtraOnDestroy()
	{
		if(_registeredOnExitSceneExtra)
		{
			OnStartExitScene();
		}
		
		ExtraExtraOnDestroy();
	}
	
	private void Start()
	{
		float detectionRadius = _detectionRadius * 1.4f;
		
		#region Instantiate Prefabs
		// Shoot feedback
		_localMovingFeedback = GameObject.Instantiate(_movingFeedbackPrefab) as SimpleFx;	
		_localMovingFeedback.transform.parent = transform;
		_localMovingFeedback.transform.localScale = new Vector3(detectionRadius, 1.0f, detectionRadius);
		_localMovingFeedback.gameObject.SetActive(false);
		
		// SoundFx
		_localSoundFx = GameObject.Instantiate(_soundFxPrefab) as SimpleFx;
		_localSoundFx.transform.parent = transform;
		_localSoundFx.gameObject.SetActive(false);
		
		// No visibility projector
		_localNoVisibilityProjector = GameObject.Instantiate(_noVisibilityProjector) as GameObject;
		_localNoVisibilityProjector.transform.parent = transform;
		_localNoVisibilityProjector.gameObject.SetActive(false);
		
		// Input collider
		_localInputCollider = GameObject.Instantiate(_inputColliderPrefab) as GameObject;
		_localInputCollider.transform.parent = transform;
		_localInputCollider.GetComponent<SphereCollider>().radius = _detectionRadius;
		_localInputCollider.gameObject.SetActive(false);
	
		// Boolean detection prefab
		_hittableDetector = ((GameObject)GameObject.Instantiate(_booleanDetectionPrefab)).GetComponentInChildren<BooleanTriggerAreaDetection>();
		_hittableDetector.GetComponent<SphereCollider>().radius = _detectionRadius;
		
		#region Other starts
		_magazine.Start();
		
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitSceneExtra = true;
		#endregion
		#endregion

		
		// Feebacks
		_localLongPressLoadingFeedback = GameObject.Instantiate(_longPressLoadingFeedbackPrefab) as GameObject;
		_localLongPressLoadingFeedback.transform.parent = transform;
		_localLongPressLoadingFeedback.transform.localScale = new Vector3(detectionRadius, 1.0f, detectionRadius);
		_localLongPressLoadingFeedback.SetActive(false);
		
		ExtraStart();
	}
	
	/// <summary>
	/// Starts a pool of detection areas as wide as the zone, for HitInArea.
	/// </summary>
	protected void StartZoneDetectionPool(Pool pool)
	{
		pool.Start(gameObject, (GameObject go) =>
		{
			go.GetComponent<SphereCollider>().radius = _detectionRadius;
			Pool.DeactivateBasicFunction(go);
		}, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
	}
	
	/// <summary>
	/// Upgrades the delay for the feedback loading to be played.
	/// The loading animations last _longpressLoadingDelay seconds
	/// instead of their own duration.
	/// </summary>
	private void UpgradeLoadingDelay()
	{
		if(_animationSpeedSet)
		{
			return;
		}
		
		_localLongPressLoadingFeedback.gameObject.SetActive(true);
		foreach(Animation anim in  _localLongPressLoadingFeedback.GetComponentsInChildren<Animation>())
		{
			anim.animation[anim.animation.name].speed = 1.0f / _longpressLoadingDelay * anim.animation[anim.animation.name].length;	
		}
		
		_localLongPressLoadingFeedback.gameObject.SetActive(false);	
		
		_animationSpeedSet = true;
	}
	
	private void Update()
	{
		if(InGameScene.Paused == true)
		{
			return;
		}
		
		if(_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED)
		{
			_magazine.UpdateShellCooldownOnly();
		}
		else
		{
			_magazine.Update();
		}
		
		if(_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED && _visibility == true)
		{
			if(Magazine.magazineProperties.Empty == true)
			{
				GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
				
				if(noAmmo != null)
				{
					noAmmo.transform.position = _localInputCollider.transform.position;
					noAmmo.GetComponent<SimpleFx>().StartFx(
						(GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose()
						);
				}
				
				PowerEnd();
			}
			else if(_magazine.CanShoot())
			{
				if(!_isDraggingPower && hasUpdgradeFireControl && _hittableDetector != null)
				{
					if(_hittableDetector.HittableInArea())
					{
						ProcessAutoFireAuthorization(true);
						
						ShootHittable();
					}
					else
					{
						ProcessAutoFireAuthorization(false);
					}
				}
				else
				{
					ProcessAutoFireAuthorization(true);
					
					ShootHittable();
				}
			}
		}
		
		ExtraUpdate(_localInputCollider.transform.position);
	}
	
	private void ShootHittable()
	{
		if(_magazine.UseABullet())
		{
			ProcessShooting( _localInputCollider.transform.position );
			
			if(doubleLongPressShoot != null)
			{
				doubleLongPressShoot.Invoke();
			}
		}
	}
	
	/// <summary>
	/// Raises the start exit scene event.
	/// </summary>
	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitSceneExtra = false;

		EnableInput(false);
		_magazine.Destroy();
	}
	
	public override void EnableInput(bool enable)
	{
		InGameInputController inGamIC = InGameInputController.Instance;
		
		if(enable == true && _inputsEnabled == false)
		{
			inGamIC.weaponDoubleLongPressEvents.begin += PowerBegin;
			inGamIC.weaponDoubleLongPressEvents.move += PowerMove;
			inGamIC.weaponDoubleLongPressEvents.finishLoading += FinishLoading;
			inGamIC.weaponDoubleLongPressEvents.end += EndDrag;
			inGamIC.weaponDoubleLongPressTapEvents.tap += PowerEnd;
			inGamIC.weaponDoubleLongPressEvents.cancel += CancelLoading;
	
			_inputsEnabled = true;
		}
		else if(enable == false && _inputsEnabled == true)
		{
			if(inGamIC == null)
			{
				return;
			}
			
			inGamIC.weaponDoubleLongPressEvents.begin -= PowerBegin;
			inGamIC.weaponDoubleLongPressEvents.move -= PowerMove;
			inGamIC.weaponDoubleLongPressEvents.finishLoading -= FinishLoading;
			inGamIC.weaponDoubleLongPressEvents.end -= EndDrag;
			inGamIC.weaponDoubleLongPressTapEvents.tap -= PowerEnd;
			inGamIC.weaponDoubleLongPressEvents.cancel -= CancelLoading;
			
			_inputsEnabled = false;
		}
	}
	#endregion
	
	
	#region Inputs
	/// <summary>
	/// Power the begin.
	/// </summary>
	private float PowerBegin()
	{
		_hittableDetector.StartDetection();
		
		UpgradeLoadingDelay();
		
		if(Magazine.magazineProperties.Empty == true)
		{
			GameObject noAmmo = NoShootFeedback.Instance.GetNoAmmoInstance();
			
			if(noAmmo != null)
			{
				noAmmo.transform.position = InGameCursor.Instance.PositionOnClosestGround;
				noAmmo.GetComponent<SimpleFx>().StartFx(
					(GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose()
					);			
			}
			
			return -1.0f;
		}
		
		_currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADING;
		FeedbackPowerLoading(InGameCursor.Instance.PositionOnClosestGround);
		
		return _longpressLoadingDelay;
	}
	
	/// <summary>
	/// Finishs the loading.
	/// </summary>
	private void FinishLoading()
	{
		_currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADED;
		
		FeedbackPowerLoaded(InGameCursor.Instance.PositionOnClosestGround);
		
		_localInputCollider.SetActive(true);
		PowerMove();
		
		ExtraLoadingOver();
	}
	
	/// <summary>
	/// Powers the move.
	/// </summary>
	private void PowerMove()
	{	 
		_isDraggingPower = true;
		
		Vector3 startPosition = Bunker.Instance.GetStartPoint();
		Vector3 closestGroundTouchPos = InGameCursor.Instance.PositionOnClosestGround;
		
		if(_currContext != EInGameInputContext.E_POWER_LONG_PRESS_LOADING)
		{
			_localInputCollider.transform.position = closestGroundTouchPos;
			
			if(_hittableDetector != null)
			{
				_hittableDetector.MoveCollider( closestGroundTouchPos );
			}
		}
		
		if(_range.IsOutOfSqrRange((closestGroundTouchPos - startPosition).sqrMagnitude) == true)
		{
			if(_visibility == true)
			{
				RangeFeedback.GetInstance(_range.eRange).BlinkFeedback();
				_visibility = false;
				
				FeedbackPowerVisibilityChanged( false );
				ExtraPowerEnd();
			}
		}
		else
		{
			bool visibilityOfClosestGroundTouchPos = (RifleBulletRaycast.IsTargetOccluded( startPosition, closestGroundTouchPos) == false);
		
			if(_visibility != visibilityOfClosestGroundTouchPos)
			{
				FeedbackPowerVisibilityChanged(visibilityOfClosestGroundTouchPos);
				_visibility = visibilityOfClosestGroundTouchPos;
				
				if(visibilityOfClosestGroundTouchPos == false)
				{
					ExtraPowerEnd();
				}
			}
		}
		
		FeedbackPowerMoving(closestGroundTouchPos);
	}

	/// <summary>
	/// Ends the drag, shooting the targets in the circle.
	/// </summary>
	private void EndDrag()
	{		
		if(_visibility == false)
		{
			PowerEnd();
			
			GameObject noVibility = NoShootFeedback.Instance.GetNoVisibiltyInstance();
			
			if(noVibility != null)
			{
				noVibility.transform.position = InGameCursor.Instance.PositionOnClosestGround;
				noVibility.GetComponent<SimpleFx>().StartFx(
					(GameObject fx) => fx.GetComponent<AutoDisposablePooledObject>().AutoDispose()
					);
			}
		}
		else
		{
			_isDraggingPower = false;
		}
	}
	
	/// <summary>
	/// Cancels the power.
	/// </summary>
	private void CancelLoading()
	{ 
		FeedbackPowerLoadingCancelled();
		
		if(_localInputCollider.activeSelf == true)
		{
			_currContext = EInGameInputContext.E_POWER_LONG_PRESS_LOADED;
			
			FeedbackPowerMoving( _localInputCollider.transform.position );
		}
		else
		{
			_currContext = EInGameInputContext.E_NONE;
		}
	}
	
	/// <summary>
	/// Powers the end.
	/// </summary>
	private void PowerEnd()
	{
		FeedbackPowerEnded();
		
		_currContext = EInGameInputContext.E_NONE;
		
		if(doubleLongPressEnded != null)
		{
			doubleLongPressEnded.Invoke();
		}
		
		if(_hittableDetector != null)
		{
			_hittableDetector.StopDetection();
		}

		_visibility = true;
		_localInputCollider.gameObject.SetActive(false);
		ExtraPowerEnd();
		_currContext = EInGameInputContext.E_NONE;
		
		_autoFireAuthorizeShooting = true;
	}
	#endregion
	
	#region Feedbacks
	/// <summary>
	/// Feedback for Power Loading
	/// </summary>
	private void FeedbackPowerLoading(Vector3 vPos)
	{
		_localLongPressLoadingFeedback.SetActive(true);
		_localLongPressLoadingFeedback.transform.position = vPos;
		
		_localLongPressLoadingFeedback.GetComponent<SimpleFx>().StartFx(
			(GameObject fx) => _localLongPressLoadingFeedback.SetActive(false)
			);
	}
	
	/// <summary>
	/// Feedback for Power Loading
	/// </summary>
	private void FeedbackPowerLoaded(Vector3 vPos)
	{
		_localLongPressLoadingFeedback.GetComponent<SimpleFx>().StopFx();
		
		if(_visibility == true)
		{
			_localMovingFeedback.gameObject.SetActive(true);
			_localMovingFeedback.transform.position = vPos;
			_localMovingFeedback.StartFx(
				(GameObject fx) => _localMovingFeedback.gameObject.SetActive(false)
					);
			
			_localSoundFx.gameObject.SetActive(true);
			_localSoundFx.transform.position = Bunker.Instance.GetStartPoint();
			_localSoundFx.StartFx(
				(GameObject fx) => _localSoundFx.gameObject.SetActive(false)
					);
		}
		else
		{
			_localNoVisibilityProjector.gameObject.SetActive(true);	
		}
	}
		
	/// <summary>
	/// Updates the moving/targeting feedbacks.
	/// </summary>
	/// <param name='vPos'>
	/// V position.
	/// </param>
	private void FeedbackPowerMoving(Vector3 vPos) 
	{		
		if(_currContext == EInGameInputContext.E_POWER_LONG_PRESS_LOADED)
		{
			_localMovingFeedback.transform.position = vPos;
			_localSoundFx.transform.position = Bunker.Instance.GetStartPoint();
		}
		else
		{
			_localLongPressLoadingFeedback.transform.position = vPos;
		}
		
		_localNoVisibilityProjector.transform.position = vPos;
	}
	
	/// <summary>
	/// Starts feedback for a visibility change.
	/// </summary>
	/// <param name='visibility'>
	/// Current visibility.
	/// </param>
	private void FeedbackPowerVisibilityChanged(bool visibility)
	{
		if(visibility == true)
		{
			_localMovingFeedback.gameObject.SetActive(true);
			_localMovingFeedback.StartFx(
				(GameObject fx) => _localMovingFeedback.gameObject.SetActive(false)
					);
			
			_localSoundFx.gameObject.SetActive(true);
			_localSoundFx.StartFx(
				(GameObject fx) => _localSoundFx.gameObject.SetActive(false)
					);
		}
		else
		{
			_localMovingFeedback.StopFx();
			_localSoundFx.StopFx();
		}
		
		_localNoVisibilityProjector.gameObject.SetActive(visibility == false && _currContext != EInGameInputContext.E_POWER_LONG_PRESS_LOADING);	
	}
	
	/// <summary>
	/// Processes the auto fire authorization.  This will play/stop the soundfx
	/// the first time/ the last time a hittable goes in/out the detection radius of the weapon.
	/// </summary>
	/// <param name='autoFireAuthorizeShooting'>
	/// Auto fire authorize shooting.
	/// </param>
	private void ProcessAutoFireAuthorization(bool autoFireAuthorizeShooting)
	{
		if(_autoFireAuthorizeShooting == false && autoFireAuthorizeShooting == true)
		{
			_autoFireAuthorizeShooting = true;
			_localSoundFx.gameObject.SetActive(true);
			_localSoundFx.StartFx(
				(GameObject fx) => _localSoundFx.gameObject.SetActive(false)
				);	
		}
		else if(_autoFireAuthorizeShooting == true && autoFireAuthorizeShooting == false)
		{ 
			_autoFireAuthorizeShooting = false;
			_localSoundFx.StopFx();
			ExtraPowerEnd();
		}
	}
	
	/// <summary>
	/// Starts feebacks for end of a power.
	/// </summary>
	private void FeedbackPowerEnded()
	{
		// Deactivate move feedbacks
		_localMovingFeedback.StopFx();
		_localSoundFx.StopFx();	
		_localNoVisibilityProjector.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Starts for a loading cancelled.
	/// </summary>
	private void FeedbackPowerLoadingCancelled()
	{
		// Deactivate loading feedbacks
		_localLongPressLoadingFeedback.GetComponent<SimpleFx>().StopFx();
	}
	#endregion
}
