/*
 * Casts a ray from a 2D cursor position into the scene through one shared, lazily created
 * instance. It records the nearest hittable object, the nearest ground point and whether a
 * contextual power collider was crossed. Init must receive the game camera before
 * ComputeInGameTarget is used: it turns four layer names into masks and stores the camera. Each
 * ComputeInGameTarget call clears the previous results, updates the cursor position and its move,
 * then routes every hit by layer into FindHittable and FindGround, which keep the closest by
 * distance. ResetBeganPosition copies the current results into a separate began-gesture snapshot
 * that later calls leave unchanged.
 */
using UnityEngine;

public class InGameCursor
{
	private InGameCursor()
	{
	}

	/* Singleton */
	public static InGameCursor Instance
	{
		get
		{
			// The constructor is private, so this first-access creation is the only way an
			// instance is made.
			if ( _instance == null )
			{
				_instance = new InGameCursor();
			}
			return _instance;
		}
	}
	
	public bool IsOnHittable { get { return (_raycastedHittable != null); } }
	public Hittable ClosestHittable { get { return _raycastedHittable; } }
	public Vector3 PositionOnClosestHittable { get { return _positionOnHittable; } }
	public bool IsOnHittableGround { get { return _hittableTerrain; } }
	public bool IsOnGround { get { return _hasHitGround; } }
	public Vector3 PositionOnClosestGround { get { return _positionOnGround; } }
	public bool IsOnContextualPower { get { return _hasHitContextual; } }
	public Vector2 ScreenSpacePosition { get { return _screenSpacePosition; } }
	
	/// <summary>
	/// These convert the stored pixel value on every read, so they follow the current Screen size.
	/// </summary>
	public Vector2 CameraSpacePosition { get { return ScreenSpaceToCameraSpace(_screenSpacePosition); } }
	public Vector2 CenteredScreenSpacePosition { get { return ScreenSpaceToCenteredScreenSpace(_screenSpacePosition); } }	
	public Vector2 ScreenSpaceMove { get { return _screenSpaceMove; } }
	/// <summary>
	/// ScreenSpaceToCameraSpace subtracts one, which is added back because a move is a difference:
	/// a 96-pixel move on a 1920-wide screen gives 96 * 2 / 1920 = 0.1.
	/// </summary>
	public Vector2 CameraSpaceMove { get { return ScreenSpaceToCameraSpace(_screenSpaceMove) + Vector2.one; } }
	/// <summary>
	/// The centering offset cancels in a difference, so the raw pixel move is already the centered
	/// move.
	/// </summary>
	public Vector2 CenteredScreenSpaceMove { get { return _screenSpaceMove; } }
	
	public bool WasOnHittableOnBeganGesture { get { return (_raycastedHittableOnBeganGesture != null); } }
	public Hittable ClosestHittableOnBeganGesture { get { return _raycastedHittableOnBeganGesture; } }
	public Vector3 PositionOnClosestHittableOnBeganGesture { get { return _positionOnHittableOnBeganGesture; } }
	public bool WasOnGroundOnBeganGesture { get { return _hasHitGroundOnBeganGesture; } }
	public Vector3 PositionOnClosestGroundOnBeganGesture { get { return _positionOnGroundOnBeganGesture; } }
	public bool WasOnContextualPowerOnBeganGesture { get { return _hasHitContextualOnBeganGesture; } }
	public Vector2 ScreenSpacePositionOnBeganGesture { get { return _screenSpacePositionOnBeganGesture; } }
	
	public Vector2 CameraSpacePositionOnBeganGesture { get { return ScreenSpaceToCameraSpace(_screenSpacePositionOnBeganGesture); } }
	public Vector2 CenteredScreenSpacePositionOnBeganGesture { get { return ScreenSpaceToCenteredScreenSpace(_screenSpacePositionOnBeganGesture); } }
    
	void ResetRaycastResults( Vector2 screenPosition )
	{
		_hittableTerrain = false;
		
		_raycastedHittable = null;
		// Distances return to infinity and flags to false, so the first hit of each kind in the
		// next cast is always taken.
		_raycastedHittableDistance = float.PositiveInfinity;
		_positionOnHittable = Vector3.zero;
		
		_hasHitGround = false;
		_raycastedGroundDistance = float.PositiveInfinity;
		_positionOnGround = Vector3.zero;
		
		_hasHitContextual = false;
		// The move is measured from the previous call's position before that position is replaced;
		// the first call measures from zero.
		_screenSpaceMove = screenPosition - _screenSpacePosition;
		_screenSpacePosition = screenPosition;
	}
	
