/*
 * Animates menu objects in and out and blocks UI input while they move. Transit builds a
 * MenuTransition of the currently selected type and steps it once at zero time; if it is not
 * already finished, it goes into a pending list. Each frame, Update refreshes the screen size,
 * moves pending transitions to the active list, then steps every active one with the frame time
 * and drops those that report completion. EnableInput keeps a counter, so nested disable and
 * enable pairs restore input only when every disable has been matched.
 */
using UnityEngine;
using System;
using mutils;
using System.Collections.Generic;

public class MenuTransitionManager : MonoBehaviour
{
	public enum EMenuTransition
	{
		FROM_LEFT,
		FROM_RIGHT,

		FROM_BOTTOM, 
		FROM_TOP,
		FADEIN,

		FLIP_HORIZONTALLY,
		FLIP_VERTICALLY,
		IMMEDIATE,
	}

	private class MenuTransition
	{
		private EMenuTransition			_eTransitionType;
		//	number of updates before considering the target GO to be visible
		private int						_updatesNumber;

		private GameObject 				_go;
		private Action 					_callback;
		/// <summary>
		/// The ratio runs from -1 to 0 when entering and from 0 to 1 when leaving. For slides it is
		/// multiplied by the screen size, so -1 is one full screen away from the rest position.
		/// </summary>
		private float 					_ratio;
		private bool 					_transitIn = true;

		public MenuTransition(EMenuTransition eTransitionType, bool transitIn, GameObject go, Action callback)
		{
			this._eTransitionType	= eTransitionType;
			_transitIn				= transitIn;
			this._updatesNumber		= 0;

			_go = go;
			_callback = callback;
			_ratio = _transitIn ? -1 : 0;
		}

		public bool Update(float dt, MenuTransitionManager manager)
		{
			// The ratio holds still for the first three updates, and the zero-time call from
			// Transit counts as the first of them. The object therefore stays at its start pose
			// for those frames.
			if(_updatesNumber >= 3)
			{
				// rising by step of TransitionSpeed each second, up to 0 when entering or 1 when leaving
				float timeSpeed = manager.TransitionSpeed;
			
				// Example: entering at speed 3 and 60 frames per second, each frame adds 0.05, so
				// the ratio climbs from -1 to 0 in 20 moving frames. Min stops it exactly at the
				// end value.
				_ratio = Mathf.Min(_ratio + dt * timeSpeed, _transitIn ? 0 : 1);
			}
			_updatesNumber++;
			
			switch(this._eTransitionType)
			{
				// slide horizontally
				case EMenuTransition.FROM_LEFT:
					// The ratio goes from -1 to 0 on enter, so the object comes in from one screen
					// width to the left. On leave it goes from 0 to 1 and exits to the right. Only
					// x changes, and z is kept.
					_go.transform.localPosition = _ratio * Vector3.right * manager.CameraWidth + _go.transform.localPosition.z * Vector3.forward;
					break;
				// slide horizontally
				case EMenuTransition.FROM_RIGHT:
					_go.transform.localPosition = _ratio * Vector3.left * manager.CameraWidth + _go.transform.localPosition.z * Vector3.forward;
					break;
				// slide vertically
				case EMenuTransition.FROM_BOTTOM:
					_go.transform.localPosition = _ratio * Vector3.up * manager.CameraHeight + _go.transform.localPosition.z * Vector3.forward;
					break;
				// slide vertically
				case EMenuTransition.FROM_TOP:
					_go.transform.localPosition = _ratio * Vector3.down * manager.CameraHeight + _go.transform.localPosition.z * Vector3.forward;
					break;
				// scale the vertical axis between 0 and 1
				case EMenuTransition.FLIP_HORIZONTALLY:
					// On enter the scale is 0 until the ratio passes -0.5, then grows to 1 at 0.
					// On leave, 1 - 2 × ratio reaches 0 at ratio 0.5 and is clamped there for the
					// rest of the transition.
					float scaleY = _transitIn ? (_ratio+0.5f)*2 : 1-_ratio*2;
					scaleY = Mathf.Clamp01(scaleY);
					_go.transform.localScale = new Vector3(1, scaleY, 1);
					break;
				// scale the horizontal axis between 0 and 1
				case EMenuTransition.FLIP_VERTICALLY:
					scaleY = _transitIn ? (_ratio+0.5f)*2 : 1-_ratio*2;
					scaleY = Mathf.Clamp01(scaleY);
					_go.transform.localScale = new Vector3(scaleY, 1, 1);
					break;
				// alpha fade
				case EMenuTransition.FADEIN:
					// x and y are reset so that any offset left by an earlier slide is cleared
					// before fading.
					_go.transform.localPosition = _go.transform.localPosition.z * Vector3.forward;

					UIPanel uiPanel = _go.GetComponent<UIPanel>();
					if(uiPanel != null)
					{
						// Alpha goes from 0 to 1 on enter and from 1 to 0 on leave. An object
						// without a UIPanel is not faded.
						uiPanel.alpha = _transitIn ? 1 + _ratio : 1 - _ratio;
					}
					break;
				// no animation
				case EMenuTransition.IMMEDIATE:
					// IMMEDIATE finishes on its first update, which is the zero-time one inside
					// Transit. Its callback therefore runs before Transit returns, and the
					// transition is never added to a list.
					_go.transform.localPosition = _go.transform.localPosition.z * Vector3.forward;
					if(_callback != null)
					{
						_callback();
					}
					return true;
				default:
					break;
			}

			// Completion is checked after the pose is applied, so the end pose is set before the
			// callback runs.
			if(_transitIn && _ratio >= 0)
			{
				if(_callback != null)
				{
					_callback();
				}
				return true;
			}
			else if(!_transitIn && _ratio >= 1)
			{
				UIPanel uiPanel = _go.GetComponent<UIPanel>();
				if(uiPanel != null)
				{
					// Alpha is reset to 1 after a leave, so a panel faded out stays visible when
					// it is later shown by a transition that does not set alpha.
					uiPanel.alpha = 1;
				}
				if(_callback != null)
				{
					_callback();
				}
				return true;
			}

			return false;
		}
	}

