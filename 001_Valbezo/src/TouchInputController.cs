/*
 * Turns camera drag gestures, the right stick and the arrow keys into translations on the
 * CameraController of the same GameObject, and smooths a toggled zoom. Gesture callbacks from
 * InGameInputController add cursor deltas to _diff, which Update converts and clears every frame.
 * Stick and keys are read only while no drag is in progress and the callbacks are subscribed.
 * Subscription starts in Start and ends on scene exit or destroy.
 */
using UnityEngine;

public class TouchInputController : MonoBehaviour {
	
	[SerializeField]
	public float XSpeed = 10.0f;
	[SerializeField]
	public float YSpeed = 10.0f;
	[SerializeField]
	public float ZSpeed = 10.0f;
	[SerializeField]
	public float speedModifierCoefficient = 1f;
	/// <summary>
	/// Brings stick and key input, which is scaled by deltaTime, to a usable per-frame distance.
	/// </summary>
	private float _gamepadAndKeyboardCoefficient = 500f;

	public float XTarget = 4.0f;
	public float YTarget = 0.0f;
	public float ZTarget = -70.0f;

	private CameraController _cameraController;
	
	private bool _slidingFinger = false;
	private Vector2 _last = Vector2.zero;
	/// <summary>
	/// Screen-space cursor movement accumulated since the last Update.
	/// </summary>
	private Vector2 _diff = Vector2.zero;
	
	
	private float _dezoomTarget = 0f;
	private bool _zooming = false;
	private float _localZoomingRatio;
	private float _zoomVelocity = 0;

	void OnDestroy() {
		if (_registeredOnExitScene) {
			OnStartExitScene();
		}
	}

	// Use this for initialization
	void Start () {
		InGameScene.StartExitInGameSceneEvent += new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = true;

		_cameraController = GetComponent<CameraController>();
		EnableCameraInputs(true);
	}
	// Update is called once per frame
	void Update () {		
		if (InGameScene.Paused) {
			return;
		}

		Vector3 camTranslation = new Vector3();
		if (_slidingFinger)
		{	
			// With diff.x 0.01 and coefficients 1 and 10, this frame's x translation is −0.1.
			// Screen y drives world z.
			camTranslation.x = -_diff.x * speedModifierCoefficient * XSpeed;
			camTranslation.y = 0f;
			camTranslation.z = -_diff.y * speedModifierCoefficient * ZSpeed;
			_cameraController.Translate(camTranslation);
		}
		else if (_listeningInputs)
		{
			float horizontalInput = Input.GetAxis("RightStickHorizontalEditor");
			float verticalInput = -Input.GetAxis("RightStickVerticalEditor");
			// Arrow keys are used only when the stick axis reads exactly zero.
			if (horizontalInput == 0f) {
				if(Input.GetKey(KeyCode.LeftArrow)) {
					horizontalInput = -1f;
				} else if(Input.GetKey(KeyCode.RightArrow)) {
					horizontalInput = 1f;
				} 
			}
			if (verticalInput == 0f) {
				if(Input.GetKey(KeyCode.DownArrow)) {
					verticalInput = -1f;
				} else if(Input.GetKey(KeyCode.UpArrow)) {
					verticalInput = 1f;
				}
			}
			if (horizontalInput != 0f || verticalInput != 0f) {
				// At full deflection with coefficient 1 and XSpeed 10, this is 5000 units per
				// second before the camera clamps and damps it.
				camTranslation.x = -horizontalInput * speedModifierCoefficient * _gamepadAndKeyboardCoefficient * XSpeed * Time.deltaTime;
				camTranslation.y = 0f;
				camTranslation.z = -verticalInput * speedModifierCoefficient * _gamepadAndKeyboardCoefficient * ZSpeed * Time.deltaTime;
				_cameraController.Translate(camTranslation);
			}
		}
		// Cleared every frame, so only movement since the last frame is applied.
		_diff = Vector3.zero;
		
		
		if (_zooming)
		{
			_dezoomTarget = 1f;
		}
		else
		{
			_dezoomTarget = 0f;
		}
		// Eases the ratio toward 1 or 0 with a 0.5 s smooth time and feeds the result to Zoom
		// every frame.
		_localZoomingRatio = Mathf.SmoothDamp(_localZoomingRatio, _dezoomTarget, ref _zoomVelocity, 0.5f);
		_cameraController.Zoom(_localZoomingRatio);
	}

	bool _registeredOnExitScene = false;
	void OnStartExitScene() {
		EnableCameraInputs(false);
		InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = false;
	}
	
	
	public void ToggleZoom()
	{
		if (InGameScene.Paused) {
			return;
		}
		_zooming = !_zooming;
	}
	
	/// <summary>
	/// Ignored while camera inputs are disabled.
	/// </summary>
	public void GoTo(Vector3 vTarget)
	{
		if (_listeningInputs)
		{
			_cameraController.MoveTo(vTarget);
		}
	}
	
	private bool _listeningInputs = false;
	/// <summary>
	/// The _listeningInputs flag prevents double subscription and double removal. Without a
	/// controller, an error is logged and nothing changes. A cancel gesture is handled like an end.
	/// </summary>
	public void EnableCameraInputs(bool enable)
	{
        InGameInputController controller = InGameInputController.Instance;
        if (controller == null)
        {
            ValbezoDebug.LogError("[TouchInputController] No Input dispatcher!!!");
            return;
        }
		
		if (enable && !_listeningInputs)
		{
            controller.cameraEvents.begin += OnSlideBegin;
            controller.cameraEvents.move += OnSlideMove;
            controller.cameraEvents.end += OnSlideEnd;
            controller.cameraEvents.cancel += OnSlideEnd;
			_listeningInputs = true;
		}
		else if (!enable && _listeningInputs)
		{
            controller.cameraEvents.begin -= OnSlideBegin;
            controller.cameraEvents.move -= OnSlideMove;
            controller.cameraEvents.end -= OnSlideEnd;
            controller.cameraEvents.cancel -= OnSlideEnd;
			_listeningInputs = false;
		}
	}
	
	/// <summary>
	/// Starts from the position where the gesture began, then calls OnSlideMove at once, so
	/// movement made before this callback is counted.
	/// </summary>
	bool OnSlideBegin() {
		_slidingFinger = true;
		_last = InGameCursor.Instance.CenteredScreenSpacePositionOnBeganGesture;
		OnSlideMove();
		return true;
	}
	
	void OnSlideMove() {
		Vector2 pos = InGameCursor.Instance.CenteredScreenSpacePosition;
		_diff += _last - pos;
		_last = pos;
	}
	
	void OnSlideEnd() {
		_slidingFinger = false;
	}
}
