/*
 * Shows HUD markers at the screen edge for enemies and the bunker while they are outside the game
 * camera's view, and plays a pooled effect at a crate when its reward is earned. On each unpaused
 * frame, Update refreshes the camera aspect and the horizontal HUD offset. It then maps each
 * target's world point into a centered viewport range of -1 to 1, tests it against the screen
 * bounds and pushes outside points along the ray from the center onto the border. Border points
 * become HUD positions by adding the offset to x, scaling x by the aspect and adding the HUD
 * camera's start position. Start must run first: it finds both cameras and the UI root, derives
 * icon scales from pixel sizes, starts the icon and effect pools and subscribes to the crate
 * reward event, which OnDestroy removes.
 */
using UnityEngine;

/// <summary>
/// Handles display of HUD ennemies positions when they are off screen
/// </summary>
public class HUDInGameOnScreenIcons : MonoBehaviour 
{
	/* Herited  */	

	/**
	 * MonoBehaviour
	 */
	void Start()
	{
		// The scene's CameraController supplies the game camera; every border test below works in
		// this camera's viewport.
		CameraController cameraController = FindObjectOfType( typeof(CameraController) ) as CameraController;	
		Camera gameCamera = cameraController.GetComponent<Camera>();
		
		_gameCamera = gameCamera;
		// The HUD camera is found by object name, and its start position is added to every icon
		// position; without it that offset is zero and an error is logged.
		GameObject hudCameraObject = GameObject.Find("Camera_HUD");
		_hudCamera = (hudCameraObject != null) ? hudCameraObject.GetComponent<Camera>() : null;
		if(_hudCamera != null)
		{
			_baseHudCameraPosition = _hudCamera.transform.position;
		}
		else
		{
			ValbezoDebug.LogError("[OnScreenIcons] Hud camera has not been found. There might be some nasty offset...");
			_baseHudCameraPosition = Vector3.zero;
		}
		
		//
		_root = FindObjectOfType( typeof(UIRoot) ) as UIRoot;
		int activeHeight = _root.activeHeight;
		float ScreenRatio = gameCamera.aspect;
		// The reference sprite's width as a fraction of the screen width in UI units: width 192,
		// activeHeight 1080 and aspect 16/9 give 192 / 1920 = 0.1, and _initialWidth keeps the
		// 1920 so UpdateVariables can rescale the fraction later.
		_HUDInitialRatio = RefSpriteForHUDWidth.width / ( activeHeight * ScreenRatio );
		_initialWidth = ScreenRatio * activeHeight;
		
		//
		_bunkerIconScale = _bunkerIconPixelSize / 1080f;
		// Icon sizes are pixels against a 1080-pixel height, so 20 px gives a scale of about
		// 0.0185; the single bunker icon is created at that scale and kept hidden until the bunker
		// leaves the view.
		_localBunkerIcon = Instantiate( _bunkerIconPrefab ) as GameObject;
		_localBunkerIcon.transform.localScale = new Vector3( _bunkerIconScale.x, _bunkerIconScale.y, 1f );
		_localBunkerIcon.SetActive(false);
		_bunkerIconIsActive = false;

		//
		_redIconScale = _redIconPixelSize / 1080f;
		_yellowIconScale = _yellowIconPixelSize / 1080f;
		
		// The enemy icon pools use InitRedIcon and InitYellowIcon as initializers, which read the
		// scales set just above.
		_redIconPool.Start( WaveManager.Instance.gameObject, InitRedIcon, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
		_yellowIconPool.Start( WaveManager.Instance.gameObject, InitYellowIcon, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
		
		//
		Crate.RewardHasBeenEarnedEvent += CrateRewardHasBeenEarned;
		
		// The crate effect pools use the basic deactivate function as initializer, so their
		// instances start inactive.
		_crateAmmoPool.Start( CrateManager.Instance.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
		_crateDollarsPool.Start( CrateManager.Instance.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
		_crateHealthPool.Start( CrateManager.Instance.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
		_crateWarGoodyPool.Start( CrateManager.Instance.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction );
	}
	
	/**
	 * MonoBehaviour
	 */
	void OnDestroy()
	{
		// The reward event is static, so the handler must be removed here or the event would keep
		// calling into this destroyed component.
		Crate.RewardHasBeenEarnedEvent -= CrateRewardHasBeenEarned;
	}
	
	/**
	 * MonoBehaviour
	 */
	void Update()
	{
		// While paused nothing is moved, so icons stay where the last unpaused frame put them.
		if ( !InGameScene.Paused )
		{
			UpdateVariables();
			
			if(_displayBorderIcons)
			{
				DisplayBorderIconsForEnemies();
				DisplayBorderIconForBunker();
			}
		}
	}
	
	/* API */

	public bool DisplayBorderIcons
	{
		get { return _displayBorderIcons; }
		set
		{
			// Turning icons off sets both enemy pools to zero in use and hides the bunker icon at
			// once; clearing both bunker flags makes its next appearance start the grow animation
			// from the small scale.
			if ( !value )
			{
				_yellowIconPool.NbInUseInstance = 0;
				_redIconPool.NbInUseInstance = 0;
				_localBunkerIcon.SetActive( false );
				_bunkerIconIsActive = false;
				_bunkerIconIsAnimating = false;
			}
			_displayBorderIcons = value;
		}
	}

	/// <summary>
	/// To be attached to the pool initializer
	/// </summary>
	/// <param name='go'>
	/// GameObject
	/// </param>
	private void InitRedIcon( GameObject go )
	{
		// Applies the pixel-derived scale with z kept at 1, then passes the object to the basic
		// deactivate function so it starts hidden.
		go.transform.localScale = new Vector3( _redIconScale.x, _redIconScale.y, 1f );
		
		Pool.DeactivateBasicFunction(go);
	}
	
	/// <summary>
	/// To be attached to the pool initializer
	/// </summary>
	/// <param name='go'>
	/// GameObject
	/// </param>
	private void InitYellowIcon( GameObject go )
	{
		go.transform.localScale = new Vector3( _yellowIconScale.x, _yellowIconScale.y, 1f );
		
		Pool.DeactivateBasicFunction(go);
	}
	
	/* Internal */
	private enum OutsideLocation
	{
		/// <summary>
		/// Names the screen edge a point is pushed onto; WhichSide picks it by comparing the point
		/// with the two screen diagonals.
		/// </summary>
		E_LEFT = 0,
		E_RIGHT,
		E_TOP,
		E_BOT,
	}
	
	void UpdateVariables()
	{
		// The aspect is read every frame, so a resize reaches the clamp margins and the x scaling
		// of icon positions.
		_gameCameraRatio = _gameCamera.aspect;
		
		float ratio = 1 / (_root.activeHeight * _gameCameraRatio);
		
		string screenSetting;

		Valbezo.UserSettingsSystem.CurrentSave.GetStoredValue(Valbezo.EEnvDict.DICT_Game, "ScreenControl", out screenSetting);
		// Rescales the start-time fraction to the current width: 0.1 of 1920 with a new aspect of
		// 4/3 (width 1440) gives 0.1 * 1920 / 1440 ≈ 0.133. A stored ScreenControl value of
		// "Right" negates it, reversing the direction of the shift.
		_xHudOffset = _HUDInitialRatio * _initialWidth * ratio;
		if(screenSetting == "Right")
		{
			_xHudOffset *= -1.0f;
		}
		
	}
	

	#region BunkerIcon update
	void DisplayBorderIconForBunker()
	{
		// The bunker is tested 5 units above its pivot against the full screen (limit 1.0), while
		// enemies use a lower top limit.
		Vector3 screenPosition = WorldToScreenPosition( Bunker.Instance.transform.position + 5.0f * Vector3.up );
		if( IsOutside( screenPosition, 1.0f ) )
		{
			// On the first outside frame the icon appears at a thousandth of its size and is
			// flagged as animating. Later frames add its full size times deltaTime * 10, so it
			// reaches full size in about 0.1 s, about 7 frames at 60 fps. There it is clamped to
			// full size and the animation stops.
			if ( !_bunkerIconIsActive )
			{
				_localBunkerIcon.SetActive( true );
				_bunkerIconIsActive = true;
				_bunkerIconIsAnimating = true;
				
				Vector2 setScale = _bunkerIconScale * 0.001f;
				_localBunkerIcon.transform.localScale = new Vector3( setScale.x, setScale.y, 1f );
			}
			else if ( _bunkerIconIsAnimating )
			{
				Vector3 currentScale = _localBunkerIcon.transform.localScale;
				Vector3 targetedScale = currentScale + new Vector3( _bunkerIconScale.x, _bunkerIconScale.y, 0.0f) * Time.deltaTime * 10f;
				if ( targetedScale.x >= _bunkerIconScale.x )
				{
					targetedScale = new Vector3( _bunkerIconScale.x, _bunkerIconScale.y, 1f );
					_bunkerIconIsAnimating = false;
				}
				_localBunkerIcon.transform.localScale = targetedScale;
			}
			// The bunker's current scale shrinks the clamp rectangle so the icon stays inside the
			// screen; rotate is false, so the icon keeps its rotation.
			ProjectAnIconOnBorder( _localBunkerIcon, screenPosition, _localBunkerIcon.transform.localScale, _hudCamera.farClipPlane - _bunkerIconZValueFromFarClip, false );

		}
		else
		{
			// Back in view, an active icon shrinks at the same rate and is still placed on the
			// border until its x scale reaches zero. Then it is hidden and reset to the thousandth
			// scale for the next grow.
			if ( _bunkerIconIsActive )
			{
				Vector3 currentScale = _localBunkerIcon.transform.localScale;
				Vector3 targetedScale = currentScale - new Vector3( _bunkerIconScale.x, _bunkerIconScale.y, 0.0f) * Time.deltaTime * 10f;
				if ( targetedScale.x <= 0f )
				{
					_localBunkerIcon.SetActive( false );
					_bunkerIconIsActive = false;
					
					Vector2 setScale = _bunkerIconScale * 0.001f;
					_localBunkerIcon.transform.localScale = new Vector3( setScale.x, setScale.y, 1f );
				}
				else
				{
					_localBunkerIcon.transform.localScale = targetedScale;
				}
				ProjectAnIconOnBorder( _localBunkerIcon, screenPosition, _localBunkerIcon.transform.localScale, _hudCamera.farClipPlane - _bunkerIconZValueFromFarClip, false );
			}
		}
	}
	#endregion
	
	#region EnnemyIcon update
	void DisplayBorderIconsForEnemies()
	{
		// With icons off, both pools are set to zero in use and no icon is placed.
		if ( !_displayBorderIcons )
		{
			_yellowIconPool.NbInUseInstance = 0;
			_redIconPool.NbInUseInstance = 0;
			return;
		}
		
		int redCount = 0;
		int yellowCount = 0;
		
		float redIconZValue = _hudCamera.farClipPlane - _redIconZValueFromFarClip;
		float yellowIconZValue = _hudCamera.farClipPlane - _yellowIconZValueFromFarClip;
		
		// Enemies above 0.9 in y already count as outside, so the top band of the screen gets
		// icons; the other edges use the full -1 to 1 range.
		float limitUp = 0.9f;
		
		// Each active enemy is tested 5 units above its pivot, and only the ground state (red
		// icon) and walking state (yellow icon) get one.
		foreach(GameObject pooled in WaveManager.Instance.ActiveEnnemies)
		{
			Vector3 screenPosition = WorldToScreenPosition( pooled.transform.position + new Vector3( 0f, 5f, 0f ) );
			
			Character character = pooled.GetComponent<Character>();
			Character.ECharacterState enemyState = character.CharacterState;
			
			bool isOutside = IsOutside( screenPosition, limitUp );
			
			if ( isOutside )
			{
				if ( enemyState == Character.ECharacterState.E_CHARACTER_STATE_GROUND || enemyState == Character.ECharacterState.E_CHARACTER_STATE_WALKING )
				{
					GameObject icon;
					float zValue;
					
					Vector3 scale = Vector3.one;
					
					if ( enemyState == Character.ECharacterState.E_CHARACTER_STATE_GROUND )
					{
						zValue = redIconZValue;
						float timeSinceLastShot = character.controller.GetController<CharacterControllerShooting>().TimeSinceLastShot;
						// Red icons pulse after a shot: the scale is multiplied by 1 + curve(time
						// since last shot) until that time passes the curve's last key, and by 1
						// when the curve has no keys. A curve value of 0.5 at 0.1 s draws the icon
						// at 1.5 times its size.
						float tempCoef = (_redDotBumbAnimation.length == 0 || timeSinceLastShot >= _redDotBumbAnimation[_redDotBumbAnimation.length - 1].time) ? 1f : 1f + _redDotBumbAnimation.Evaluate(timeSinceLastShot);
						scale = new Vector3( _redIconScale.x * tempCoef, _redIconScale.y * tempCoef, 1f );
						
						// Icons are taken by index in order; when the pool gives null for the next
						// index, this enemy gets no icon and the count does not advance.
						icon = _redIconPool[redCount];
						if ( icon != null )
						{
							redCount++;
						}
						else
						{
							continue;
						}
					}
					else
					{
						zValue = yellowIconZValue;
						scale = new Vector3( _yellowIconScale.x, _yellowIconScale.y, 1f );
						
						icon = _yellowIconPool[yellowCount];
						if ( icon != null )
						{
							yellowCount++;
						}
						else
						{
							continue;
						}
					}

					// Enemy icons are projected onto the full -1 to 1 border with no margin for
					// their size, unlike the bunker icon.
					Vector3 computedScreenPosition = ProjectPositionOnScreenBorder( screenPosition );
							
					// x is shifted by the HUD offset and multiplied by the aspect so horizontal
					// units match vertical ones; y is used as is.
					float iconHorizPosition = ( computedScreenPosition.x + _xHudOffset ) * _gameCameraRatio;	
					float iconVertPosition = computedScreenPosition.y;
					Vector2 v1 = Vector2.right;
					// Vector2.Angle is unsigned (0 to 180), so the sign comes from y: (1, 1) gives
					// 45 and (1, -1) gives -45. The icon turns by this angle about z to face away
					// from the screen center.
					float angle_ = Vector2.Angle( v1, new Vector2 ( iconHorizPosition, iconVertPosition ) );
					angle_ = ( iconVertPosition > 0.0f ) ? angle_ : -angle_;
					
					//
					icon.transform.rotation = Quaternion.AngleAxis( angle_, Vector3.forward );
					icon.transform.position = new Vector3( iconHorizPosition, iconVertPosition, zValue ) + _baseHudCameraPosition;
					icon.transform.localScale = scale;
				}
			}
		}
		
		// The number of icons used this frame is written to each pool after the loop.
		_yellowIconPool.NbInUseInstance = yellowCount;
		_redIconPool.NbInUseInstance = redCount;
	}
	#endregion
	
	#region CrateFeedback update
	/// <summary>
	/// An unknown reward type logs an error and shows nothing.
	/// </summary>
	void CrateRewardHasBeenEarned( Crate sender, CratePattern.ERewardType eRewardType, int amount )
	{
		Pool usedPool;
		
		switch( eRewardType )
		{		
			case CratePattern.ERewardType.REWARD_TYPE_AMMO: usedPool = _crateAmmoPool; break;
 			case CratePattern.ERewardType.REWARD_TYPE_DOLLARS: usedPool = _crateDollarsPool; break;
			case CratePattern.ERewardType.REWARD_TYPE_HEALTH: usedPool = _crateHealthPool; break;
			case CratePattern.ERewardType.REWARD_TYPE_WAR_GOODIES: usedPool = _crateWarGoodyPool; break;
			default:
				ValbezoDebug.LogError( "[OnScreenIcons] Unknown reward type!" );
				return;
		}
		
		if ( usedPool != null )
		{
			GameObject newFx = usedPool.GetInstance();
			if ( newFx != null )
			{
				SimpleFx simpleFx = newFx.GetComponent<SimpleFx>();
				if ( simpleFx != null )
				{
					simpleFx.transform.position = sender.transform.position;
					// The callback captures the chosen pool, so the finished effect goes back to
					// the pool it came from.
					simpleFx.StartFx( delegate(GameObject theFx) 
					{
						usedPool.DisposeInstance(theFx);
					} );
				}
				else
				{
					// An instance without SimpleFx is returned to its pool at once.
					ValbezoDebug.LogError( "[HUDInGameOnScreenIcons] Should not be here!" );
					usedPool.DisposeInstance( newFx );
				}
			}
		}
	}
	#endregion
	
	/* Private */
	[SerializeField]
	private GameObject		_bunkerIconPrefab			= null;

	private GameObject		_localBunkerIcon					= null;
	/// <summary>
	/// Active is true while the bunker icon is shown (growing, full or shrinking); animating is
	/// true only while it grows.
	/// </summary>
	private bool			_bunkerIconIsActive					= false;
	private bool			_bunkerIconIsAnimating				= false;

    private float           _gameCameraRatio                    = 0.0f;
    private float           _xHudOffset                       	= 0.0f;
    private Camera          _gameCamera                         = null;
	private Camera			_hudCamera							= null;
	private Vector3			_baseHudCameraPosition				= Vector3.zero;
	
	[SerializeField]
	bool _displayBorderIcons = true;
	
	/// <summary>
	/// Depths just under the HUD camera's far clip distance, 0.05, 0.1 and 0.15 in, so yellow, red
	/// and bunker icons sit at distinct depths.
	/// </summary>
	private float _yellowIconZValueFromFarClip = 0.05f;
	private float _redIconZValueFromFarClip = 0.1f;
	private float _bunkerIconZValueFromFarClip = 0.15f;
	
	[SerializeField]
	private OrderedPoolWrapper _redIconPool = new OrderedPoolWrapper();
	[SerializeField]
	private OrderedPoolWrapper _yellowIconPool = new OrderedPoolWrapper();
	
	[SerializeField]
	private Vector2 _redIconPixelSize = new Vector2( 20f, 20f );
	[SerializeField]
	private Vector2 _yellowIconPixelSize = new Vector2( 20f, 20f );
	
	[SerializeField]
	private AnimationCurve _redDotBumbAnimation = new AnimationCurve();
	
	private Vector2 _redIconScale = new Vector2( 0f, 0f );
	private Vector2 _yellowIconScale = new Vector2( 0f, 0f );

	
	[SerializeField]
	private Vector2 _bunkerIconPixelSize = new Vector2( 20f, 20f );
	private Vector2 _bunkerIconScale = new Vector2( 0f, 0f );

	[SerializeField]
	private UIWidget RefSpriteForHUDWidth;

	private UIRoot _root;

	private float _HUDInitialRatio;
	private float _initialWidth;

	// Customers acquired icon pools
	[SerializeField]
	private Pool	_crateAmmoPool		= new Pool();
	[SerializeField]
	private Pool	_crateDollarsPool	= new Pool();
	[SerializeField]
	private Pool	_crateHealthPool	= new Pool();
	[SerializeField]
	private Pool	_crateWarGoodyPool	= new Pool();
	
	#region help function
	/// <summary>
	/// Maps a world point so the visible screen spans -1 to 1 on both axes: viewport (0.75, 0.25)
	/// becomes (0.5, -0.5). A point with viewport z at or below 0 has all its coordinates negated
	/// first.
	/// </summary>
	Vector3 WorldToScreenPosition( Vector3 worldPosition )
	{
		Vector3 viewportPosition = _gameCamera.WorldToViewportPoint( worldPosition );
		
		viewportPosition *= ( viewportPosition.z <= 0.0f ) ? -1.0f : 1.0f;
		viewportPosition = viewportPosition * 2.0f - Vector3.one;
		
		return viewportPosition;
	}

	/// <summary>
	/// True when x leaves -1..1 or y leaves -1..upLimit.
	/// </summary>
	bool IsOutside( Vector3 vViewportPos, float upLimit )
	{
		return	!( vViewportPos.y <= upLimit &&
				vViewportPos.y >= -1.0f &&
				vViewportPos.x >= -1.0f &&
				vViewportPos.x <= 1.0f );
	}

	/// <summary>
	/// Same test on a rectangle shrunk by the icon's scale, with the x margin divided by the aspect
	/// because icon x is later multiplied by it.
	/// </summary>
	bool IsOutside( Vector3 vViewportPos, Vector2 scale )
	{
		return !( vViewportPos.y <= 1f - scale.y && 
				vViewportPos.y >= -1f + scale.y &&
				vViewportPos.x >= -1f + scale.x / (_gameCameraRatio) && 
				vViewportPos.x <= 1f - scale.x / (_gameCameraRatio));
	}
	
	/// <summary>
	/// Projects the icon on border.
	/// </summary>
	/// <param name='icon'>
	/// UI element
	/// </param>
	/// <param name='viewportPosition'>
	/// target viewport position
	/// </param>
	/// <param name='scale'>
	/// icon scale in screen pixels
	/// </param>
	/// <param name='zValue'>
	/// Z component of icon
	/// </param>
	/// <param name='rotate'>
	/// rotate the icon toward point ?
	/// </param>
	void ProjectAnIconOnBorder( GameObject icon, Vector3 viewportPosition, Vector2 scale, float zValue, bool rotate )
	{	
		// Scale 0.0185 with aspect 16/9 gives a clamp of (0.9896, 0.9815), which keeps the whole
		// icon on screen.
		Vector2 clampRatio;
		clampRatio.x = 1f - scale.x / (_gameCameraRatio);
		clampRatio.y = 1f - scale.y;
		
		// No inside test is made here, so a point inside the rectangle is also pushed out onto its
		// edge.
		Vector3 computedScreenPosition = ProjectPositionOnScreenBorderWithClampRatio( viewportPosition, clampRatio );
		
		float iconHorizPosition = ( computedScreenPosition.x + _xHudOffset ) * _gameCameraRatio;	
		float iconVertPosition = computedScreenPosition.y;

		if(rotate)
		{
			Vector2 v1 = Vector2.right;
			float angle_ = Vector2.Angle( v1, new Vector2 ( iconHorizPosition, iconVertPosition ) );
			angle_ = ( iconVertPosition > 0.0f ) ? angle_ : -angle_;
			icon.transform.rotation = Quaternion.AngleAxis( angle_, Vector3.forward );
		}
			
		icon.transform.position = new Vector3( iconHorizPosition, iconVertPosition, zValue ) + _baseHudCameraPosition;
	}

	/// <summary>
	/// Clamps the an icon on border.
	/// </summary>
	/// <param name='icon'>
	/// UI element
	/// </param>
	/// <param name='viewportPosition'>
	/// target viewport position
	/// </param>
	/// <param name='scale'>
	/// icon scale in screen pixels
	/// </param>
	/// <param name='zValue'>
	/// Z component of icon
	/// </param>
	/// <param name='rotate'>
	/// rotate the icon toward point ?
	/// </param>
	void ClampAnIconOnBorder( GameObject icon, Vector3 viewportPosition, Vector2 scale, float zValue, bool rotate )
	{		
		Vector2 clampRatio;
		clampRatio.x = 1f - scale.x / (_gameCameraRatio);
		clampRatio.y = 1f - scale.y;
		
		// Unlike ProjectAnIconOnBorder, a point already inside the shrunk rectangle keeps its
		// position; only outside points are projected.
		Vector3 computedScreenPosition = viewportPosition;
		
		if( IsOutside( viewportPosition, scale ) )
		{
			computedScreenPosition = ProjectPositionOnScreenBorderWithClampRatio( viewportPosition, clampRatio );
		}
		
		float iconHorizPosition = ( computedScreenPosition.x + _xHudOffset ) * _gameCameraRatio;	
		float iconVertPosition = computedScreenPosition.y;

		if(rotate)
		{
			Vector2 v1 = Vector2.right;
			float angle_ = Vector2.Angle( v1, new Vector2 ( iconHorizPosition, iconVertPosition ) );
			angle_ = ( iconVertPosition > 0.0f ) ? angle_ : -angle_;
			icon.transform.rotation = Quaternion.AngleAxis( angle_, Vector3.forward );
		}
			
		icon.transform.position = new Vector3( iconHorizPosition, iconVertPosition, zValue ) + _baseHudCameraPosition;
	}

	
	/// <summary>
	/// Projects the position on screen border.
	/// </summary>
	/// <returns>
	/// The position on screen border.
	/// </returns>
	/// <param name='viewportPos'>
	/// Viewport position.
	/// </param>
	Vector3 ProjectPositionOnScreenBorderWithClampRatio( Vector3 viewportPos, Vector2 clampRatio )
	{	
		// The point is scaled along its ray from the center until it meets the chosen edge: with
		// clamp (0.99, 0.98), (2, 0.5) is on the right, k = 0.99 / 2 = 0.495, giving (0.99,
		// 0.2475).
		OutsideLocation eOutsideLocation = WhichSide( viewportPos, clampRatio );
		
		switch ( eOutsideLocation )
		{
			case OutsideLocation.E_BOT:
				float k = -clampRatio.y / viewportPos.y;
				viewportPos.y = -clampRatio.y;
				viewportPos.x *= k;
				break;
			case OutsideLocation.E_TOP:
				k = clampRatio.y / viewportPos.y;
				viewportPos.y = clampRatio.y;
				viewportPos.x *= k;
				break;
			case OutsideLocation.E_LEFT:
				k = -clampRatio.x / viewportPos.x;
				viewportPos.x = -clampRatio.x;
				viewportPos.y *= k;
				break;
			case OutsideLocation.E_RIGHT:
				k = clampRatio.x / viewportPos.x;
				viewportPos.x = clampRatio.x;
				viewportPos.y *= k;
				break;	
		}
		
		return viewportPos;
	}
	
	/// <summary>
	/// Same projection on the unshrunk square: (2, 0.5) gives right, k = 0.5, (1, 0.25); (0.5, -3)
	/// gives bottom, k = 1/3, (0.167, -1).
	/// </summary>
	Vector3 ProjectPositionOnScreenBorder( Vector3 viewportPos )
	{	
		OutsideLocation eOutsideLocation = WhichSide( viewportPos );
		
		switch ( eOutsideLocation )
		{
			case OutsideLocation.E_BOT:	
				float k = -1f / viewportPos.y;
				viewportPos.y = -1f;
				viewportPos.x *= k;
				break;
			case OutsideLocation.E_TOP:
				k = 1f / viewportPos.y;
				viewportPos.y = 1f;
				viewportPos.x *= k;
				break;
			case OutsideLocation.E_LEFT:
				k = -1f / viewportPos.x;
				viewportPos.x = -1f;
				viewportPos.y *= k;
				break;
			case OutsideLocation.E_RIGHT:
				k = 1f / viewportPos.x;
				viewportPos.x = 1f;
				viewportPos.y *= k;
				break;	
		}
		
		return viewportPos;
	}
	
	OutsideLocation WhichSide( Vector3 vViewportPos, Vector2 clampRatio )
	{
		Vector2 computedPos = new Vector2( vViewportPos.x, vViewportPos.y );
		
		// Dividing by the clamp ratio stretches the rectangle back to a square, so the diagonal
		// tests run through its corners.
		computedPos.x /= clampRatio.x;
		computedPos.y /= clampRatio.y;
		
		bool bIsUpFromBotomLeftToTopRight = computedPos.y <= -computedPos.x;
		bool bIsUpFromBotomRigtToTopLeft = computedPos.x <= computedPos.y;
		
		return !bIsUpFromBotomLeftToTopRight ? 
				( bIsUpFromBotomRigtToTopLeft ? OutsideLocation.E_TOP : OutsideLocation.E_RIGHT ) :
				( bIsUpFromBotomRigtToTopLeft ? OutsideLocation.E_LEFT : OutsideLocation.E_BOT );
	}

	OutsideLocation WhichSide( Vector3 viewportPos )
	{	
		// The diagonals y = -x and y = x split the plane into four edge regions. Points exactly on
		// a diagonal resolve as follows: (1, 1) is top, (1, -1) is bottom, and (-1, 1), (-1, -1)
		// and the center are left.
		bool bIsUpFromBotomLeftToTopRight = viewportPos.y <= -viewportPos.x;
		bool bIsUpFromBotomRigtToTopLeft = viewportPos.x <= viewportPos.y;
		
		return !bIsUpFromBotomLeftToTopRight ? 
				( bIsUpFromBotomRigtToTopLeft ? OutsideLocation.E_TOP : OutsideLocation.E_RIGHT ) :
				( bIsUpFromBotomRigtToTopLeft ? OutsideLocation.E_LEFT : OutsideLocation.E_BOT );
	}
	#endregion
}
