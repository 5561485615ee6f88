/*
 * Turns the gesture states reported by InputStateMachine into gameplay events: a tap, a camera
 * drag, a simple or double long press that loads and then slides, and a two-finger slide. An
 * entering-state handler starts a gesture only when no other gesture is active. It records the
 * gesture in _currentInGameState and subscribes a matching leaving-state handler. That handler
 * unsubscribes itself, sets the state back to NONE and fires End or Cancel. On every state-machine
 * update the terrain target moves, driven by the stick on pad and by the pointer otherwise, and
 * the active gesture gets a Move call; ResetContext cancels any running gesture on pause, on
 * leaving the playable rect and on scene exit.
 */
using UnityEngine;

/// <summary>
/// Interprets character inputs and dispatches to command events.
/// </summary>
public class InGameInputController : MonoBehaviour {

	/// <summary>
	/// Gesture in progress. NONE is the only value that lets a new gesture start (see
	/// ShouldNotBeganProcessGesture). LOAD_ states wait for a hold to finish loading, and the DRAG
	/// states follow once loading has finished or when the gesture began on a contextual power.
	/// </summary>
	private enum EInGameState {
		NONE,
		DRAG_CAMERA,
		LOAD_LONG_PRESS,
		DRAG_LONG_PRESS,
		LOAD_DOUBLE_LONG_PRESS,
		DOUBLE_DRAG_DOUBLE_LONG_PRESS,
		SIMPLE_DRAG_DOUBLE_LONG_PRESS, DRAG_DOUBLE_SLIDE }

	;

	/// <summary>
	/// Wraps one argument-less event; Tap raises it and does nothing when no handler is attached.
	/// </summary>
	public class PonctualEvents {
		// Event registration.
		public event System.Action tap;
        
		// Event spawning.
		public void Tap() {
			if (tap != null) {
				tap();
			}
		}
	}

	/// <summary>
	/// Events for a gesture that can be refused at its start. Begin returns false when nobody
	/// listens, and otherwise returns the handler's result (the last handler's if several are
	/// attached). The controller enters the drag state only on true.
	/// </summary>
	public class SlidingEvents {
		// Event registration.
		public event System.Func<bool> begin;
        
		public event System.Action move;
        
		public event System.Action end;
        
		public event System.Action cancel;
        
		// Event spawning.
		public bool Begin() {
			if (begin != null) {
				return begin();
			}

			return false;
		}
        
		public void Move() {
			if (move != null) {
				move();
			}
		}
        
		public void End() {
			if (end != null) {
				end();
			}
		}
        
		public void Cancel() {
			if (cancel!= null) {
				cancel();
			}
		}
	}

	/// <summary>
	/// Like SlidingEvents, but Begin returns the time the long-press state must stay steady before
	/// loading finishes. Callers treat any value not above zero as a refusal, including the -1
	/// returned when nobody listens.
	/// </summary>
	public class LoadingThenSlidingEvents {
		// Event registration.
		public event System.Func<float> begin;
        
		public event System.Action finishLoading;
        
		public event System.Action move;
        
		public event System.Action end;
        
		public event System.Action cancel;

		// Event spawning.
		public float Begin() {
			if (begin != null) {
				return begin();
			}

			return (-1f);
		}
        
		public void FinishLoading() {
			if (finishLoading != null) {
				finishLoading();
			}
		}
        
		public void Move() {
			if (move != null) {
				move();
			}
		}
        
		public void End() {
			if (end != null) {
				end();
			}
		}
        
		public void Cancel() {
			if (cancel!= null) {
				cancel();
			}
		}
	}

	/// <summary>
	/// Written by the transition handlers and ResetContext; read by OnStateMachineUpdate to choose
	/// which events get Move.
	/// </summary>
	private EInGameState _currentInGameState;

	/// <summary>
	/// Compared with the state passed to the next update, together with _previousGesturePosition,
	/// so that Move fires only on a change.
	/// </summary>
	private InputStateMachine.EInputState _previousState;
    
	/// <summary>
	/// True from Start until OnStartExitScene, so OnDestroy unsubscribes only when the exit-scene
	/// event has not done it already.
	/// </summary>
	private bool _registeredOnExitScene;