	void CopyCurrentRaycastResultsToBeganGestureResults()
	{
		_raycastedHittableOnBeganGesture = _raycastedHittable;
		_raycastedHittableDistanceOnBeganGesture = _raycastedHittableDistance;
		_positionOnHittableOnBeganGesture = _positionOnHittable;
		
		_hasHitGroundOnBeganGesture = _hasHitGround;
		_raycastedGroundDistanceOnBeganGesture = _raycastedGroundDistance;
		_positionOnGroundOnBeganGesture = _positionOnGround;
		
		_hasHitContextualOnBeganGesture = _hasHitContextual;
		_screenSpacePositionOnBeganGesture = _screenSpacePosition;
	}

	/// <summary>
	/// (960, 540) on a 1920x1080 screen gives (0, 0), and (0, 0) gives (-1, -1).
	/// </summary>
	static Vector2 ScreenSpaceToCameraSpace( Vector2 screenPosition )
	{
		Vector2 worldPosition = screenPosition;
		worldPosition.x *= 2f / Screen.width;
		worldPosition.y *= 2f / Screen.height;
		return worldPosition - Vector2.one;
	}
	
	/// <summary>
	/// (960, 540) on a 1920x1080 screen gives (0, 0), and (0, 0) gives (-960, -540).
	/// </summary>
	static Vector2 ScreenSpaceToCenteredScreenSpace( Vector2 screenPosition )
	{
		return screenPosition - new Vector2( Screen.width * 0.5f, Screen.height * 0.5f );
	}
	
	/// <summary>
	/// Inits the In Game cursor.
	/// </summary>
	/// <param name='camera'>
	/// main engaged game camera.
	/// </param>
	public void Init( Camera camera )
	{
		
		// Each mask has one bit at its layer's index, and _allMask joins all four so a single cast
		// finds every kind.
		_hittableLayer    = LayerMask.NameToLayer( "Hittable" );
		_contextualPowerLayer = LayerMask.NameToLayer( "ContextualPower" );
        _staticGameplayObjectLayer = LayerMask.NameToLayer("StaticGameplayObject");
		_terrainLayer = LayerMask.NameToLayer( "Terrain" );
		
		_hittableMask            = (1 << _hittableLayer);
		_contextualPowerMask     = (1 << _contextualPowerLayer);
        _staticGameplayObjectMask = (1 << _staticGameplayObjectLayer);
		_terrainMask             = (1 << _terrainLayer);
        _allMask = _hittableMask | _contextualPowerMask | _staticGameplayObjectMask | _terrainMask;
		_groundMask = _staticGameplayObjectMask | _terrainMask;
		
		_camera = camera;
		_init = true;
		
	}
	
	/// <summary>
	/// Computes the target.
	/// </summary>
	/// <param name='cursor2d'>
	/// Cursor screen position
	/// </param>
	public void ComputeInGameTarget( Vector2 cursor2d )
	{
        if (!_init)
        {
            ValbezoDebug.LogError("[InGameCursor] Asked to find a target but has not yet been initialized.");
        }
        Vector3 localPosition;
        // A camera rendering to a texture needs texture pixels: cursor (800, 600) on a 1920x1080
        // screen with a 960x540 texture becomes (400, 300).
        if (_camera.targetTexture != null)
        {
            localPosition = new Vector3(_camera.targetTexture.width * cursor2d.x / Screen.width, _camera.targetTexture.height * cursor2d.y / Screen.height, 0f);
        }
        else
        {
            localPosition = new Vector3(cursor2d.x, cursor2d.y, 0f);
        }
		// Results are reset with the unscaled cursor, so the stored position and move stay in
		// screen pixels.
		ResetRaycastResults( cursor2d );
		Ray ray = _camera.ScreenPointToRay( localPosition );
		
		// RaycastAll does not order its hits, so the Find methods compare distances instead of
		// taking the first; the ray is 400 units long.
		RaycastHit[] hits = Physics.RaycastAll( ray, INGAMECURSOR_MAX_DIST, _allMask );
		
		foreach ( RaycastHit hit in hits )
		{
			int HitLayer = hit.collider.gameObject.layer;
			
			if ( HitLayer == _hittableLayer )
			{
				FindHittable( hit, false );
			}
			else if ( HitLayer == _staticGameplayObjectLayer )
			{
				FindGround( hit );
			}
			else if ( HitLayer == _terrainLayer )
			{
				// Terrain counts both as a hittable, flagged as terrain, and as ground; static
				// gameplay objects count only as ground.
				FindHittable( hit, true );
				FindGround( hit );
			}
			else if( HitLayer == _contextualPowerLayer )
			{
				_hasHitContextual = true;
			}
			else
			{
				ValbezoDebug.LogError( "[InGameCursor] Unknown layer!" );
			}
		}
	}
	
