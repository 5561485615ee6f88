using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Valbezo;

public class InputStateMachine : MonoBehaviour, IEnumerable<InputStateMachine.InputState>
{

	/// <summary>
	/// Input source kinds; each recognizer reports one through InputType, and inputHasChanged
	/// passes the old and new kind.
	/// </summary>
	public enum EInputType
	{
		MOUSE,
		TOUCH,
		PAD
	}

	/// <summary>
	/// Each member's integer value indexes both _states and the outer dimension of _transitions, so
	/// the member order must match both arrays. GetNumberOfFingerForInputState and
	/// GetDefaultStateForNumberOfFinger also rely on THREE_FINGERS through TEN_FINGERS being
	/// consecutive.
	/// </summary>
	public enum EInputState
	{

		ZERO_FINGER,
		TAP,
		WAITING_LONG_PRESS_DETECTION,
		LONG_PRESS_LOADING,
		DRAG,
		DOUBLE_TAP,
		WAITING_DOUBLE_TAP_DETECTION,
		WAITING_DOUBLE_LONG_PRESS_DETECTION,
		DOUBLE_LONG_PRESS_LOADING,
		DOUBLE_DRAG,
		THREE_FINGERS,
		FOUR_FINGERS,
		FIVE_FINGERS,
		SIX_FINGERS,
		SEVEN_FINGERS,
		EIGHT_FINGERS,
		NINE_FINGERS,
		TEN_FINGERS,
	}

	/// <summary>
	/// The first four values index the inner arrays of _transitions, and every row lists its edges
	/// in this order. CORRECTING_FINGER_COUNT has no column in the table; only ErrorCaseTransit
	/// uses it, and only to label the leaving and entering events.
	/// </summary>
	public enum EInputStateTransition
	{
		FINGER_ADDED,
		FINGER_REMOVED,
		FINGER_MOVED,
		FINGER_STEADY,
		CORRECTING_FINGER_COUNT
	}

	/// <summary>
	/// Serialized so it can be set in the Unity inspector; Update passes it to every recognizer's
	/// ShouldBeMe.
	/// </summary>
	[SerializeField]
	private bool _UseTouchInputInEditor = true;
	/// <summary>
	/// fromState is the state being left, toState the state being entered, and word the input event
	/// that caused the change.
	/// </summary>
	public delegate void StateTransitionDelegate(InputState sender, EInputState fromState, EInputStateTransition word, EInputState toState);
	public delegate void StateUpdateDelegate(InputState sender, EInputState inState);

	/// <summary>
	/// Per-state object that holds the thresholds Update checks and the events subscribers attach
	/// to. One instance exists per EInputState, and the same instance is reused every time that
	/// state is entered.
	/// </summary>
	public class InputState
	{
		private EInputState _state;
		/// <summary>
		/// Seconds the gesture must last without moving before Update raises FINGER_STEADY. It is
		/// compared against the machine's accumulated timer, so PositiveInfinity means the state
		/// never turns steady.
		/// </summary>
		private float _steadyDuration;
		/// <summary>
		/// Movement limit in centimeters. Update multiplies the recognizer's movement by
		/// centimeters per dot and compares the result with this value, so PositiveInfinity means
		/// FINGER_MOVED never fires from the state.
		/// </summary>
		private float _steadyMaxDistance;

		public event StateTransitionDelegate enteringState;
		public event StateTransitionDelegate leavingState;
		public event StateUpdateDelegate updatingState;

		public InputState (EInputState state, float steadyDuration, float steadyMaxDistance)
		{
			_state = state;
			_steadyDuration = steadyDuration;
			_steadyMaxDistance = steadyMaxDistance;
		}

		#region accessors
		public EInputState State {
			get { return _state; }
		}

		public float SteadyDuration {
			get { return _steadyDuration; }
			set { _steadyDuration = value; }
		}

		public float SteadyMaxDistance {
			get { return _steadyMaxDistance; }
		}

		/// <summary>
		/// Reads the singleton, so every InputState returns the same machine-wide timer, and the
		/// value is only available after Awake has set Instance.
		/// </summary>
		public float CurrentSteadyDuration {
			get { return InputStateMachine.Instance.CurrentSteadyDuration; }
		}

		public Vector2 CurrentPosition {
			get { return InputStateMachine.Instance.CurrentPosition; }
		}

		public Vector2 BeganPosition {
			get { return InputStateMachine.Instance.BeganPosition; }
		}
		#endregion

		#region Internals
		/// <summary>
		/// Called by Transit and ErrorCaseTransit after _currentState already points at this state;
		/// fromState is the state that was left.
		/// </summary>
		public void EnteringState (EInputStateTransition word, EInputState fromState)
		{
			if(enteringState != null)
			{
				enteringState(this, fromState, word, _state);
			}
		}
		/// <summary>
		/// Called while this state is still current, before the machine switches to toState.
		/// </summary>
		public void LeavingState (EInputStateTransition word, EInputState toState)
		{
			if(leavingState != null)
			{
				leavingState(this, _state, word , toState);
			}
		}
		/// <summary>
		/// Called once per frame by Update, only on the state that is current after all of that
		/// frame's transitions and any count correction.
		/// </summary>
		public void UpdatingState ()
		{
			if(updatingState != null)
			{
				updatingState(this, _state);
			}
		}
		#endregion
	}

	/// <summary>
	/// One edge of the state graph: from PreviousState, the input Word leads to NextState. The two
	/// flags decide whether taking the edge restarts gesture measurement.
	/// </summary>
	public class InputStateTransition
	{
		private EInputStateTransition _word;
		private EInputState _previousState;
		private EInputState _nextState;
		private bool _resetBeganPosition;
		private bool _resetCurrentSteadyDuration;

		/// <summary>
		/// Edges built with this constructor reset both the began position and the steady timer.
		/// </summary>
		public InputStateTransition(EInputState previousState, EInputStateTransition word, EInputState nextState)
		{
			_previousState = previousState;
			_word = word;
			_nextState = nextState;
			_resetBeganPosition = true;
			_resetCurrentSteadyDuration = true;
		}