	[SerializeField] private GameObject _targetPrefab;
    
	/// <summary>
	/// Instance of _targetPrefab created in Awake; it marks the cursor point on the terrain and is
	/// moved on every update.
	/// </summary>
	private GameObject _target;
    
	// events
	public PonctualEvents weaponTapEvents = new PonctualEvents();
    
	public SlidingEvents cameraEvents = new SlidingEvents();
    
	public LoadingThenSlidingEvents weaponSimpleLongPressEvents = new LoadingThenSlidingEvents();
    
	public LoadingThenSlidingEvents weaponDoubleLongPressEvents = new LoadingThenSlidingEvents();
    
    ///--DLP Tap--///
	public PonctualEvents weaponDoubleLongPressTapEvents = new PonctualEvents();

    ///--Double Slide--///
    public SlidingEvents weaponDoubleSlideEvents = new SlidingEvents();

    /// <summary>
    /// Axis names copied from ControllersInputManager in Start and read with Input.GetAxis while
    /// the input type is PAD.
    /// </summary>
    private string controllerLookHorizontal;
    private string controllerLookVertical;
    // used only for new input system : looking with axis (joysticks)
    private float _horizontalInputJoystick = 0;
    private float _verticalInputJoystick = 0;
    // used to compare to the new input system ( with joysticsk ) , the values considered as changing
    private Vector2 _previousGesturePosition = Vector2.zero;
    /// <summary>
    /// Stick direction for this frame, mapped to x and z with the horizontal axis negated.
    /// </summary>
    private Vector3 _cursorFrameMove = Vector3.zero;
    /// <summary>
    /// Units per second at full stick deflection: an axis value of 1 at 60 fps moves 1 * (1/60) *
    /// 60 = 1 unit per frame.
    /// </summary>
    private float cursorSpeed = 60f;
    // tmp
    public static float reverse = 1;

    #region Bounds

    /// <summary>
    /// Gestures start only while the last gesture position lies inside this screen-space rect, and
    /// Move is forwarded only then. The default spans a very large area, so every on-screen point
    /// passes until PlayableRect is assigned.
    /// </summary>
    private static Rect _playableRect = new Rect( 0, 0, 1000000000000 , 100000000000000000 );
	
	public static Rect PlayableRect {
		get { return _playableRect; }
		set { _playableRect = value; }
	}

	#endregion

	#region Singleton

	/// <summary>
	/// Set in Awake and cleared in OnDestroy; Instance reaches this controller through it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// Unsubscribes first if the exit-scene event never fired, then dismisses the accessor; after
	/// this, Instance returns null.
	/// </summary>
	void OnDestroy() {
		if( _registeredOnExitScene ) {
			OnStartExitScene();
		}

		_accessor.DismissAccessor();
		_accessor = null;
	}

	/// <summary>
	/// Null while no accessor is held, that is, before Awake or after OnDestroy.
	/// </summary>
	public static InGameInputController Instance { get {
			return (_accessor == null)?null:_accessor.InGameSceneInstance.InGameInputControllerInstance;
		} }	

	#endregion

	#region Unity
	/// <summary>
	/// Registers on the scene in Awake, so other components can reach Instance from their Start.
	/// </summary>
	void Awake() {
		_accessor = InGameScene.GetInGameSceneAccessor();

		_accessor.InGameSceneInstance.InGameInputControllerInstance = this;
        
		_target = Instantiate(_targetPrefab) as GameObject;

	}