	/// <summary>
	/// Resets the began raycast results, as if the gesture had begun now.
	/// </summary>
	public void ResetBeganPosition()
	{
		// Call after ComputeInGameTarget, so the snapshot holds this cast's results.
		CopyCurrentRaycastResultsToBeganGestureResults();
	}

	//
	// PRIVATE
    private static int _hittableLayer = 0;              // Hittable
	/// <summary>
	/// Layer indices and masks are static, set by Init and shared by every caller.
	/// </summary>
	private static int _contextualPowerLayer = 0;       // ContextualPower
    private static int _staticGameplayObjectLayer = 0;  // StaticGameplayObject
    private static int _terrainLayer = 0;               // Terrain

	private static int _hittableMask                = 0;
	private static int _contextualPowerMask         = 0;
    private static int _staticGameplayObjectMask    = 0;
	private static int _terrainMask                 = 0;
	private static int _groundMask                  = 0;

    private static int _allMask                     = 0;

	private static InGameCursor _instance = null;
	
	//
	private Hittable _raycastedHittable             = null;
	/// <summary>
	/// Hit distance of the stored hittable, so a nearer hit can replace it.
	/// </summary>
	private float _raycastedHittableDistance        = float.PositiveInfinity;
	private Vector3 _positionOnHittable             = Vector3.zero;
	private bool _hittableTerrain                   = false;

    //
    private bool _hasHitGround                      = false;
	private float _raycastedGroundDistance          = float.PositiveInfinity;
	private Vector3 _positionOnGround               = Vector3.zero;

    //
	private bool _hasHitContextual                  = false;
	
	//
	private Vector2 _screenSpacePosition            = Vector2.zero;
	private Vector2 _screenSpaceMove                = Vector2.zero;
	
	//
	private Hittable _raycastedHittableOnBeganGesture   = null;
	private float _raycastedHittableDistanceOnBeganGesture = float.PositiveInfinity;
	private Vector3 _positionOnHittableOnBeganGesture   = Vector3.zero;
	
	//
	private bool _hasHitGroundOnBeganGesture            = false;
	private float _raycastedGroundDistanceOnBeganGesture = float.PositiveInfinity;
	private Vector3 _positionOnGroundOnBeganGesture     = Vector3.zero;
	
	//
	private bool _hasHitContextualOnBeganGesture        = false;
	
	//
	private Vector2 _screenSpacePositionOnBeganGesture  = Vector2.zero;
	
	private Camera _camera = null;
	private bool _init = false;
	
	/// <summary>
	/// Ray length in world units for each cast.
	/// </summary>
	const float INGAMECURSOR_MAX_DIST     = 400f;
	
	private void FindHittable( RaycastHit hit, bool terrain )
	{
		// A hit replaces the stored hittable only when none is stored or it is nearer. The
		// Hittable is looked up on the collider's object and its parents, and a hit without one
		// changes nothing.
		if ( _raycastedHittable == null || _raycastedHittableDistance > hit.distance )
		{
			Hittable potentialHittable = hit.collider.GetComponentInParent<Hittable>();
			if ( potentialHittable != null )
			{
				_raycastedHittableDistance = hit.distance;
				_raycastedHittable = potentialHittable;
				_positionOnHittable = hit.point;
				// Records whether the chosen hittable came from the terrain layer; a nearer
				// non-terrain hit clears it.
				_hittableTerrain = terrain;
			}
		}
	}

	/// <summary>
	/// Finds the ground(s) under the cursor(ray from screen to 3d world space originating from the cursor position)
	/// </summary>
	/// <param name='hit'>
	/// Hit.
	/// </param>
	private void FindGround( RaycastHit hit )
	{
		// Keeps the nearest ground point among static gameplay objects and terrain hits.
		if ( !_hasHitGround || hit.distance < _raycastedGroundDistance )
		{
			_raycastedGroundDistance = hit.distance;
			_hasHitGround = true;
			_positionOnGround = hit.point;
		}
	}
}