	[SerializeField]
	UIRoot	_uiRoot;

	[SerializeField]
	Camera	_uiCamera;

	private UICamera 	_uiEvents;
	/// <summary>
	/// Number of EnableInput(true) calls minus EnableInput(false) calls. 0 means input is on, and a
	/// negative value means it is blocked.
	/// </summary>
	int 				_enableInputCounter;

	/// <summary>
	/// Defaults used only until UpdateCameraInfos first reads the real values in Update.
	/// </summary>
	private float _cameraHeight = 1080;
	private float _cameraWidth = 720;

	// number of screen height per sec
	[SerializeField]
	float _transitionSpeed = 3;

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one returned, and it is null before any
	/// Awake.
	/// </summary>
	private static MenuTransitionManager _instance = null;

	private EMenuTransition		_currentTransition = EMenuTransition.IMMEDIATE;

	private List<MenuTransition>	_activeTransitions = new List<MenuTransition>();
	private List<MenuTransition>	_toBeAddedTransitions = new List<MenuTransition>();

	/// <summary>
	/// UICamera input flags as they were found on the first lookup; they are written back when the
	/// counter returns to 0.
	/// </summary>
	bool			_useController = true;
	bool			_useKeyboard = true;
	bool			_useTouch = true;
	bool			_useMouse = true;

	#region Properties
	public static MenuTransitionManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public float CameraHeight
	{
		get { return _cameraHeight;}
	}

	public float CameraWidth
	{
		get { return _cameraWidth;}
	}

	public float TransitionSpeed
	{
		get { return _transitionSpeed; }
	}
	#endregion

	#region Special
	void Awake()
	{
		_instance = this;
	}
	