	// Use this for initialization
	void Start() {
		// The cursor uses the Camera on this GameObject, so the controller must sit on a camera
		// object.
		InGameCursor.Instance.Init(GetComponent<Camera>());

		InGameScene.PauseEvent += ResetContext;
		InGameScene.ResumeEvent += OnResume;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		// Marks the subscriptions below as live, so OnDestroy knows to undo them.
		_registeredOnExitScene = true;

		InputStateMachine stateMachine = InputStateMachine.Instance;
		stateMachine.updatingStateMachine += OnStateMachineUpdate;
		stateMachine.beganPositionChanged+=OnStateMachineBeganPositionReseted;
		InputStateMachine.inputHasChanged += OnInputHasChanged;
		stateMachine[InputStateMachine.EInputState.TAP].leavingState += OnLeaveTap;
		stateMachine[InputStateMachine.EInputState.DRAG].enteringState += OnEnteringDrag;
		stateMachine[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState += OnEnteringSimpleLongPressLoading;
		stateMachine[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].enteringState += OnEnteringDoubleLongPressLoading;
        stateMachine[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState += OnEnteringDoubleDrag;

        // set cursor the first time:
        RefreshCursorTargetPosition();

        // The axis names are read here, so pad look input works only after Start has run.
        controllerLookVertical = ControllersInputManager.controllerLookVertical;
        controllerLookHorizontal = ControllersInputManager.controllerLookHorizontal;
    }

	bool IsWorldPointInScreen(Vector3 position) {
        // True when the point's viewport x and y both lie within 0..1; depth is not checked.
        Vector3 posClamped = Camera.main.WorldToViewportPoint( position );

        if(posClamped.x < 0 || posClamped.x > 1 || posClamped.y < 0 || posClamped.y > 1) {
            return false;
        }
		return true;
	}

    /// <summary>
    /// Clamps a world point to the screen edges and keeps its depth from the camera. Viewport (1.2,
    /// 0.4) becomes (1, 0.4) and is turned back into a world point at the same distance.
    /// </summary>
    Vector3 clampCursorPosition (Vector3 position) {
        Vector3 posClamped = Camera.main.WorldToViewportPoint( position );
        posClamped.x = Mathf.Clamp01(posClamped.x);
		posClamped.y = Mathf.Clamp01(posClamped.y);
		return Camera.main.ViewportToWorldPoint( posClamped );
    }

    void OnInputHasChanged(InputStateMachine.EInputType oldInputType , InputStateMachine.EInputType newInputType) {
        RefreshCursorTargetPosition();
    }

    /// <summary>
    /// Only pad input is recentred: the target jumps to the terrain under the middle of the screen.
    /// Mouse input sets the target on the next update instead.
    /// </summary>
    void RefreshCursorTargetPosition() {
        // recenter on screen when changing inputs
        if( InputStateMachine.CurrentInputType == InputStateMachine.EInputType.PAD ) {
            Vector3 screenPos = Camera.main.ViewportToScreenPoint( new Vector3(0.5f, 0.5f, 0) );
            SetCursorTargetToScreenPoint( screenPos );
        }
    }

    void SetCursorTargetToScreenPoint( Vector3 screenPos ) {
        Ray ray = Camera.main.ScreenPointToRay( screenPos );
		RaycastHit hit;
		// Raycasts only against the Terrain layer; on a miss the target keeps its previous
		// position.
		if( Physics.Raycast( ray, out hit , Mathf.Infinity , 1 << LayerMask.NameToLayer("Terrain") ) ) {
			_target.transform.position = hit.point;
		}
    }

	/// <summary>
	/// Runs once per state-machine update. It positions the cursor target, then sends Move to the
	/// active gesture when the position or input state changed inside the playable rect.
	/// </summary>
	void OnStateMachineUpdate(Vector2 gesturePosition, InputStateMachine.EInputState eCurrentState) {
		if(_target==null)
		{
			ValbezoDebug.LogWarning("[InGameInputController] Could not find target.");
			return;
		}

        Vector3 screenPosition; // cursor pos, to be set

        // if we use pad inputs
        // WARNING : dirty
        if(InputStateMachine.CurrentInputType == InputStateMachine.EInputType.PAD) {
            // reverse multiplies both axes, so a value of -1 inverts both look directions.
            _horizontalInputJoystick = Input.GetAxis( controllerLookHorizontal ) * reverse;
		    _verticalInputJoystick = - Input.GetAxis( controllerLookVertical ) * reverse;

            _cursorFrameMove = new Vector3( - _horizontalInputJoystick , 0 , _verticalInputJoystick);
            // Translate works in the target's local space by default, so the move follows the
            // target's orientation.
            _target.transform.Translate( _cursorFrameMove * Time.deltaTime * cursorSpeed );
            _target.transform.position = clampCursorPosition( _target.transform.position );

            // On pad the state machine's position is replaced by the target's screen position, so
            // change detection and the cursor follow the stick rather than a pointer.
            screenPosition = camera.WorldToScreenPoint( _target.transform.position );
            gesturePosition = new Vector2( screenPosition.x , screenPosition.y );

        } else {
            // standard mouse input
            screenPosition = Input.mousePosition;
        }

        /// if cursor changed
        bool changed = (_previousGesturePosition != gesturePosition || _previousState != eCurrentState);
		bool isInsidePlayableRect = _playableRect.Contains( gesturePosition );
        // On pad this snaps the target onto the terrain under its own screen point; with a mouse
        // it moves the target under the pointer.
        SetCursorTargetToScreenPoint(screenPosition);    
        if(!isInsidePlayableRect) {
            // Runs on every update spent outside the rect, so a gesture dragged out of it is
            // cancelled or ended at once.
            ResetContext();
        }
        
        if( changed && isInsidePlayableRect ) {
			// The in-game target is recomputed only on change, right before the active gesture's
			// Move, so handlers read a fresh target.
			InGameCursor.Instance.ComputeInGameTarget( gesturePosition );
			
			switch(_currentInGameState) {
			case EInGameState.DRAG_CAMERA:
				cameraEvents.Move();
				break;
				
			case EInGameState.LOAD_LONG_PRESS:
			case EInGameState.DRAG_LONG_PRESS:
				weaponSimpleLongPressEvents.Move();
				break;
				
			case EInGameState.LOAD_DOUBLE_LONG_PRESS:
			case EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS:
			case EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS:
				weaponDoubleLongPressEvents.Move();
				break;

            case EInGameState.DRAG_DOUBLE_SLIDE:
                weaponDoubleSlideEvents.Move();
                break;
			}
		}

        // save last positions
        _previousGesturePosition = gesturePosition;
		// Stored after dispatch so the next update compares against this frame's values.
		_previousState = eCurrentState;
	}

	void OnStateMachineBeganPositionReseted(Vector2 position) {
		InGameCursor.Instance.ResetBeganPosition();
	}

    /// <summary>
    /// Undoes every subscription made in Start. ResetContext runs in the middle so that the running
    /// gesture's leaving handler is also removed and its events are cancelled or ended.
    /// </summary>
    void OnStartExitScene() {
		InGameScene.PauseEvent -= ResetContext;
		InGameScene.ResumeEvent -= OnResume;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;

		ResetContext();

		InputStateMachine stateMachine = InputStateMachine.Instance;
		stateMachine.updatingStateMachine -= OnStateMachineUpdate;
		stateMachine.beganPositionChanged-=OnStateMachineBeganPositionReseted;
		InputStateMachine.inputHasChanged -= OnInputHasChanged;
		stateMachine[InputStateMachine.EInputState.TAP].leavingState -= OnLeaveTap;
		stateMachine[InputStateMachine.EInputState.DRAG].enteringState -= OnEnteringDrag;
		stateMachine[InputStateMachine.EInputState.LONG_PRESS_LOADING].enteringState -= OnEnteringSimpleLongPressLoading;
		stateMachine[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].enteringState -= OnEnteringDoubleLongPressLoading;
        stateMachine[InputStateMachine.EInputState.DOUBLE_DRAG].enteringState -= OnEnteringDoubleDrag;
    }

    #endregion

	#region Reset
	/// <summary>
	/// Aborts the running gesture. It removes the leaving handler that the gesture's entry
	/// subscribed, then fires that gesture's events, so no stale handler fires later.
	/// </summary>
	void ResetContext() {
		switch(_currentInGameState) {
		case EInGameState.DRAG_CAMERA:
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingCameraDrag;
			cameraEvents.Cancel();
			break;
			
		case EInGameState.LOAD_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoading;
			weaponSimpleLongPressEvents.Cancel();
			break;
			
		case EInGameState.DRAG_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingSimpleLongPressDrag;
			weaponSimpleLongPressEvents.Cancel();
			break;
			
		case EInGameState.LOAD_DOUBLE_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING].leavingState -= OnLeavingDoubleLongPressLoading;
			weaponDoubleLongPressEvents.Cancel();
			break;
			
		case EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleLongPressDoubleDrag;
			// Double long press states that are already sliding get End rather than Cancel when
			// reset.
			weaponDoubleLongPressEvents.End();
			break;

		case EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS:
			InputStateMachine.Instance[InputStateMachine.EInputState.DRAG].leavingState -= OnLeavingDoubleLongPressSimpleDrag;
			// Both handlers are removed because this state is entered either from DRAG or from
			// LONG_PRESS_LOADING, and each path subscribes a different one.
			InputStateMachine.Instance[InputStateMachine.EInputState.LONG_PRESS_LOADING].leavingState -= OnLeavingSimpleLongPressLoadingOnContextualPower;
			weaponDoubleLongPressEvents.End();
			break;

        case EInGameState.DRAG_DOUBLE_SLIDE:
            InputStateMachine.Instance[InputStateMachine.EInputState.DOUBLE_DRAG].leavingState -= OnLeavingDoubleSlideDrag;
            weaponDoubleSlideEvents.Cancel();
			break;
        }

		// Reached on every path, so a new gesture can begin afterwards.
		_currentInGameState = EInGameState.NONE;
	}

    void OnResume() {

	}

	/// <summary>
	/// True while paused, while another gesture is running, or when the last recorded position lies
	/// outside the playable rect. Every entering handler returns early on true.
	/// </summary>
	bool ShouldNotBeganProcessGesture() {
		return InGameScene.Paused || _currentInGameState != EInGameState.NONE || !_playableRect.Contains( _previousGesturePosition );
	}
	#endregion

	#region Transitions
	void OnLeaveTap(InputStateMachine.InputState sender,
	                InputStateMachine.EInputState fromState,
	                InputStateMachine.EInputStateTransition word,
	                InputStateMachine.EInputState toState) {
		if(ShouldNotBeganProcessGesture()) {
			return;
		}

		// A tap counts only when the fingers are lifted. A cursor on a contextual power routes it
		// to the double-long-press tap events.
		if( toState == InputStateMachine.EInputState.ZERO_FINGER ) {
			if( InGameCursor.Instance.IsOnContextualPower ) {
		        weaponDoubleLongPressTapEvents.Tap();
		    }
		    else {
		        weaponTapEvents.Tap();
		    }
		}
	}

	void OnEnteringDrag(InputStateMachine.InputState sender,
	                    InputStateMachine.EInputState fromState,
	                    InputStateMachine.EInputStateTransition word,
	                    InputStateMachine.EInputState toState) {
		if(ShouldNotBeganProcessGesture()) {
			return;
		}

		// A drag that began on a contextual power drives the double long press events directly,
		// without asking any Begin handler.
		if( InGameCursor.Instance.WasOnContextualPowerOnBeganGesture ) {
	        InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState += OnLeavingDoubleLongPressSimpleDrag;
			_currentInGameState = EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS;
		}
		else if(cameraEvents.Begin()) {
			InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState += OnLeavingCameraDrag;
			_currentInGameState = EInGameState.DRAG_CAMERA;
		}
	}

	void OnLeavingCameraDrag(InputStateMachine.InputState sender,
	                         InputStateMachine.EInputState fromState,
	                         InputStateMachine.EInputStateTransition word,
	                         InputStateMachine.EInputState toState) {
		// Unsubscribes itself first, so the handler fires once per camera drag.
		InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState -= OnLeavingCameraDrag;
		_currentInGameState = EInGameState.NONE;
		cameraEvents.End();
	}

	private void OnLeavingSimpleLongPressLoadingOnContextualPower(InputStateMachine.InputState sender,
	                           InputStateMachine.EInputState fromState,
	                           InputStateMachine.EInputStateTransition word,
	                           InputStateMachine.EInputState toState) {
		// The state is already SIMPLE_DRAG_DOUBLE_LONG_PRESS, so OnEnteringDrag is blocked by
		// ShouldNotBeganProcessGesture. The end of the drag is watched here instead.
		InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].leavingState -= OnLeavingSimpleLongPressLoadingOnContextualPower;
		
		if(toState == InputStateMachine.EInputState.DRAG)
		{
			InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState += OnLeavingDoubleLongPressSimpleDrag;
		}
		else
		{
			_currentInGameState = EInGameState.NONE;
		}
	}