		/// <summary>
		/// Passing false keeps the began position, movement snapshot and steady timer running
		/// across the edge. For example, TAP to WAITING_LONG_PRESS_DETECTION uses false: TAP turns
		/// steady at 0.2 s, the timer keeps counting, and the waiting state's 0.21 s limit is
		/// reached about 0.01 s later. Its 0.5 cm movement limit is also measured from the original
		/// touch point.
		/// </summary>
		public InputStateTransition(EInputState previousState, EInputStateTransition word, EInputState nextState, bool resetGesture)
		{
			_previousState = previousState;
			_word = word;
			_nextState = nextState;
			_resetBeganPosition = resetGesture;
			_resetCurrentSteadyDuration = resetGesture;
		}

		public EInputStateTransition Word {
			get { return _word; }
		}

		public EInputState PreviousState {
			get { return _previousState; }
		}

		public EInputState NextState {
			get { return _nextState; }
		}

		public bool ResetBeganPosition {
			get { return _resetBeganPosition; }
		}

		public bool ResetCurrentSteadyDuration {
			get { return _resetCurrentSteadyDuration; }
		}
	}

	/// <summary>
	/// Arguments are state, steady seconds and movement centimeters. Entries must follow
	/// EInputState order because they are indexed by the enum's integer value. LONG_PRESS_LOADING
	/// and DOUBLE_LONG_PRESS_LOADING turn steady after 42 seconds and, with an infinite distance,
	/// never raise FINGER_MOVED.
	/// </summary>
	InputState[] _states = new InputState[] {
	                                         new InputState(EInputState.ZERO_FINGER, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.TAP, 0.2f, 1.0f),
	                                         new InputState(EInputState.WAITING_LONG_PRESS_DETECTION, 0.21f, 0.5f),
	                                         new InputState(EInputState.LONG_PRESS_LOADING, 42, float.PositiveInfinity),
	                                         new InputState(EInputState.DRAG, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.DOUBLE_TAP, 0.1f, 1.0f),
	                                         new InputState(EInputState.WAITING_DOUBLE_TAP_DETECTION, 0.1f, 5.0f),
	                                         new InputState(EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, 0.4f, 0.5f),
	                                         new InputState(EInputState.DOUBLE_LONG_PRESS_LOADING, 42, float.PositiveInfinity),
	                                         new InputState(EInputState.DOUBLE_DRAG, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.THREE_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.FOUR_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.FIVE_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.SIX_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.SEVEN_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.EIGHT_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.NINE_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	                                         new InputState(EInputState.TEN_FINGERS, float.PositiveInfinity, float.PositiveInfinity),
	};

	/// <summary>
	/// One row per state in EInputState order, with the columns in each row ordered ADDED, REMOVED,
	/// MOVED, STEADY; Transit indexes it directly by both enum values. Edges marked false keep the
	/// gesture's origin and timer. From ZERO_FINGER the MOVED and STEADY edges never fire, because
	/// that state's thresholds are infinite. Adding a finger to TEN_FINGERS leads to ZERO_FINGER.
	/// </summary>
	InputStateTransition[][] _transitions = new InputStateTransition[][] {
	                                                                      new InputStateTransition[] {	//0 FINGER
		new InputStateTransition(EInputState.ZERO_FINGER, EInputStateTransition.FINGER_ADDED, EInputState.TAP),
		new InputStateTransition(EInputState.ZERO_FINGER, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.ZERO_FINGER, EInputStateTransition.FINGER_MOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.ZERO_FINGER, EInputStateTransition.FINGER_STEADY, EInputState.ZERO_FINGER)
	},

																		  new InputStateTransition[] {	//1 TAP
		new InputStateTransition(EInputState.TAP, EInputStateTransition.FINGER_ADDED, EInputState.DOUBLE_TAP),
		new InputStateTransition(EInputState.TAP, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.TAP, EInputStateTransition.FINGER_MOVED, EInputState.DRAG, false),
		new InputStateTransition(EInputState.TAP, EInputStateTransition.FINGER_STEADY, EInputState.WAITING_LONG_PRESS_DETECTION, false)
	},

																		  new InputStateTransition[] {	//2 WAITING_LONG_PRESS_DETECTION
		new InputStateTransition(EInputState.WAITING_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_ADDED, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.WAITING_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.WAITING_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_MOVED, EInputState.DRAG, false),
		new InputStateTransition(EInputState.WAITING_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_STEADY, EInputState.LONG_PRESS_LOADING)
	},

																		  new InputStateTransition[] {	//3 LONG_PRESS_LOADING
		new InputStateTransition(EInputState.LONG_PRESS_LOADING, EInputStateTransition.FINGER_ADDED, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.LONG_PRESS_LOADING, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.LONG_PRESS_LOADING, EInputStateTransition.FINGER_MOVED, EInputState.DRAG),
		new InputStateTransition(EInputState.LONG_PRESS_LOADING, EInputStateTransition.FINGER_STEADY, EInputState.DRAG)
	},

																		  new InputStateTransition[] {	//4 DRAG
		new InputStateTransition(EInputState.DRAG, EInputStateTransition.FINGER_ADDED, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.DRAG, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.DRAG, EInputStateTransition.FINGER_MOVED, EInputState.DRAG),
		new InputStateTransition(EInputState.DRAG, EInputStateTransition.FINGER_STEADY, EInputState.DRAG)
	},

																		  new InputStateTransition[] {	//5 DOUBLE_TAP
		new InputStateTransition(EInputState.DOUBLE_TAP, EInputStateTransition.FINGER_ADDED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.DOUBLE_TAP, EInputStateTransition.FINGER_REMOVED, EInputState.WAITING_DOUBLE_TAP_DETECTION),
		new InputStateTransition(EInputState.DOUBLE_TAP, EInputStateTransition.FINGER_MOVED, EInputState.DOUBLE_DRAG, false),
		new InputStateTransition(EInputState.DOUBLE_TAP, EInputStateTransition.FINGER_STEADY, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, false)
	},

																		  new InputStateTransition[] {	//6 WAITING_DOUBLE_TAP_DETECTION
		new InputStateTransition(EInputState.WAITING_DOUBLE_TAP_DETECTION, EInputStateTransition.FINGER_ADDED, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.WAITING_DOUBLE_TAP_DETECTION, EInputStateTransition.FINGER_REMOVED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.WAITING_DOUBLE_TAP_DETECTION, EInputStateTransition.FINGER_MOVED, EInputState.DRAG),
		new InputStateTransition(EInputState.WAITING_DOUBLE_TAP_DETECTION, EInputStateTransition.FINGER_STEADY, EInputState.WAITING_LONG_PRESS_DETECTION, false)
	},

																		  new InputStateTransition[] {	//7 WAITING_DOUBLE_LONG_PRESS_DETECTION
		new InputStateTransition(EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_ADDED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_REMOVED, EInputState.WAITING_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_MOVED, EInputState.DOUBLE_DRAG, false),
		new InputStateTransition(EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION, EInputStateTransition.FINGER_STEADY, EInputState.DOUBLE_LONG_PRESS_LOADING)
	},

																		  new InputStateTransition[] {	//8 DOUBLE_LONG_PRESS_LOADING
		new InputStateTransition(EInputState.DOUBLE_LONG_PRESS_LOADING, EInputStateTransition.FINGER_ADDED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.DOUBLE_LONG_PRESS_LOADING, EInputStateTransition.FINGER_REMOVED, EInputState.WAITING_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.DOUBLE_LONG_PRESS_LOADING, EInputStateTransition.FINGER_MOVED, EInputState.DOUBLE_DRAG),
		new InputStateTransition(EInputState.DOUBLE_LONG_PRESS_LOADING, EInputStateTransition.FINGER_STEADY, EInputState.DOUBLE_DRAG)
	},

																		  new InputStateTransition[] {	//9 DOUBLE_DRAG
		new InputStateTransition(EInputState.DOUBLE_DRAG, EInputStateTransition.FINGER_ADDED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.DOUBLE_DRAG, EInputStateTransition.FINGER_REMOVED, EInputState.WAITING_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.DOUBLE_DRAG, EInputStateTransition.FINGER_MOVED, EInputState.DOUBLE_DRAG),
		new InputStateTransition(EInputState.DOUBLE_DRAG, EInputStateTransition.FINGER_STEADY, EInputState.DOUBLE_DRAG)
	},

																		  new InputStateTransition[] {	//10 THREE_FINGERS
		new InputStateTransition(EInputState.THREE_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.FOUR_FINGERS),
		new InputStateTransition(EInputState.THREE_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION),
		new InputStateTransition(EInputState.THREE_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.THREE_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.THREE_FINGERS)
	},

																		  new InputStateTransition[] {	//11 FOUR_FINGERS
		new InputStateTransition(EInputState.FOUR_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.FIVE_FINGERS),
		new InputStateTransition(EInputState.FOUR_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.THREE_FINGERS),
		new InputStateTransition(EInputState.FOUR_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.FOUR_FINGERS),
		new InputStateTransition(EInputState.FOUR_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.FOUR_FINGERS)
	},

																		  new InputStateTransition[] {	//12 FIVE_FINGERS
		new InputStateTransition(EInputState.FIVE_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.SIX_FINGERS),
		new InputStateTransition(EInputState.FIVE_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.FOUR_FINGERS),
		new InputStateTransition(EInputState.FIVE_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.FIVE_FINGERS),
		new InputStateTransition(EInputState.FIVE_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.FIVE_FINGERS)
	},

																		  new InputStateTransition[] {	//13 SIX_FINGERS
		new InputStateTransition(EInputState.SIX_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.SEVEN_FINGERS),
		new InputStateTransition(EInputState.SIX_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.FIVE_FINGERS),
		new InputStateTransition(EInputState.SIX_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.SIX_FINGERS),
		new InputStateTransition(EInputState.SIX_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.SIX_FINGERS)
	},

																		  new InputStateTransition[] {	//14 SEVEN_FINGERS
		new InputStateTransition(EInputState.SEVEN_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.EIGHT_FINGERS),
		new InputStateTransition(EInputState.SEVEN_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.SIX_FINGERS),
		new InputStateTransition(EInputState.SEVEN_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.SEVEN_FINGERS),
		new InputStateTransition(EInputState.SEVEN_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.SEVEN_FINGERS)
	},

																		  new InputStateTransition[] {	//15 EIGHT_FINGERS
		new InputStateTransition(EInputState.EIGHT_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.NINE_FINGERS),
		new InputStateTransition(EInputState.EIGHT_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.SEVEN_FINGERS),
		new InputStateTransition(EInputState.EIGHT_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.EIGHT_FINGERS),
		new InputStateTransition(EInputState.EIGHT_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.EIGHT_FINGERS)
	},

																		  new InputStateTransition[] {	//16 NINE_FINGERS
		new InputStateTransition(EInputState.NINE_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.TEN_FINGERS),
		new InputStateTransition(EInputState.NINE_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.EIGHT_FINGERS),
		new InputStateTransition(EInputState.NINE_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.NINE_FINGERS),
		new InputStateTransition(EInputState.NINE_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.NINE_FINGERS)
	},

																		  new InputStateTransition[] {	//17 TEN_FINGERS
		new InputStateTransition(EInputState.TEN_FINGERS, EInputStateTransition.FINGER_ADDED, EInputState.ZERO_FINGER),
		new InputStateTransition(EInputState.TEN_FINGERS, EInputStateTransition.FINGER_REMOVED, EInputState.NINE_FINGERS),
		new InputStateTransition(EInputState.TEN_FINGERS, EInputStateTransition.FINGER_MOVED, EInputState.TEN_FINGERS),
		new InputStateTransition(EInputState.TEN_FINGERS, EInputStateTransition.FINGER_STEADY, EInputState.TEN_FINGERS)
	}

	};

	/// <summary>
	/// Used in place of Screen.dpi when it reports zero or a negative value.
	/// </summary>
	private const float _defaultDpi = 200;
	private const float _centimetersPerInches = 2.54f;

	/// <summary>
	/// Finger count each state stands for, used by Update to detect a state that disagrees with the
	/// hardware. Example: FIVE_FINGERS gives 3 + (FIVE_FINGERS - THREE_FINGERS) = 3 + 2 = 5. An
	/// integer that matches no member returns -1.
	/// </summary>
	private static int GetNumberOfFingerForInputState (EInputState eState)
	{
		switch(eState) {
		case EInputState.ZERO_FINGER:
			return 0;
		case EInputState.TAP:
		case EInputState.WAITING_LONG_PRESS_DETECTION:
		case EInputState.LONG_PRESS_LOADING:
		case EInputState.DRAG:
		case EInputState.WAITING_DOUBLE_TAP_DETECTION:
			return 1;
		case EInputState.DOUBLE_TAP:
		case EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION:
		case EInputState.DOUBLE_LONG_PRESS_LOADING:
		case EInputState.DOUBLE_DRAG:
			return 2;
		case EInputState.THREE_FINGERS:
		case EInputState.FOUR_FINGERS:
		case EInputState.FIVE_FINGERS:
		case EInputState.SIX_FINGERS:
		case EInputState.SEVEN_FINGERS:
		case EInputState.EIGHT_FINGERS:
		case EInputState.NINE_FINGERS:
		case EInputState.TEN_FINGERS:
			return 3 + eState - EInputState.THREE_FINGERS;
		}
		return -1;
	}

	/// <summary>
	/// Target state for count correction. One and two fingers map to the waiting-for-long-press
	/// states rather than TAP or DOUBLE_TAP. For example, 4 gives THREE_FINGERS + 1 = FOUR_FINGERS.
	/// Negative counts and counts above ten fall back to ZERO_FINGER.
	/// </summary>
	private static EInputState GetDefaultStateForNumberOfFinger (int numberOfFinger)
	{
		switch(numberOfFinger) {
		case 0: return EInputState.ZERO_FINGER;
		case 1: return EInputState.WAITING_LONG_PRESS_DETECTION;
		case 2: return EInputState.WAITING_DOUBLE_LONG_PRESS_DETECTION;
		case 3:
		case 4:
		case 5:
		case 6:
		case 7:
		case 8:
		case 9:
		case 10:
			return EInputState.THREE_FINGERS + numberOfFinger - 3;
		}
		return EInputState.ZERO_FINGER;
	}


	/// <summary>
	/// Contract for an input source. UpdateUpAndDown returns the frame's finger changes as an
	/// ordered array (true adds a finger, false removes one), and Update applies each in turn.
	/// TakeSnapshot fixes the reference point for MovementSinceLastSnapshot. NumberOfFinger must
	/// agree with the events already returned, or Update will correct the state.
	/// </summary>
	private interface ILowLevelInputRecognizer
	{
		bool[] UpdateUpAndDown();
		void TakeSnapshot();
		float MovementSinceLastSnapshot { get; }
		Vector2 Position { get;	}
		int NumberOfFinger { get; }
		EInputType InputType { get; }
		bool ShouldBeMe(bool touchControlInEditor);
	}

	/// <summary>
	/// Reads mouse buttons 0 to 2 through Unity's Input mouse API, counting each held button as one
	/// finger. It is selected only while Input.touchCount is above zero. Position comes from the
	/// pad cursor projected through the camera when both were found and isTouch is false, and from
	/// the mouse position otherwise.
	/// </summary>
	private class TouchLowLevelInputRecognizer : ILowLevelInputRecognizer
	{
		Vector2 _mousePositionAtSnapshot;

		/// <summary>
		/// Last reported pressed state per button; NumberOfFinger counts these, so it always
		/// matches the events already emitted.
		/// </summary>
		bool[] _buttonsPressed = new bool[3];
		/// <summary>
		/// Marks a button whose release was reported because the pointer left the screen, so a
		/// later press change that arrives without an up or down event is ignored instead of being
		/// reported twice.
		/// </summary>
		bool[] _wasOutOfScreen = new bool[3];

		/// <summary>
		/// Off screen, every held button is reported as released and flagged. On screen, the
		/// current pressed state is compared with the remembered one. A change that comes with an
		/// up or down event is reported. A change without such an event is reported unless the
		/// button was flagged, in which case the old value is kept. Up and down in the same frame
		/// emit two events that end in the current state.
		/// </summary>
		public bool[] UpdateUpAndDown ()
		{
			List<bool> lResult = new List<bool>();

			if (!MouseIsOnScreen())
			{
				for(int lButton = 0; lButton < 3; ++lButton)
				{
					if (_buttonsPressed[lButton])
					{
						lResult.Add(false);
						_buttonsPressed[lButton] = false;
						_wasOutOfScreen[lButton] = true;
					}
				}
			}
			else
			{
				for(int lButton = 0; lButton < 3; ++lButton)
				{
					bool lIsUp = Input.GetMouseButtonUp(lButton);
					bool lIsDown = Input.GetMouseButtonDown(lButton);
					bool lIsPressed = Input.GetMouseButton(lButton);
					bool lWasPressed = _buttonsPressed[lButton];
					bool lWasOutOfScreenBeforeThisFrame = _wasOutOfScreen[lButton];

					_buttonsPressed[lButton] = lIsPressed;
					_wasOutOfScreen[lButton] = false;

					if (lIsPressed != lWasPressed)
					{
						if(!(lIsUp || lIsDown))
						{
							// Example: button 0 is held while the pointer leaves the screen, so a
							// release is reported. When the pointer comes back still pressed, no
							// down event arrives, so the button stays counted as released and
							// nothing is emitted.
							if (lWasOutOfScreenBeforeThisFrame)
							{
								_buttonsPressed[lButton] = lWasPressed;
								_wasOutOfScreen[lButton] = true;
							}
							else
							{
								lResult.Add(lIsPressed ? true : false);
							}
						}
						else
						{
							lResult.Add(lIsPressed ? true : false);
						}
					}
					else
					{
						// Both events arriving with no net change means a quick press-release or
						// release-press: if the button is now held, emit release then press,
						// otherwise press then release.
						if (lIsUp && lIsDown)
						{
							Debug.LogWarning("[InputStateMachine] up and down in the same frame!");
							if (lIsPressed)
							{
								lResult.Add(false);
								lResult.Add(true);
							}
							else
							{
								lResult.Add(true);
								lResult.Add(false);
							}
						}
						else if (lIsUp || lIsDown)
						{
							// Reached, for example, when a button held since it came back on
							// screen is finally released: remembered and current are both false,
							// but an up event arrives.
							Debug.LogError("[InputStateMachine] pressed == wasPressed  and only up or down for button " + lButton + ". Trying to recover from this was out of screen? " + lWasOutOfScreenBeforeThisFrame);
						}
					}
				}
			}
			return lResult.ToArray();
		}

		/// <summary>
		/// Uses Position, so the snapshot comes from the same source (cursor object or mouse) that
		/// movement is later measured against.
		/// </summary>
		public void TakeSnapshot ()
		{
			_mousePositionAtSnapshot = Position;
		}

		/// <summary>
		/// The value Update multiplies by centimeters per dot, computed from the same source
		/// Position uses.
		/// </summary>
		public float MovementSinceLastSnapshot
		{
			get {
				if (isCameraFound && isCursorFound && !isTouch)
					return (_camera.WorldToScreenPoint(_cursor.transform.position).XY() - _mousePositionAtSnapshot).magnitude;
				return (Input.mousePosition.XY() - _mousePositionAtSnapshot).magnitude;
			}
		}

		public Vector2 Position
		{
			get {
				if (isCameraFound && isCursorFound && !isTouch)
					return _camera.WorldToScreenPoint(_cursor.transform.position).XY();
				return Input.mousePosition.XY();
			}
		}

		/// <summary>
		/// Off screen this returns 0, which matches UpdateUpAndDown having reported every held
		/// button as released.
		/// </summary>
		public int NumberOfFinger
		{
			get {
				if (MouseIsOnScreen())
				{
					int lResult = 0;
					for (int lButton=0; lButton<3; ++lButton)
					{
						lResult += _buttonsPressed[lButton] ? 1 : 0;
					}
					return lResult;
				}
				else
					return 0;

			}
		}

		private bool MouseIsOnScreen ()
		{
			return new Rect(0, 0, Screen.width, Screen.height).Contains(Input.mousePosition.XY());
		}

		public EInputType InputType {
			get { return EInputType.TOUCH; }
		}

		/// <summary>
		/// Checked first in Update, so any active touch wins over the mouse and the pad.
		/// </summary>
		public bool ShouldBeMe(bool touchControlInEditor)
		{
			return Input.touchCount > 0;
		}
	}

	/// <summary>
	/// Tracks one mouse button at a time: button 0 counts as one finger and button 1 as two, and
	/// _currentPressedButton is -1 when neither is held. NumberOfFinger is therefore the button
	/// index plus one.
	/// </summary>
	private class MouseLowLevelInputRecognizer : ILowLevelInputRecognizer
	{
		Vector2 _mousePositionAtSnapshot;

		int _currentPressedButton = -1;
		Vector2 _previousMousePosition = Vector2.zero;

		/// <summary>
		/// Events encode finger counts. Pressing button 0 from idle gives [true] (0 to 1 finger),
		/// and pressing button 1 gives [true, true] (0 to 2). Switching from 0 to 1 gives [false,
		/// true, true] (1, 0, 1, 2), and from TAP this walks TAP, ZERO_FINGER, TAP, DOUBLE_TAP.
		/// Switching from 1 to 0 gives [false, false, true] (2 to 1). Releasing removes as many
		/// fingers as the button stood for.
		/// </summary>
		public bool[] UpdateUpAndDown ()
		{
			if (_currentPressedButton >= 0) {
				if (Input.GetMouseButton(_currentPressedButton)) {
					return new bool[]{};
				} else if (Input.GetMouseButton((_currentPressedButton + 1) % 2)) {
					_currentPressedButton = (_currentPressedButton + 1) % 2;
					if (_currentPressedButton == 0)
						return new bool[]{false, false, true};
					else
						return new bool[]{false, true, true};
				} else {
					int oldButton = _currentPressedButton;
					_currentPressedButton = -1;
					if (oldButton == 0)
						return new bool[]{false};
					else
						return new bool[]{false, false};
				}
			} else {
				if (Input.GetMouseButton(0)) {
					_currentPressedButton = 0;
					return new bool[]{true};
				} else if (Input.GetMouseButton(1)) {
					_currentPressedButton = 1;
					return new bool[]{true, true};
				}
			}

			return new bool[]{};
		}

		public void TakeSnapshot ()
		{
			_mousePositionAtSnapshot = Input.mousePosition.XY();
		}

		public float MovementSinceLastSnapshot
		{
			get { return (Input.mousePosition.XY() - _mousePositionAtSnapshot).magnitude; }
		}

		public Vector2 Position
		{
			get { return Input.mousePosition.XY(); }
		}

		public int NumberOfFinger
		{
			get { return _currentPressedButton + 1; }
		}

		public EInputType InputType {
			get { return EInputType.MOUSE; }
		}

		/// <summary>
		/// Selected only when there are no touches and some button from 0 to 2 is held; button 2
		/// can select this recognizer but is never tracked by UpdateUpAndDown.
		/// </summary>
		public bool ShouldBeMe(bool touchControlInEditor)
		{
			return	Input.touchCount == 0 &&
					(Input.GetMouseButton(0) ||
					 Input.GetMouseButton(1) ||
					 Input.GetMouseButton(2));
		}
	}

	/// <summary>
	/// Same one-button-at-a-time scheme as the mouse recognizer, driven by controller triggers.
	/// _buttons[0] comes from the right trigger axis or R1 key and counts as one finger;
	/// _buttons[1] comes from the left trigger or L1 and counts as two. It also finds the on-screen
	/// cursor and camera after a scene load.
	/// </summary>
	private class PadLowLevelInputRecognizer : ILowLevelInputRecognizer
	{
		Vector2 _mousePositionAtSnapshot;

		int _currentPressedButton = -1;
		bool[] _buttons = new bool[2];
		Vector2 _previousMousePosition = Vector2.zero;

		public bool[] UpdateUpAndDown ()
		{
			// The search only runs while this recognizer is the current one. It repeats every
			// frame until both the tagged cursor and the main camera are found, and it writes the
			// static fields the touch recognizer also reads.
			if (shouldSearchForCameraAndCursor) {
				_cursor = GameObject.FindGameObjectWithTag ("Target");
				GameObject gosCamera = GameObject.FindGameObjectWithTag("MainCamera");

				if (gosCamera != null) {
					_camera = gosCamera.GetComponent<Camera> ();
					isCameraFound = true;
				}

				if (_cursor != null) {
					_cursor.SetActive (true);
					isCursorFound = true;
				}
				shouldSearchForCameraAndCursor = !(isCursorFound && isCameraFound);
			}
			
			// A trigger axis above this value counts as pressed.
			float triggerThreshold = 0.2f;
			_buttons[1] = Input.GetAxis (InputStateMachine.l2Controller) > triggerThreshold || Input.GetKey (InputStateMachine.l1ButtonKeyCode);
			_buttons[0] = Input.GetAxis (InputStateMachine.r2Controller) > triggerThreshold || Input.GetKey (InputStateMachine.r1ButtonKeyCode);
			if (_currentPressedButton >= 0) {
				if (_buttons[_currentPressedButton]) {
					return new bool[]{};
				} else if (_buttons[(_currentPressedButton + 1) % 2]) {
					_currentPressedButton = (_currentPressedButton + 1) % 2;
					if (_currentPressedButton == 0)
						return new bool[]{false, false, true};
					else
						return new bool[]{false, true, true};
				} else {
					int oldButton = _currentPressedButton;
					_currentPressedButton = -1;
					if (oldButton == 0)
						return new bool[]{false};
					else
						return new bool[]{false, false};
				}
			} else {
				if (_buttons[0]) {
					_currentPressedButton = 0;
					return new bool[]{true};
				} else if (_buttons[1]) {
					_currentPressedButton = 1;
					return new bool[]{true, true};
				}
			}
			
			return new bool[]{};
		}
		
		/// <summary>
		/// Matches Position's source, so movement is measured between two points of the same kind.
		/// </summary>
		public void TakeSnapshot ()
		{
			if (isCameraFound && isCursorFound)
				_mousePositionAtSnapshot = _camera.WorldToScreenPoint(_cursor.transform.position).XY();
			else
				_mousePositionAtSnapshot = Input.mousePosition.XY();
		}
		
		public float MovementSinceLastSnapshot
		{
			get {
				if (isCameraFound && isCursorFound)
					return (_camera.WorldToScreenPoint(_cursor.transform.position).XY() - _mousePositionAtSnapshot).magnitude;
				else
					return (Input.mousePosition.XY() - _mousePositionAtSnapshot).magnitude;
			}
		}
		
		public Vector2 Position
		{
			get {
				if (isCameraFound && isCursorFound)
					return _camera.WorldToScreenPoint(_cursor.transform.position).XY();
				else
					return Input.mousePosition.XY(); 
			}
		}
		
		public int NumberOfFinger
		{
			get { return _currentPressedButton + 1; }
		}
		
		public EInputType InputType {
			get { return EInputType.PAD; }
		}
		
		/// <summary>
		/// Selected when the submit key is held or either stick is pushed beyond 0.2 on any axis;
		/// triggers alone do not select it. Update only switches when a recognizer claims the
		/// frame, so the pad stays current after the sticks are released until touch or the mouse
		/// takes over.
		/// </summary>
		public bool ShouldBeMe(bool touchControlInEditor)
		{
			bool rightStickPressed = Mathf.Abs (Input.GetAxis (ControllersInputManager.controllerLookVertical)) > 0.2f 
										|| Mathf.Abs (Input.GetAxis (ControllersInputManager.controllerLookHorizontal)) > 0.2f;
			bool leftStickPressed = Mathf.Abs (Input.GetAxis (ControllersInputManager.controllerVertical)) > 0.2f 
										|| Mathf.Abs (Input.GetAxis (ControllersInputManager.controllerHorizontal)) > 0.2f;
			return Input.GetKey (ControllersInputManager.submitKey)
										|| rightStickPressed 
										|| leftStickPressed;
		}
		
	}
	
    /// <summary>
    /// Static event raised by Update with the old and new input type whenever a different
    /// recognizer is selected.
    /// </summary>
    public static event System.Action<EInputType, EInputType> inputHasChanged;

    /// <summary>
    /// Starts as TOUCH to match the recognizer Awake selects first.
    /// </summary>
    private static EInputType _currentInputType = EInputType.TOUCH;

    /// <summary>
    /// Together with isCameraFound, this decides whether the touch and pad recognizers use the
    /// projected cursor instead of the mouse position.
    /// </summary>
    private static bool isCursorFound = false;
    private static bool isCameraFound = false;

    private static Vector3 currentScreensPosition = Vector3.zero;

    /// <summary>
    /// Set after a scene load and cleared by the pad recognizer once both objects are found.
    /// </summary>
    private static bool shouldSearchForCameraAndCursor = false;

    /// <summary>
    /// Unity calls this after a scene load. Clearing the found flags makes positions fall back to
    /// the mouse until the pad recognizer finds the tagged objects again in the new scene.
    /// </summary>
    void OnLevelWasLoaded (int level)
    {
        	shouldSearchForCameraAndCursor = true;
			isCameraFound = false;
			isCursorFound = false;
	}

	/// <summary>
	/// Found by the "Target" tag and activated when found; its world position is projected through
	/// _camera to give screen positions.
	/// </summary>
	private static GameObject _cursor;
	private static Camera _camera;

	/// <summary>
	/// When true, the touch recognizer uses the mouse position even if a cursor and camera were
	/// found.
	/// </summary>
	public static bool isTouch = false;
	private static float prevValueL = 0.0f;
	private static float prevValueR = 0.0f;

    /// <summary>
    /// Order is priority: Update selects the first entry whose ShouldBeMe returns true, and Awake
    /// starts with the first entry.
    /// </summary>
    private ILowLevelInputRecognizer[] _possibleInputsrecognizers = {
	                               		new TouchLowLevelInputRecognizer(),
		                                new MouseLowLevelInputRecognizer(),
		                            	new PadLowLevelInputRecognizer(),
	                               	}; 

	/// <summary>
	/// These pad bindings are copied from ControllersInputManager in Start, which Unity runs before
	/// the first Update, so they are set before the pad recognizer reads them.
	/// </summary>
	private static KeyCode l1ButtonKeyCode;
	private static KeyCode r1ButtonKeyCode;
	private static string l2Controller;
	private static string r2Controller;

	/// <summary>
	/// Indexes _states and _transitions; it starts at the enum default, ZERO_FINGER.
	/// </summary>
	private EInputState _currentState;
	private ILowLevelInputRecognizer _currentLowLevelTransitions;
	/// <summary>
	/// Seconds accumulated from Time.deltaTime since the last reset. Transitions whose flag is
	/// false leave it running.
	/// </summary>
	private float _currentSteadyDuration;

	/// <summary>
	/// Written only by ChangeBeganPosition, together with the recognizer snapshot.
	/// </summary>
	private Vector2 _beganPosition;
	private Vector2 _currentPosition;
	/// <summary>
	/// Cleared at the start of each Update so ChangeBeganPosition acts at most once per frame, even
	/// when several transitions fire in that frame.
	/// </summary>
	private bool _beganPositionChangedEventHasAlreadyBeenCalledThisFrame;

	/// <summary>
	/// Converts recognizer movement to centimeters. At the default 200 dpi, 2.54 / 200 = 0.0127 cm
	/// per dot, so TAP's 1.0 cm limit is crossed after about 79 dots of movement.
	/// </summary>
	private float _centimetersPerDots;

	private static InputStateMachine _instance = null;
	/// <summary>
	/// Set in Awake; InputState's live accessors read through it.
	/// </summary>
	public static InputStateMachine Instance
	{
		get { return _instance; }
	}

	public static EInputType CurrentInputType
	{
		get { return _currentInputType; }
	}

	#region Enumeration
	public InputState CurrentState
	{
		get { return _states[(int)_currentState]; }
	}

	/// <summary>
	/// Lets callers subscribe to any state's events before that state is entered.
	/// </summary>
	public InputState this[EInputState state]
	{
		get { return _states[(int)state]; }
	}

	/// <summary>
	/// Enumerates all eighteen InputState objects in EInputState order.
	/// </summary>
	public IEnumerator<InputState> GetEnumerator ()
	{
		return ((IEnumerable<InputState>)_states).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator ()
	{
		return _states.GetEnumerator();
	}
	#endregion

	#region Informations accessors
	public float CurrentSteadyDuration
	{
		get { return _currentSteadyDuration; }
	}
	public Vector2 BeganPosition
	{
		get { return _beganPosition; }
	}
	public Vector2 CurrentPosition
	{
		get { return _currentPosition; }
	}
    #endregion

    #region events

	/// <summary>
	/// If it is the first time we requesting a changement of the began position during this very frame
	/// signale it to everybody.
	/// </summary>
	/// <param name="position">Position.</param>
	private void ChangeBeganPosition(Vector2 position)
	{
		// Only the first call in a frame moves the began position and retakes the snapshot; later
		// calls in the same frame are ignored entirely, including the event.
		if(!_beganPositionChangedEventHasAlreadyBeenCalledThisFrame)
		{
			_beganPosition = position;
			_currentLowLevelTransitions.TakeSnapshot();
			_beganPositionChangedEventHasAlreadyBeenCalledThisFrame = true;
			if(beganPositionChanged != null)
				beganPositionChanged(position);
		}
	}

    /// <summary>
    /// Raised each frame before any transition, so the state it carries is the one left at the end
    /// of the previous frame.
    /// </summary>
    public event System.Action<Vector2, EInputState> updatingStateMachine;
    public event System.Action<Vector2> beganPositionChanged;

	#endregion

	#region Unity API
	/// <summary>
	/// Registers the singleton, derives centimeters per dot, selects the touch recognizer, and
	/// primes its button memory. The events returned by that first UpdateUpAndDown are discarded,
	/// so buttons already held are only recorded, and the finger-count check in Update brings the
	/// state in line. The initial ChangeBeganPosition also takes the first snapshot.
	/// </summary>
	void Awake ()
	{
		_instance = this;

		float dotsPerInch = Screen.dpi;
		if (dotsPerInch <= 0)
		{
			Debug.LogWarning("[InputStateMachine] Defaulting dpi of the device to " + _defaultDpi);
			dotsPerInch = _defaultDpi;
		}

		// Example: a 400 dpi screen gives 2.54 / 400 = 0.00635 cm per dot.
		_centimetersPerDots = _centimetersPerInches / dotsPerInch;

		_currentLowLevelTransitions = _possibleInputsrecognizers[0];
		_currentInputType = _currentLowLevelTransitions.InputType;
		_currentLowLevelTransitions.UpdateUpAndDown();
		_currentPosition = _currentLowLevelTransitions.Position;
		ChangeBeganPosition(_currentPosition);
		_currentSteadyDuration = 0;
	}

	void Start ()
	{
		l1ButtonKeyCode = ControllersInputManager.l1ButtonKeyCode;
		r1ButtonKeyCode = ControllersInputManager.r1ButtonKeyCode;
		l2Controller = ControllersInputManager.controllerL2;
		r2Controller = ControllersInputManager.controllerR2;
	}

	/// <summary>
	/// Order matters. First the recognizer is chosen, then the per-frame flag is cleared, events
	/// are read, the timer is advanced, and transitions are applied. The finger count is then
	/// corrected, and finally the current state's update event is fired.
	/// </summary>
	void Update ()
	{
		//Determine the good low level input recognizer
		foreach (ILowLevelInputRecognizer tryThisOne in _possibleInputsrecognizers) {
			// The first recognizer that claims the frame wins; if none does, the previous
			// recognizer stays selected.
			if (tryThisOne.ShouldBeMe (_UseTouchInputInEditor)) {
				if (_currentLowLevelTransitions != tryThisOne) {
					EInputType oldInputType = _currentLowLevelTransitions.InputType;
					_currentLowLevelTransitions = tryThisOne;
					_currentInputType = _currentLowLevelTransitions.InputType;
					if (inputHasChanged != null)
						inputHasChanged (oldInputType, _currentInputType);
				}
				break;
			}
		}

		_beganPositionChangedEventHasAlreadyBeenCalledThisFrame = false;

		bool[] upAndDown = _currentLowLevelTransitions.UpdateUpAndDown();
		// The timer is advanced before the checks, and a resetting transition then sets it to zero
		// after this frame's time was counted.
		_currentSteadyDuration += Time.deltaTime;
		_currentPosition = _currentLowLevelTransitions.Position;

		if(updatingStateMachine != null)
			updatingStateMachine (_currentPosition, _currentState);

		//Detect transition
		if (upAndDown.Length > 0)
		{
			foreach (bool lUpDown in upAndDown)
			{
				Transit(lUpDown ? EInputStateTransition.FINGER_ADDED : EInputStateTransition.FINGER_REMOVED, _currentPosition);
			}
		}
		else
		{
			// Movement is tested before time, so a finger that both moved and waited long enough
			// counts as moved. At most one of MOVED or STEADY fires per frame.
			if (_currentLowLevelTransitions.MovementSinceLastSnapshot * _centimetersPerDots > this.CurrentState.SteadyMaxDistance)
			{
				Transit(EInputStateTransition.FINGER_MOVED, _currentPosition);
			}
			else if (_currentSteadyDuration >= this.CurrentState.SteadyDuration)
			{
				Transit(EInputStateTransition.FINGER_STEADY, _currentPosition);
			}
		}

		// Recovers from any disagreement between the state and the hardware, such as events
		// dropped while off screen or buttons held at startup.
		int realNumberOfFinger = _currentLowLevelTransitions.NumberOfFinger;
		if (GetNumberOfFingerForInputState(_currentState) != realNumberOfFinger)
		{
			Debug.LogError("[InputStateMachine] Wrong state \"" + _currentState +"\" for number of finger " + realNumberOfFinger + "!!! Correcting with Djikstra!");
			// The correction goes through the transition table rather than jumping, so subscribers
			// see every intermediate state.
			GoToState(GetDefaultStateForNumberOfFinger(realNumberOfFinger), _currentPosition);
		}

		//Forward Update event to concrete states
		CurrentState.UpdatingState();
	}
	#endregion

	#region Transition
	/// <summary>
	/// Fires the leaving event while the old state is still current, switches state, applies the
	/// edge's reset flags, then fires the entering event. eTransition must be one of the four table
	/// columns.
	/// </summary>
	void Transit (EInputStateTransition eTransition, Vector2 position)
	{
		EInputState previousState = _currentState;
		InputState previousInputState = this.CurrentState;
		InputStateTransition inputStateTransition = _transitions[(int)_currentState][(int)eTransition];
		EInputState newState = inputStateTransition.NextState;
		previousInputState.LeavingState(eTransition, newState);
		_currentState = newState;

		// The reset can be skipped if ChangeBeganPosition already ran earlier in the same frame.
		if (inputStateTransition.ResetBeganPosition)
		{
			ChangeBeganPosition(position);
		}
		if (inputStateTransition.ResetCurrentSteadyDuration)
		{
			_currentSteadyDuration = 0;
		}
		CurrentState.EnteringState(eTransition, previousState);
	}
	#endregion

	#region Error correction
	/// <summary>
	/// Forces the state without consulting the table and always restarts the timer; the began
	/// position is reset unless it already changed this frame. Both events carry
	/// CORRECTING_FINGER_COUNT.
	/// </summary>
	void ErrorCaseTransit (EInputState goToState, Vector2 position)
	{
		EInputState previousState = _currentState;
		InputState previousInputState = this.CurrentState;
		previousInputState.LeavingState(EInputStateTransition.CORRECTING_FINGER_COUNT, goToState);
		_currentState = goToState;

		ChangeBeganPosition(position);
		_currentSteadyDuration = 0;

		CurrentState.EnteringState(EInputStateTransition.CORRECTING_FINGER_COUNT, previousState);
	}

	// Find out how we can get to state "goToState". But first we'll do a breadth-first search in the graph. The predecessor chain can be computed from the search.
	// Do a BFS in graph
	void GoToState(EInputState goToState, Vector2 position)
	{
		// Maps each reached state to the edge that first reached it; the current state maps to
		// null and marks the root of the path.
		Dictionary<EInputState, InputStateTransition> predecessorChain = new Dictionary<EInputState, InputStateTransition>();
		List<EInputState> statesToProcess = new List<EInputState>();
		List<EInputState> nextStates = new List<EInputState>();
		
		predecessorChain.Add(_currentState, null);
		statesToProcess.Add(_currentState);
		statesToProcess.Add(_currentState);
		bool foundAWayToDestination = false;
		while (statesToProcess.Count > 0 && !foundAWayToDestination)
		{
			foreach (EInputState state in statesToProcess)
			{
				foreach (InputStateTransition transition in _transitions[(int)state])
				{
					EInputState nextState = transition.NextState;
					// Only the first discovery of a state is kept, so with the level-by-level
					// search each recorded path uses the fewest transitions.
					if (predecessorChain.ContainsKey(nextState))
						continue;
					predecessorChain.Add (nextState, transition);
					nextStates.Add(nextState);
					if (nextState == goToState)
					{
						foundAWayToDestination = true;
						break;
					}
				}
				if (foundAWayToDestination)
					break;
			}
			
			// Swaps the two lists so the states found at this level become the next level to
			// expand, and the old list is reused.
			statesToProcess.Clear();
			List<EInputState> tmp = statesToProcess;
			statesToProcess = nextStates;
			nextStates = tmp;
		}
		// With a full table every state should be reachable; this branch forces the state directly
		// when the search cannot find it.
		if (!predecessorChain.ContainsKey(goToState))
		{
			Debug.LogError ("[InputStateMachine] State \"" + goToState + "\" is not accessible from current state \"" + _currentState + "\"!!! Making an ErrorCaseTransit!");
			ErrorCaseTransit(goToState, position);
		}
		else
		{
			List<EInputStateTransition> pathToDestination = new List<EInputStateTransition>();
			// Walks back from the target to the root, collecting transition words in reverse
			// order. If the target is already the current state, the path is empty and nothing
			// happens.
			for (EInputState state = goToState; predecessorChain[state] != null; state = predecessorChain[state].PreviousState)
			{
				pathToDestination.Add (predecessorChain[state].Word);
			}
			// Replays the path forward through Transit. Example: from ZERO_FINGER to
			// WAITING_DOUBLE_LONG_PRESS_DETECTION the search finds ADDED to TAP, ADDED to
			// DOUBLE_TAP, then STEADY, so subscribers see three ordinary transitions.
			for (int i = pathToDestination.Count - 1; i >= 0; --i)
			{
				Transit(pathToDestination[i], position);
			}
		}
	}
	#endregion

}