	void Update()
	{
		UpdateCameraInfos();

		// when Update of active transition is called, a constistuent MenuTransition might have been added to the to-be-added list, copy them to the active one
		if(_toBeAddedTransitions.Count > 0)
		{
			// Transit always puts new transitions in the pending list. Callbacks can start new
			// transitions from inside the RemoveAll below, and they join the active list on the
			// next frame.
			_activeTransitions.AddRange(_toBeAddedTransitions);
			_toBeAddedTransitions.Clear();
		}

		float dt = Time.deltaTime;

		// RemoveAll evaluates the predicate once per item, so each active transition advances
		// exactly once per frame.
		if(_activeTransitions.Count > 0)
		{
			//	Update each one, if an update returns true, the transition is over and we remove it from the list
			_activeTransitions.RemoveAll(obj => obj.Update(dt, this));
		}
	}

	public bool InTransition
	{
		get { return _toBeAddedTransitions.Count > 0 || _activeTransitions.Count > 0; }
	}

	public void Transit(bool transitIn, GameObject go, Action callback)
	{
		MenuTransition transition = new MenuTransition(_currentTransition, transitIn, go, callback);
		// The zero-time step applies the start pose at once: an entering slide starts off-screen,
		// a flip at scale 0 and a fade at alpha 0. This happens before the object is drawn at its
		// rest pose.
		if(!transition.Update(0, this))
		{
			_toBeAddedTransitions.Add(transition);
		}
	}

	#region Transition type
	public void SetTransition(EMenuTransition eTransition)
	{
		// Only transitions started after this call use the new type; running ones keep theirs.
		_currentTransition = eTransition;
	}

	public EMenuTransition GetTransition()
	{
		return _currentTransition;
	}
	#endregion
	#endregion
	
	#region Special
	void UpdateCameraInfos()
	{
		if(_uiRoot == null || _uiCamera == null)
		{
			ValbezoDebug.LogError("[Menu.MenuTransitionManager] Wrongly configured!");
			return;
		}

		_cameraHeight = _uiRoot.manualHeight;
		// Width comes from the UIRoot's manual height times the camera aspect. For example, 1080
		// at 16:9 gives 1920.
		_cameraWidth = _uiCamera.aspect * _cameraHeight;
	}

	public void EnableInput(bool enable)
	{
		_enableInputCounter += enable ? 1 : -1;

		// A positive count is logged and leaves the UICamera flags untouched.
		if(_enableInputCounter > 0)
		{
			ValbezoDebug.LogError("[Menu.MenuTransitionManager] Someone tries to enable inputs but it ends up with a wrong count!");
			return;
		}

		if(_uiCamera == null)
		{
			ValbezoDebug.LogError("[Menu.MenuTransitionManager] Wrongly configured!");
			return;
		}

		if(_uiEvents == null)
		{
			_uiEvents = _uiCamera.GetComponent<UICamera>();
			if(_uiEvents == null)
			{
				ValbezoDebug.LogError("[Menu.MenuTransitionManager] Wrongly configured!");
				return;
			}

			// Flags are captured on the first call that reaches this point, before any of them are
			// switched off below.
			_useController = _uiEvents.useController;
			_useKeyboard = _uiEvents.useKeyboard;
			_useTouch = _uiEvents.useTouch;
			_useMouse = _uiEvents.useMouse;
		}

		// Flags change only at these two counts: the first disable (-1) and the enable that brings
		// the count back to 0. At -2 or lower, only the counter moves.
		if(_enableInputCounter == 0)
		{
			_uiEvents.useController = _useController;
			_uiEvents.useKeyboard = _useKeyboard;
			_uiEvents.useMouse = _useMouse;
			_uiEvents.useTouch = _useTouch;
		}
		else if(_enableInputCounter == -1)
		{
			_uiEvents.useController = false;
			_uiEvents.useKeyboard = false;
			_uiEvents.useMouse = false;
			_uiEvents.useTouch = false;
		}
	}
	#endregion
}
