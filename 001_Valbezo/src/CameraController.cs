/*
 * Drives the in-game camera in one of three states, each advanced in LateUpdate. In the input
 * state, drag displacement or pad axes move a logical base position that is kept inside limits. In
 * the move-to state, the base position is smoothstepped toward a target and then a one-shot
 * callback fires. In the animation state, a cutscene clip plays until it stops and then the
 * callback fires. MoveCamera turns the base position plus a zoom offset along forward into the
 * transform. Active shake effects are then summed onto localPosition. On Awake the component
 * registers itself as the scene's camera and as the shake driver.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CameraController : MonoBehaviour, IShackableCameraController {

	/// <summary>
	/// Mathf.Clamp takes these as (min, max), so x is kept in [rightLimit, leftLimit] and z in
	/// [topLimit, botLimit]. Each first value must therefore be the smaller one.
	/// </summary>
	public float leftLimit = 250;
	public float rightLimit = -250;
	public float topLimit = -200;
	public float botLimit = 300;

	/// <summary>
	/// At zoom ratio 1 the camera sits this far along its forward axis from the base position.
	/// </summary>
	public float distanceMaxZoom = 10.0f;

	// speed will be ignored if only animation is running
	private bool _useCustomMoveToCefficient = false;
	/// <summary>
	/// Used only for a move started through the MoveTo overload that takes a coefficient. The flag
	/// is cleared on arrival.
	/// </summary>
	private float _customMoveToCoefficient = 2f;
	/// <summary>
	/// Progress per second for move-to: at 2, a move takes 0.5 s.
	/// </summary>
	public float moveToCoefficient = 2f;

	private Vector3 _sourcePos = Vector3.zero;
	private Vector3 _destPos = Vector3.zero;
	private Vector3 _baseCamPos;
	private Vector3 _actualCamPos;
	private Quaternion _baseCamRotation;
	/// <summary>
	/// Always in [0, 1]; set through Zoom.
	/// </summary>
	private float _zoomRatio = 0.0f;

	[SerializeField]
	private bool _inputEnabled = true;
	private bool _clampInLimits = true;
	public bool ClampInLimits {
		get {
			return _clampInLimits;
		}
		set {
			_clampInLimits = value;
		}
	}

	[SerializeField]
	private Animation _animation;

	#region SMOOTH_DAMP
	private Vector3 _velocity = Vector3.zero; 
	private float _smoothTime = 1; 
 
	/// <summary>
	/// Sum of Translate calls since the last LateUpdate in the input state, which consumes it and
	/// resets it to zero.
	/// </summary>
	private Vector3 _frameDisplacement = Vector3.zero;
	private Vector3 _velocitySpringClamp = Vector3.zero; 
	private float _smoothTimeSpringClamp = 0.2f;
 	#endregion

	private enum ECameraControlState {
		E_INPUTS,
		E_MOVE_TO,
		E_ANIMATION
	}

	private ECameraControlState _cameraControlState = ECameraControlState.E_INPUTS;

	/// <summary>
	/// Holds only one pending callback. A new MoveTo or PlayCutscene replaces it without calling
	/// the old one.
	/// </summary>
	private Action _targetingCallback = null;
	/// <summary>
	/// True from a Translate call until the next input-state LateUpdate. While set,
	/// ClampCameraInLimits allows the outer margins instead of springing back.
	/// </summary>
	private bool _translating = false;
	private float _advancement = 0.0f;
	/// <summary>
	/// How far past the limits a drag may push the camera before it is held.
	/// </summary>
	private float _outerMargins = 10f;

	// F u n c t i o n s
	#region FUNCTIONS

	private static InGameScene.InGameSceneAccessor _accessor = null;

	public static CameraController Instance {
		get {
			// Returns null before Awake and after OnDestroy, when the accessor is cleared.
			return _accessor == null? null: _accessor.InGameSceneInstance.CameraControllerInstance;
		}
	}

	void Awake() {
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.CameraControllerInstance = this;
		InGameScene.PauseEvent += new InGameScene.func(OnPause);
		InGameScene.ResumeEvent += new InGameScene.func(OnResume);
		InGameScene.StartExitInGameSceneEvent += new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = true;
		ShackableCameraController.Driver = this;
	}
	
	// Use this for initialization
	void Start () {	
		Debug.Log("[Camera] Starting ");
		// MoveCamera always reapplies this rotation, so any rotation left by a cutscene is undone
		// when it moves the camera.
		_baseCamPos = transform.position;
		_actualCamPos = transform.position;
		_baseCamRotation = transform.rotation;
		
		verticalAxisName = ControllersInputManager.controllerVertical;
		horizontalAxisName = ControllersInputManager.controllerHorizontal;
	}
	
	void OnPause() {
		// Freezes every state of the serialized Animation, or of the GameObject's own one.
		// OnResume sets every speed back to 1.
		Animation anim = (_animation == null? animation : _animation);
		if (anim != null) {
			foreach (AnimationState state in anim) {
				state.speed = 0;
			}
		}
	}		
	
	void OnResume() {
		Animation anim = (_animation == null? animation : _animation);
		if (anim != null) {
			foreach (AnimationState state in anim) {
				state.speed = 1f;
			}
		}
	}

	bool _registeredOnExitScene = false;

	void OnStartExitScene() {
		InGameScene.PauseEvent -= new InGameScene.func(OnPause);
		InGameScene.ResumeEvent -= new InGameScene.func(OnResume);
		InGameScene.StartExitInGameSceneEvent -= new InGameScene.func(OnStartExitScene);
		_registeredOnExitScene = false;
	}

	void OnDestroy() {
		if (_registeredOnExitScene) {
			OnStartExitScene();
		}
		ShackableCameraController.Driver = null;
		// After this, Instance returns null.
		_accessor.DismissAccessor();
		_accessor = null;
	}

	// Update is called once per frame
	void LateUpdate () {
		// A paused frame also skips the shake effects.
		if (InGameScene.Paused) {
			return;
		}
		switch (_cameraControlState)
		{
		case ECameraControlState.E_INPUTS :
			if (_inputEnabled)
			{
				// Damps from zero toward the accumulated drag. The smooth time scales with frame
				// time: 1 × 50 × 0.02 gives 1 s at 50 fps.
				Vector3 displacementDamped = Vector3.SmoothDamp(Vector3.zero, _frameDisplacement, ref _velocity, _smoothTime*50*Time.deltaTime);

				// With a pad, the drag displacement is ignored. The axes are read directly, scaled
				// by Reverse, and added without deltaTime, so a full deflection moves one unit per
				// frame.
				if (InputStateMachine.CurrentInputType != InputStateMachine.EInputType.PAD) 
				{
					_baseCamPos += displacementDamped;
				}
				else
				{
					float multiplierInput = ControllersInputManager.Instance.Reverse;
					horizontalInputJoystick = Input.GetAxis(horizontalAxisName) * multiplierInput;
					verticalInputJoystick = -Input.GetAxis(verticalAxisName) * multiplierInput;
					cameraFrameMove = new Vector3(-horizontalInputJoystick, 0, -verticalInputJoystick);
					_baseCamPos += cameraFrameMove;
				}

				if (_clampInLimits) {
					_baseCamPos = ClampCameraInLimits(_baseCamPos);
				}
				

				_frameDisplacement = Vector3.zero;
				_translating = false;
				MoveCamera();
			}
			break;
		// Progress grows by coefficient × deltaTime. SmoothStep eases the interpolation at both
		// ends, so at progress 0.5 the camera is halfway.
		case ECameraControlState.E_MOVE_TO: {
			if (_useCustomMoveToCefficient) {
				_advancement += Time.deltaTime * _customMoveToCoefficient;
			} else {
				_advancement += Time.deltaTime * moveToCoefficient;
			}
			// The state is reset before the callback runs, so the callback may start a new move or
			// cutscene.
			if (_advancement >= 1.0f) {
				_baseCamPos = _destPos;
				_useCustomMoveToCefficient = false;
				_cameraControlState = ECameraControlState.E_INPUTS;
				CallCallback();
			} else {
				_baseCamPos = Vector3.Lerp(_sourcePos, _destPos, Mathf.SmoothStep (0, 1, _advancement));
			}
			MoveCamera();
		} break;
		// The clip drives the transform while it plays. When it stops, the callback fires once,
		// because CallCallback clears it. The state stays E_ANIMATION until StopCutscene or MoveTo
		// is called, and Translate is ignored meanwhile.
		case ECameraControlState.E_ANIMATION: {
			Animation anim = (_animation == null? animation : _animation);
			if (anim != null) {
				if (!anim.isPlaying) {
					CallCallback();
				}
			}
			break;
		}
		}
		ApplyCameraFxs(Time.deltaTime);
	}

	private void MoveCamera() {
		// For example, with zoom 0.5 and distanceMaxZoom 10, the camera sits 5 units along forward
		// from the base position.
		_actualCamPos = _baseCamPos + transform.forward * _zoomRatio * distanceMaxZoom;
		transform.position = _actualCamPos;
		transform.rotation = _baseCamRotation;
	}
	
	private void CallCallback() {
		if (_targetingCallback != null) {
			// Cleared before invoking, so a callback that registers a new one through MoveTo is
			// not wiped out.
			Action callback = _targetingCallback;
			_targetingCallback = null;
			
			callback();
		}
	}
	
	public void MoveTo(Vector3 vTarget, float moveToCoefficient, Action callback) {
		_useCustomMoveToCefficient = true;
		_customMoveToCoefficient = moveToCoefficient;
		MoveTo(vTarget, callback);
	}

	public void MoveTo(Vector3 vTarget) {
		MoveTo(vTarget, null);
	}
	
	/// <summary>
	/// Places the camera on the line through the target along its own forward axis while keeping
	/// the current height. With base y 50, target y 0 and forward.y −0.5, d is 100 and destination
	/// y is 0 + 0.5 × 100 = 50. A negative d becomes 0, so the destination is the target itself.
	/// </summary>
	public void MoveTo(Vector3 vTarget, Action callback) {
		// Drops any leftover drag velocity so it does not resume after the move.
		_velocity = Vector3.zero;
		_targetingCallback = callback;
		_cameraControlState = ECameraControlState.E_MOVE_TO;
		float d = (vTarget.y - _baseCamPos.y)/transform.forward.y;
		d = d < 0.0f ? 0.0f : d;
		_advancement = 0.0f;
		_sourcePos = _baseCamPos;
		_destPos = vTarget - transform.forward *  d;
		if (_clampInLimits) {
			// Hard clamp without margins, since no spring-back runs during a move.
			_destPos = ReallyClampInLimits(_destPos);
		}
		_frameDisplacement = Vector3.zero;
	}
	
	/// <summary>
	/// If there is no Animation, or no clip with this name, an error is logged and the callback
	/// runs at once, with the state unchanged.
	/// </summary>
	public void PlayCutscene(string animationName, Action callback) {
		Animation anim = (_animation == null? animation : _animation);
		if (anim != null && anim[animationName] != null) {
			_targetingCallback = callback;
			_cameraControlState = ECameraControlState.E_ANIMATION;
			anim.Play(animationName);
		} else if (anim == null) {
			ValbezoDebug.LogError("[CameraController] Unable to find an animation object.");
			if (callback != null) {
				callback();
			}
		} else {
			ValbezoDebug.LogError("[CameraController] Unable to find animation with name \"" + animationName + "\".");
			if (callback != null) {
				callback();
			}
		}
	}

	public void PlayCutscene(string animationName) {
		PlayCutscene(animationName, null);

	}
	
	/// <summary>
	/// Returns to input control and snaps the camera back to the base position and rotation, then
	/// fires any pending callback.
	/// </summary>
	public void StopCutscene() {
		Animation anim = (_animation == null? animation : _animation);
		if (anim != null) {
			anim.Stop();
		}
		_cameraControlState = ECameraControlState.E_INPUTS;
		MoveCamera();
		CallCallback();
	}
	#endregion

	#region INPUTS
	
	//Camera Movement
	private float horizontalInputJoystick, verticalInputJoystick;
	private Vector3 cameraFrameMove;	
	private string verticalAxisName;
	private string horizontalAxisName;

	/// <summary>
	/// Out-of-range ratios are clamped; for example, 1.3 becomes 1.
	/// </summary>
	public void Zoom(float ratio) {
		_zoomRatio = Mathf.Clamp01(ratio);
	}

	/// <summary>
	/// Ignored while paused, outside the input state, or with inputs disabled, so displacement
	/// cannot build up during moves or cutscenes.
	/// </summary>
	public void Translate(Vector3 vDisplacement) {
		if (InGameScene.Paused ||
			_cameraControlState != ECameraControlState.E_INPUTS ||
			!_inputEnabled) {
			return;
		}
		_translating = true;
		_frameDisplacement += vDisplacement;
	}
	
	/// <summary>
	/// With leftLimit 250 and a margin of 10, a drag to x 270 is held at 260. Once the drag ends,
	/// SmoothDamp pulls it from 260 toward 250 over about 0.2 s. A position of 255 is pulled toward
	/// 250 the same way. Positions within the limits are returned unchanged.
	/// </summary>
	private Vector3 ClampCameraInLimits (Vector3 vSource) {
		Vector3 vResultWithMargins = new Vector3(Mathf.Clamp (vSource.x, rightLimit - _outerMargins, leftLimit + _outerMargins), vSource.y, Mathf.Clamp (vSource.z, topLimit - _outerMargins, botLimit + _outerMargins));
		Vector3 vResultWithoutMargins = new Vector3(Mathf.Clamp (vSource.x, rightLimit, leftLimit), vSource.y, Mathf.Clamp (vSource.z, topLimit, botLimit));
		
		if (_translating) {
			return vResultWithMargins;
		} else {
			if (vResultWithMargins != vSource) {
				// Outside the margins, the drag velocity is discarded so it does not fight the
				// spring.
				_velocity = Vector3.zero;
				return Vector3.SmoothDamp(vResultWithMargins, vResultWithoutMargins, ref _velocitySpringClamp, _smoothTimeSpringClamp);
			} else if (vResultWithoutMargins != vSource) {
				return Vector3.SmoothDamp(vSource, vResultWithoutMargins, ref _velocitySpringClamp, _smoothTimeSpringClamp);
			}
		}
		
		return vSource;
	}

	private Vector3 ReallyClampInLimits (Vector3 vSource) {
		return new Vector3(Mathf.Clamp (vSource.x, rightLimit, leftLimit), vSource.y, Mathf.Clamp (vSource.z, topLimit, botLimit));
	}
	#endregion
	
	// C A M E R A   F X S
	#region FX SYSTEM
	private List<CameraFx> _activeCameraFxs = new List<CameraFx>();
	
	/// <summary>
	/// One-shot shake, removed once it reports finished.
	/// </summary>
	public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
	{
		AmortizedRandomShake arte = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration);
		_activeCameraFxs.Add(arte);
	}
	
	public void AddAmortizedRandomShake(float scale, float frequency, float duration, float amortizement,
		float startDuration, float cameraDistanceAmortizement, Transform t)
	{
		AmortizedRandomShake arte = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration,
		                                                     cameraDistanceAmortizement, t, this.transform);
		_activeCameraFxs.Add(arte);
	}
	
	/// <summary>
	/// Created with the looping flag and returned so the caller keeps a handle to it.
	/// </summary>
	public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
	{
		AmortizedRandomShake arte = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration, 0.0f, null, this.transform, true);
		_activeCameraFxs.Add(arte);
		return arte;
	}
	
	public AmortizedRandomShake AddLoopingRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform t)
	{
		AmortizedRandomShake arte = new AmortizedRandomShake(scale, frequency, duration, amortizement, startDuration,
		                                                     cameraDistanceAmortizement, t, this.transform, true);
		_activeCameraFxs.Add(arte);
		return arte;
	}
	
	private void ApplyCameraFxs(float dt)
	{	
		Vector3 deltaPos = Vector3.zero;
		foreach (CameraFx current in _activeCameraFxs)
		{
			deltaPos += current.Update(dt);
		}
		// Runs after the state update has set this frame's position, so shake offsets are added on
		// top.
		this.transform.localPosition += deltaPos;
		// Finished effects are removed after their last offset has been applied.
		_activeCameraFxs.RemoveAll(obj => obj.IsFinished);
	}
	#endregion
}
