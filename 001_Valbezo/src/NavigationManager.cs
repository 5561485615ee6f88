/*
 * Drives switching between UI panels and handles the back button. LaunchSwitch works out a source
 * and a destination panel and keeps a static stack of visited panels for going back. It notifies
 * both panels by SendMessage, turns off the UICamera's input, and then either swaps the panels at
 * once or starts slide tweens. The tween that ends calls FinishTransition, which restores the
 * saved input flags, destroys the tweens, deactivates the source and notifies the destination. A
 * sliding destination gets onSwitchMiddle from Update on a later frame; Update also routes Escape
 * and two joystick buttons to OnExitGame.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class NavigationManager : MonoBehaviour {
	//Attributes for sliding transitions
	private int _iCamHeight;
	
	/// <summary>
	/// Target of the switch in progress or of the last one. When a switch has no explicit source,
	/// this becomes the source.
	/// </summary>
	private UIPanel _Destination;
	private UIPanel _Source;
	
	
	public AbstractValbezoPopup popupConfirm;
	public GameObject refAnchorForPopup;

    public enum EBanner
    {
        TopBanner,
        BottomBanner,
    }

    [SerializeField]
    private UIPanel _topBanner;
    [SerializeField]
    private UIPanel _botBanner;

	private ETransitionType _TransitionType ;
	
	/// <summary>
	/// Tweens added for the current switch, kept so FinishTransition can destroy them.
	/// </summary>
	private UITweener _DestTween;
	private UITweener _SrcTween;
	private bool _inQuitPopup = false;
	
	/// <summary>
	/// Set when a slide starts, so Update sends onSwitchMiddle to the already activated destination
	/// on its next run.
	/// </summary>
	private bool _bInformMiddleTransition = false;
	
	/// <summary>
	/// Static, so it is shared by every instance. Set to the destination when a switch finishes.
	/// </summary>
	private static UIPanel _currentScreen;
	public static UIPanel CurrentScreen
	{
		get
		{
			return _currentScreen;
		}
	}

	//Attributes for navigation historic
	private static Stack<UIPanel> _NavigationHistoric;
	
	
    private NavigationManager()
    {
        // The history is static but created here, so each construction of a NavigationManager
        // replaces it with an empty stack.
        _NavigationHistoric = new Stack<UIPanel>();
    }
	
	/// <summary>
	/// Static busy flag. While it is set, LaunchSwitch ignores new requests; FinishTransition
	/// clears it.
	/// </summary>
	private static bool _bTransitionStarted = false;
	public static bool IsSwitching
	{
		get{ return _bTransitionStarted; }
	}
	
	public static NavigationManager Instance
	{
		get
		{
			// Searches the scene on each access. Only a single instance that is active in the
			// hierarchy is returned; none or several give null after an error log.
			NavigationManager[] temp= FindObjectsOfType(typeof(NavigationManager)) as NavigationManager[];
			if(temp.Length == 1 && temp[0].gameObject.activeInHierarchy)
			{
				return temp[0];
			}
			ValbezoDebug.LogError("[HUD] Navigation Manager must be unique and activated!");
			return null;
		}
	}
	
	public static void LaunchSwitchStatic(UIPanel Src, UIPanel Dest, ETransitionType type)
	{
		NavigationManager.Instance.LaunchSwitch(Src, Dest, type);
	}
	
	public static void SetInitialScreen(UIPanel Panel)
	{
		// Only a call on an empty history counts, so the first panel given becomes the bottom of
		// the stack.
		if(NavigationManager._NavigationHistoric.Count == 0)
		{
			NavigationManager._NavigationHistoric.Push(Panel);
		}
	}
	
	public void LaunchSwitch(UIPanel Src, UIPanel Dest, ETransitionType type)
	{
		// Requests made during a running switch are dropped, not queued.
		if(_bTransitionStarted)
		{
			return;
		}
		
		//Check for considering the panel as the navigation source
		if(Dest == null && !ValbezoGame.IsInGame())
		{
			// Going back needs the current panel plus one below it. Example: a history of Main
			// then Options pops Options and peeks Main as the destination, leaving Main on the
			// stack.
			if(NavigationManager._NavigationHistoric.Count < 2)
			{
				ValbezoDebug.LogError("[Navigation] ERROR trying to go back without historic");
				return;
			}

			NavigationManager._NavigationHistoric.Pop();//Remove current panel from the historic
			
			_Destination = NavigationManager._NavigationHistoric.Peek();//Last of the historic is the destination
			_Source = Src;
		}
		else
		{
			//Check for considering the panel as the navigation source
			if(Src == null && _Destination != Dest)
			{
				_Source		= _Destination;
				_Destination= Dest;
				
			}
			else
			{
				_Source			= Src;
				_Destination	= Dest;
			}
			
			// Every forward switch is recorded, even one that repeats the top panel.
			NavigationManager._NavigationHistoric.Push(_Destination);
		}
		
		if(_Source)
		{
			_Source.SendMessage("onSwitchStartExit", null, SendMessageOptions.DontRequireReceiver);
		}
		
		if(_Destination)
		{
			_Destination.SendMessage("onSwitchStart", null, SendMessageOptions.DontRequireReceiver);
		}
		
		_TransitionType = type;
		_bTransitionStarted = true;

		// The input flags are saved into the nullable fields and then disabled, so no clicks reach
		// panels mid-switch. FinishTransition puts them back.
		UICamera camera = Instance.gameObject.GetComponentInChildren<UICamera>();

		_useKeyboard = camera.useKeyboard;
		_useMouse = camera.useMouse;
		_useController = camera.useController;
		_useTouch = camera.useTouch;

		camera.useKeyboard = false;
		camera.useMouse = false;
		camera.useController = false;
		camera.useTouch = false;

		if(Src != null && !_Source.gameObject.activeInHierarchy)
		{
			ValbezoDebug.LogError( "[HUD] source panel is already disabled ! ");			
		}
		// The destination is made fully opaque and centred before any tween, so it starts from a
		// known state.
		if(_Destination)
		{
			_Destination.alpha = 1;
			_Destination.cachedTransform.localPosition = new Vector3(0, 0, 0);
		}

		switch(_TransitionType)
		{
		case ETransitionType.FromTop:
		case ETransitionType.FromBottom:
		case ETransitionType.FromRight:
		case ETransitionType.FromLeft:
			
			ComputeMovement();

			//SwitchScreens in middle of transition
			if(_Destination)
			{
				// Activated at once so it is visible while sliding in. onSwitchMiddle is deferred
				// to Update through _bInformMiddleTransition.
				NavigationManager.SetActiveState(_Destination.transform, true);
				_bInformMiddleTransition = true;
			}
			
			break;
			
		case ETransitionType.None:


			// With no animation, activation, onSwitchMiddle and finishing all happen within this
			// call.
			if(_Destination != null)
			{
				NavigationManager.SetActiveState(_Destination.transform, true);

				_Destination.SendMessage("onSwitchMiddle", null, SendMessageOptions.DontRequireReceiver);
			}
			FinishTransition(null);
			break;
		}
	}
	
	private void ComputeMovement()
	{
		//Get the root from the currently rendered scene
		UIRoot rootComponent = FindObjectOfType(typeof(UIRoot)) as UIRoot;
		
		if(!rootComponent)
		{
			ValbezoDebug.LogError("[HUD] no root defined !");
		}
		
		//Get the height of the current window. It's actually different from the size of the window presented in the inspector
		//of the UIRoot
		_iCamHeight = rootComponent.activeHeight;
		
		// f is the destination's start offset and g the source's end offset. d and e stay at the
		// origin, so the destination slides to the centre while the source leaves on the opposite
		// side.
		Vector3 f=new Vector3(0,0,0);
		Vector3 d=new Vector3(0,0,0);
		Vector3 e=new Vector3(0,0,0);
		Vector3 g=new Vector3(0,0,0);

		// Horizontal slides use height times aspect, the screen width in UI units. Example: height
		// 720 at aspect 16/9 gives 1280.
		float camAspect = Camera.allCameras[0].aspect;

		switch(_TransitionType)
		{
			case ETransitionType.FromBottom:
				f.Set(0, -_iCamHeight, 0);
				g.Set(0, _iCamHeight, 0);
				break;
			case ETransitionType.FromTop:
				f.Set(0, _iCamHeight, 0);
				g.Set(0, -_iCamHeight, 0);
				break;
			case ETransitionType.FromLeft:
				f.Set(-_iCamHeight * camAspect, 0, 0);
				g.Set(_iCamHeight * camAspect, 0, 0);
				break;
			case ETransitionType.FromRight:
				f.Set(_iCamHeight * camAspect, 0, 0);
				g.Set(-_iCamHeight * camAspect, 0, 0);
				break;
		}
		
		float fTransitionDuration = 0.5f;
		
		UITweener.Method type = UITweener.Method.EaseOut;
		
		if(_Destination)
		{
			_Destination.transform.localPosition.Set(0,-_iCamHeight,0);
			// A new TweenPosition is added for each switch. FinishTransition destroys it so it
			// does not replay.
			_DestTween = _Destination.gameObject.AddComponent<TweenPosition>();
			_DestTween.duration = fTransitionDuration;
			((TweenPosition)_DestTween).from = f;
			((TweenPosition)_DestTween).to = d;
			// The destination's tween ends the switch by calling FinishTransition on this object.
			_DestTween.eventReceiver = gameObject;
			_DestTween.callWhenFinished = "FinishTransition";
			_DestTween.Play(true);
			_DestTween.method = type;
		}
		
		if(_Source)
		{
			_SrcTween = _Source.gameObject.AddComponent<TweenPosition>();
			_SrcTween.duration = fTransitionDuration;
			((TweenPosition)_SrcTween).from = e;
			((TweenPosition)_SrcTween).to = g;
			
			_SrcTween.Play(true);
			_SrcTween.method = type;
			
			if(_Destination == null) //If there is no next panel to begin, we finish with the first Tween
			{
				_SrcTween.eventReceiver = gameObject;
				_SrcTween.callWhenFinished = "FinishTransition";
			}
		}
	}
	
	/// <summary>
	/// Fade variant: it fades the source to transparent over 0.5 s, then SecondFadePhase fades the
	/// destination in. With no source it goes straight to the second phase.
	/// </summary>
	private void ComputeFade()
	{
		float fTransitionDuration = 0.5f;
		
		UITweener.Method type = UITweener.Method.Linear;
		
		//Fade out the source panel
		if(_Source)
		{
			_SrcTween = _Source.gameObject.AddComponent<TweenAlpha>();
			_SrcTween.duration = fTransitionDuration;
			_SrcTween.method = type;
			((TweenAlpha)_SrcTween).from = 1;
			((TweenAlpha)_SrcTween).to = 0;
			_SrcTween.eventReceiver = gameObject;
			_SrcTween.callWhenFinished = "SecondFadePhase";
			_SrcTween.Play(true);
		}
		else
		{
			SecondFadePhase(null);
		}
	}
	
	/// <summary>
	/// Moves the faded source 10000 units up out of view, then activates the destination at alpha 0
	/// and fades it to 1, ending in FinishTransition. With no destination it finishes at once.
	/// </summary>
	void SecondFadePhase(System.Object val)
	{
		if(_Source)
		{
			_Source.cachedTransform.localPosition= new Vector3(0,10000,0);
		}
		if(_Destination)
		{
			NavigationManager.SetActiveState(_Destination.transform, true);
			
			_Destination.alpha = 0;
		
			float fTransitionDuration = 0.5f;
		
			UITweener.Method type = UITweener.Method.Linear;
		
			_DestTween = _Destination.gameObject.AddComponent<TweenAlpha>();
			_DestTween.duration = fTransitionDuration;
			_DestTween.eventReceiver = gameObject;
			_DestTween.callWhenFinished = "FinishTransition";
			_DestTween.method = type;
			((TweenAlpha)_DestTween).from = 0;
			((TweenAlpha)_DestTween).to = 1;
			_DestTween.Play(true);//Important : here navigation panel becomes visible
		}
		else
		{
			FinishTransition(null);
		}
	}
	
	//Usefull function for direct activating from anywhere
	public static void SetActiveState(Transform t, bool state)
	{
		(t.gameObject as GameObject).SetActive(state);
		// Recurses depth-first, so every descendant of t gets the same active state, not just the
		// direct children.
		for(int i = 0; i < t.childCount; i++)
		{
			Transform trans = t.GetChild(i);
			
			(trans.gameObject as GameObject).SetActive(state);
			
			SetActiveState(trans, state);
		}
	}

	private void FinishTransition(System.Object val)
	{
        // Each saved input flag is restored only if one was saved, and is then cleared, so a
        // repeated FinishTransition leaves the camera settings alone.
        UICamera camera = Instance.gameObject.GetComponentInChildren<UICamera>();

        if (camera != null)
        {
            if (_useKeyboard.HasValue)
            {
                camera.useKeyboard = _useKeyboard.Value;
                _useKeyboard = null;
            }

            if (_useMouse.HasValue)
            {
                camera.useMouse = _useMouse.Value;
                _useMouse = null;
            }

            if (_useController.HasValue)
            {
                camera.useController = _useController.Value;
                _useController = null;
            }

            if (_useTouch.HasValue)
            {
                camera.useTouch = _useTouch.Value;
                _useTouch = null;
            }
        }
        else
            ValbezoDebug.LogWarning("[Menus] UICamera.current is null");

		_currentScreen = _Destination;
		
		//The tweens have to be destroyed, otherwise they reappear
		Destroy(_DestTween);
		Destroy(_SrcTween);
		
		//Only disable the source since some transitions don't need destination
		if(_Source)
		{
			// The source is told before it and all its children are deactivated.
			_Source.SendMessage("onSwitchFinishedExit", null, SendMessageOptions.DontRequireReceiver);

			NavigationManager.SetActiveState(_Source.transform, false);
		}
		
		// Cleared before onSwitchFinished, so the destination's handler can start another switch
		// that LaunchSwitch would otherwise reject.
		_bTransitionStarted = false;
		
		if(_Destination)
		{
			_Destination.SendMessage("onSwitchFinished",null, SendMessageOptions.DontRequireReceiver);
		}
	}

    public void AskForBannerChangeState(EBanner banner, bool newstate)
    {
        switch (banner)
        {
            case EBanner.BottomBanner:

                // The bottom banner is found lazily through its NavigationBarBFF component and
                // cached in the field. If none exists, the request is ignored.
                if (_botBanner == null)
                {
                    NavigationBarBFF top = FindObjectOfType(typeof(NavigationBarBFF)) as NavigationBarBFF;
                    if (top != null)
                    {
                        _botBanner = top.GetComponent<UIPanel>();
                    }
                }
                if (_botBanner != null)
                {
                    NavigationManager.SetActiveState(_botBanner.transform, newstate);
                    _botBanner.SendMessage("OnStateChanged", SendMessageOptions.DontRequireReceiver);
                }
                break;
            case EBanner.TopBanner:

                // The top banner is likewise looked up once through TopBannerScreenEvents and
                // cached.
                if (_topBanner == null)
                {
                    TopBannerScreenEvents top = FindObjectOfType(typeof(TopBannerScreenEvents)) as TopBannerScreenEvents;
                    _topBanner = top.GetComponent<UIPanel>();
                }

                NavigationManager.SetActiveState(_topBanner.transform, newstate);
                break;
        }
    }

    private enum EFadePhase
    {
        None,
        FadeOut,
        FadeIn
    }

    /// <summary>
    /// Suppresses back handling. Update clears it after its own back-key check, so a lock set
    /// before that frame's Update covers only that check.
    /// </summary>
    private bool _interstitialLock = false;
    public bool InterstitialLock
    {
        get { return _interstitialLock; }
        set { _interstitialLock = value; }
    }

    private System.Action _backNavigationAndroidHandler;
    public System.Action BackNavigationAndroidHandler
    {
        get { return _backNavigationAndroidHandler; }
        set { _backNavigationAndroidHandler = value; }
    }

    /// <summary>
    /// Input flags saved by LaunchSwitch; null means nothing is waiting to be restored.
    /// </summary>
    private System.Nullable<bool> _useKeyboard;
    private System.Nullable<bool> _useMouse;
    private System.Nullable<bool> _useController;
    private System.Nullable<bool> _useTouch;

	#region Update

	void Update(){

		// Escape and two joystick buttons all count as back.
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Joystick1Button6) || Input.GetKeyDown(KeyCode.Joystick1Button1))
		{
			OnExitGame();
		}
		
		if(_bInformMiddleTransition && _Destination)
		{
			_bInformMiddleTransition = false;
			
			_Destination.SendMessage("onSwitchMiddle", null, SendMessageOptions.DontRequireReceiver);
		}

        if (_interstitialLock)
        {
            _interstitialLock = false;
        }
    }

	#endregion

	#region Handling back button
	
	public void OnExitGame()
	{
        // Checks run in order: the interstitial lock, then disabled input, then the quit popup or
        // any displayed popup. Each one blocks everything after it.
        if (_interstitialLock)
        {
            ValbezoDebug.Log("[NavigationManager] BackNavigationAndroidHandler not null - passing it the event");
        }
        else if (NotificationsManager.InputDisabled)
        {
            ValbezoDebug.Log("[NavigationManager] InputDisabled. Ignoring back button.");
        }
        else if(!_inQuitPopup && !NotificationsManager.DisplayingPopup)
		{
			// The first exit button found with an enabled collider is clicked instead of offering
			// to quit. FindObjectsOfType gives no defined order among several such buttons.
			UINavigation[] navs = FindObjectsOfType(typeof(UINavigation)) as UINavigation[];
			foreach(UINavigation nav in navs)
			{
				if( nav._isExitButton && nav.GetComponent<Collider>().enabled)
				{
					nav.SendMessage("OnClick");
					return;
				}
			}
			
			// Outside real gameplay the confirmation popup opens. Its last two arguments are this
			// object's name and NotExitGame, the method that clears _inQuitPopup.
			if(!NotificationsManager.DisplayingPopup && !IsReallyInGame)
			{
				_inQuitPopup = true;
				
				string[] param_OpenPopup = new string[4];
				param_OpenPopup[0] = "ExitGameConfirmPopup_Title";
				param_OpenPopup[1] = "ExitGameConfirmPopup_Desc";
				param_OpenPopup[2] = name;
				param_OpenPopup[3] = "NotExitGame";
				NotificationsManager.AskForPopup(popupConfirm, (PopupArguments)param_OpenPopup, false);
			}
		}
	}
	
	/// <summary>
	/// Resets the flag set when the quit popup opened, letting OnExitGame act again.
	/// </summary>
	private void NotExitGame()
	{
		 _inQuitPopup = false;
	}
	
	public bool IsReallyInGame
	{
		get
		{
			// we are in-game, but in the training tuto (fake brief) return false
			return (ValbezoGame.IsInGame() && !(TutoManager.Instance != null && TutoManager.Instance.GetType() == typeof(TutoSecondMission) && (TutoManager.Instance as TutoSecondMission).DisplayFakeBrief));
		}
	}
	#endregion
}
