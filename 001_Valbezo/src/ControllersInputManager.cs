/*
 * Holds the game's single controller-input object, which sets the joystick axis names and button
 * codes used for gamepad input and picks a stick direction sign for each loaded level. Awake
 * registers the instance and fills the shared static mappings. OnLevelWasLoaded then reads the
 * current level name from LoadingSceneManager and writes the same sign to its own Reverse and to
 * InGameInputController.reverse.
 */
using UnityEngine;
using CamNav;
using DownFactory;
using DayEventManager;
using FPS;
using EndlessLibrary;

public class ControllersInputManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first Awake only; a later instance logs an error and leaves this pointing at the
	/// first.
	/// </summary>
	private static ControllersInputManager _instance = null;

	/// <summary>
	/// Logs an error but still returns null if read before any Awake has run, so callers that may
	/// run early should check IsInitialized first.
	/// </summary>
	public static ControllersInputManager Instance {
		get 
		{
			if (_instance == null) 
			{
				Debug.LogError ("[Game] ControllersInputManager has not been created yet!");
			}
		
			return _instance;
		}
	}
	
	public static bool IsInitialized 
	{
		get 
		{
			return (_instance != null);
		}
	}
	
	/// <summary>
	/// Stays 1 until the first level load, then becomes -1 or 1 depending on the level.
	/// </summary>
	private float _reverse = 1.0f;
	public float Reverse{get{return _reverse;}}


	public enum ControllerType
	{
		None,
		Ouya,
		Moga,
		GameStick
	}
	public ControllerType controllerType;

	public GameObject mogaControllerPrefab;


	// key mapping
	[HideInInspector]
	public static KeyCode submitKey;
	[HideInInspector]
	public static KeyCode cancelKey;

	[HideInInspector]
	public static KeyCode l1ButtonKeyCode;
	[HideInInspector]
	public static KeyCode r1ButtonKeyCode;
	[HideInInspector]
	public static string controllerHorizontal;
	[HideInInspector]
	public static string controllerVertical;
	[HideInInspector]
	public static string controllerLookHorizontal;
	[HideInInspector]
	public static string controllerLookVertical;
	[HideInInspector]
	public static string controllerL2;
	[HideInInspector]
	public static string controllerR2;
	[HideInInspector]
	public static string dPadHorizontalAxisName;
	[HideInInspector]
	public static string dPadVerticalAxisName;

	/// <summary>
	/// Runs for every instance, including a rejected duplicate, so each one rewrites the static
	/// mappings below with the same values.
	/// </summary>
	void Awake() 
	{
		if (_instance == null) 
			_instance = this;
		else 
			Debug.LogError("[HUD] ValbezoGame must be unique and activated!");

		controllerVertical = "RightStickVertical";
		controllerHorizontal = "RightStickHorizontal";
		controllerLookVertical = "Vertical";
		controllerLookHorizontal = "Horizontal";
		controllerL2 = "L2";
		controllerR2 = "R2";
		dPadHorizontalAxisName = "DPadHorizontal";
		dPadVerticalAxisName = "DPadVertical";
		submitKey = KeyCode.JoystickButton0;
		cancelKey = KeyCode.JoystickButton1;

		l1ButtonKeyCode = KeyCode.JoystickButton4;
		r1ButtonKeyCode = KeyCode.JoystickButton5;
	}

	/// <summary>
	/// Unity calls this after each scene load; the level index is ignored in favour of the name
	/// LoadingSceneManager reports.
	/// </summary>
	void OnLevelWasLoaded(int level)
	{
		Debug.Log ("LEVEL loaded =>" + LoadingSceneManager.CurrentLevelName );

		string _levelToCheck = LoadingSceneManager.CurrentLevelName;


		// Level names are matched exactly and case-sensitively, so a new level that needs the
		// flipped sign must be added to this list.
		if (_levelToCheck.Equals("Map_04a") 
		    || _levelToCheck.Equals("Map_04b") 
		    || _levelToCheck.Equals("Map_07a") 
		    || _levelToCheck.Equals("Map_07b")
		    || _levelToCheck.Equals("Map_09a")
		    || _levelToCheck.Equals("Map_09b")
		    || _levelToCheck.Equals("Map_09c")
		    || _levelToCheck.Equals("Map_10a")
		    || _levelToCheck.Equals("Map_10b")
		    || _levelToCheck.Equals("Map_10c")
		    || _levelToCheck.Equals("Map_Endless01"))            
		{
			// Both values are set together so the input controller and anything reading Reverse
			// see the same sign.
			InGameInputController.reverse = -1.0f;
			_reverse = -1.0f;
		}
		else
		{
			InGameInputController.reverse = 1.0f;
			_reverse = 1.0f;
		}
	}

}