	void OnEnteringSimpleLongPressLoading(InputStateMachine.InputState sender,
	                                      InputStateMachine.EInputState fromState,
	                                      InputStateMachine.EInputStateTransition word,
	                                      InputStateMachine.EInputState toState) {
		if(ShouldNotBeganProcessGesture()) {
			return;
		}

		if( InGameCursor.Instance.WasOnContextualPowerOnBeganGesture ) {
			// Zero steady time on a contextual power, so the long-press state does not wait for a
			// loading hold.
			InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].SteadyDuration = 0f;
			InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].leavingState += OnLeavingSimpleLongPressLoadingOnContextualPower;
			_currentInGameState = EInGameState.SIMPLE_DRAG_DOUBLE_LONG_PRESS;
		}
		else {
			// The weapon listener supplies the hold time: a value of 0.8 makes the state machine
			// need 0.8 steady seconds; 0 or -1 means no long press.
			float SteadyDuration = weaponSimpleLongPressEvents.Begin();
			if(SteadyDuration > 0f) {
				InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].SteadyDuration = SteadyDuration;
				InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].leavingState += OnLeavingSimpleLongPressLoading;
				_currentInGameState = EInGameState.LOAD_LONG_PRESS;
			}
			else {
				_currentInGameState = EInGameState.NONE;
			}
		}
	}

	void OnLeavingSimpleLongPressLoading(InputStateMachine.InputState sender,
	                                     InputStateMachine.EInputState fromState,
	                                     InputStateMachine.EInputStateTransition word,
	                                     InputStateMachine.EInputState toState) {
		InputStateMachine.Instance[ InputStateMachine.EInputState.LONG_PRESS_LOADING ].leavingState -= OnLeavingSimpleLongPressLoading;
		
		// FINGER_STEADY means the hold lasted the full loading time. The gesture then moves to
		// dragging, and its end is watched on the DRAG state.
		if(word == InputStateMachine.EInputStateTransition.FINGER_STEADY) {
			InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState += OnLeavingSimpleLongPressDrag;
			_currentInGameState = EInGameState.DRAG_LONG_PRESS;
			weaponSimpleLongPressEvents.FinishLoading();
		}
		else {
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.Cancel();
		}
	}

	void OnLeavingSimpleLongPressDrag(InputStateMachine.InputState sender,
	                                  InputStateMachine.EInputState fromState,
	                                  InputStateMachine.EInputStateTransition word,
	                                  InputStateMachine.EInputState toState) {
		InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState -= OnLeavingSimpleLongPressDrag;
		
		// Leaving DRAG with a word other than FINGER_STEADY or FINGER_MOVED ends the long press;
		// those two words cancel it.
		if(word != InputStateMachine.EInputStateTransition.FINGER_STEADY && word != InputStateMachine.EInputStateTransition.FINGER_MOVED) {
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.End();
		}
		else {
			_currentInGameState = EInGameState.NONE;
			weaponSimpleLongPressEvents.Cancel();
		}
	}

	void OnEnteringDoubleLongPressLoading(InputStateMachine.InputState sender,
	                                      InputStateMachine.EInputState fromState,
	                                      InputStateMachine.EInputStateTransition word,
	                                      InputStateMachine.EInputState toState) {
		if(ShouldNotBeganProcessGesture()) {
			return;
		}
		
		// Same scheme as the simple long press, with the double long press state and events.
		float SteadyDuration = weaponDoubleLongPressEvents.Begin();
		
		if(SteadyDuration > 0f) {
			InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING ].SteadyDuration = SteadyDuration;
			InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING ].leavingState += OnLeavingDoubleLongPressLoading;
			_currentInGameState = EInGameState.LOAD_DOUBLE_LONG_PRESS;
		}
		else {
			_currentInGameState = EInGameState.NONE;
		}
	}
	
	void OnLeavingDoubleLongPressLoading(InputStateMachine.InputState sender,
	                                     InputStateMachine.EInputState fromState,
	                                     InputStateMachine.EInputStateTransition word,
	                                     InputStateMachine.EInputState toState) {
		InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_LONG_PRESS_LOADING ].leavingState -= OnLeavingDoubleLongPressLoading;
		
		// A completed hold continues as a two-finger drag, watched on DOUBLE_DRAG.
		if(word == InputStateMachine.EInputStateTransition.FINGER_STEADY) {
			InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_DRAG ].leavingState += OnLeavingDoubleLongPressDoubleDrag;
			_currentInGameState = EInGameState.DOUBLE_DRAG_DOUBLE_LONG_PRESS;
			weaponDoubleLongPressEvents.FinishLoading();

		}
		else {
			_currentInGameState = EInGameState.NONE;
			weaponDoubleLongPressEvents.Cancel();
		}
	}

	void OnLeavingDoubleLongPressDoubleDrag(InputStateMachine.InputState sender,
	                                        InputStateMachine.EInputState fromState,
	                                        InputStateMachine.EInputStateTransition word,
	                                        InputStateMachine.EInputState toState) {
		InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_DRAG ].leavingState -= OnLeavingDoubleLongPressDoubleDrag;
		
		// Same End or Cancel rule as OnLeavingSimpleLongPressDrag.
		if(word != InputStateMachine.EInputStateTransition.FINGER_STEADY && word != InputStateMachine.EInputStateTransition.FINGER_MOVED) {
			_currentInGameState = EInGameState.NONE;
			weaponDoubleLongPressEvents.End();
		}
		else {
			_currentInGameState = EInGameState.NONE;
			weaponDoubleLongPressEvents.Cancel();
		}
	}

	void OnLeavingDoubleLongPressSimpleDrag(InputStateMachine.InputState sender,
	                                        InputStateMachine.EInputState fromState,
	                                        InputStateMachine.EInputStateTransition word,
	                                        InputStateMachine.EInputState toState) {
		InputStateMachine.Instance[ InputStateMachine.EInputState.DRAG ].leavingState -= OnLeavingDoubleLongPressSimpleDrag;

		// Same End or Cancel rule, applied to the double long press events.
		if(word != InputStateMachine.EInputStateTransition.FINGER_STEADY && word != InputStateMachine.EInputStateTransition.FINGER_MOVED) {
			_currentInGameState = EInGameState.NONE;
			weaponDoubleLongPressEvents.End();
		}
		else {
			_currentInGameState = EInGameState.NONE;
			weaponDoubleLongPressEvents.Cancel();
		}
	}

    void OnEnteringDoubleDrag(InputStateMachine.InputState sender,
                              InputStateMachine.EInputState fromState,
                              InputStateMachine.EInputStateTransition word,
                              InputStateMachine.EInputState toState) {
        if(ShouldNotBeganProcessGesture()) {
			return;
		}

		// Entered only if a listener accepts; otherwise the two-finger drag raises no events.
		if(weaponDoubleSlideEvents.Begin()) {
			InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_DRAG ].leavingState += OnLeavingDoubleSlideDrag;
			_currentInGameState = EInGameState.DRAG_DOUBLE_SLIDE;
		}
    }

    void OnLeavingDoubleSlideDrag(InputStateMachine.InputState sender,
                                  InputStateMachine.EInputState fromState,
                                  InputStateMachine.EInputStateTransition word,
                                  InputStateMachine.EInputState toState) {
		// Always ends and never cancels: a normal exit from DOUBLE_DRAG finishes the slide.
		InputStateMachine.Instance[ InputStateMachine.EInputState.DOUBLE_DRAG ].leavingState -= OnLeavingDoubleSlideDrag;
		_currentInGameState = EInGameState.NONE;
		weaponDoubleSlideEvents.End();
	}


	
	#endregion
}
