/*
 * Pauses the game for a tutorial message, shows only the child that matches the current input
 * device, and reveals OK after a delay. ShowPopup can take a target object name and a method name,
 * and records whether the game was already paused. It hides OK, refreshes the input children and
 * subscribes to input changes. OnClickOK unsubscribes and closes the popup, resumes only a pause
 * it caused, and tells TutoManager. Finally it sends the message to the target. UpdateSpecific
 * stops counting once the popup is closed.
 */
using UnityEngine;

/// <summary>
/// Tuto popup. When closed, checks the tuto manager var' to display the next UI message.
/// </summary>
public class PopupTutoBFF : AbstractValbezoPopup
{
    private bool _wasPausedBeforeShowPopup;

    [SerializeField]
    private UIButton _buttonOk = null;

    [SerializeField]
    private GameObject _specificMouseInputChild = null;
    [SerializeField]
    private GameObject _specificTouchInputChild = null;
    [SerializeField]
    private GameObject _specificPadInputChild = null;

    /// <summary>
    /// These serialized values are replaced when ShowPopup receives exactly two arguments, the
    /// object name to find and the method to call.
    /// </summary>
    [SerializeField]
    private GameObject _target = null;
    [SerializeField]
    private string _targetFunctionName = null;

    [SerializeField]
    private float _timeBeforeAllowOk = 1f;

    private float _timeAccu = 0f;

    private bool _bClosePopupCalled = false;

    private void OnClickOK()
    {
        // Unsubscribes first so that the closed popup no longer reacts to input device changes.
        InputStateMachine.inputHasChanged -= RefreshInputs;

        _bClosePopupCalled = true;
        OnFinish();

        if (InGameScene.IsInGame && !_wasPausedBeforeShowPopup)
        {
            InGameScene.Resume();
        }

        if (TutoManager.Instance != null)
        {
            TutoManager.Instance.PopupHasDisapeared();
        }

        if (_target != null)
        {
            _target.gameObject.SendMessage(_targetFunctionName, gameObject, SendMessageOptions.DontRequireReceiver);
        }
    }

    public override void UpdateSpecific()
    {
        // After closing, the timer stops, so OK is not reactivated on a hidden popup.
        if (!_bClosePopupCalled)
        {
            _timeAccu += Time.deltaTime;
            if (_timeAccu >= _timeBeforeAllowOk)
            {
                _buttonOk.gameObject.SetActive(true);
            }
        }
    }

    public override void ShowPopup(object[] args)
    {
        if (args != null && args.Length == 2)
        {
            _target = GameObject.Find(args[0] as string);
            _targetFunctionName = args[1] as string;
        }

        _bClosePopupCalled = false;

        // Only a pause started here is resumed by OnClickOK.
        _wasPausedBeforeShowPopup = InGameScene.IsInGame && InGameScene.Paused;
        if (InGameScene.IsInGame)
        {
            InGameScene.Pause();
        }
        if (_buttonOk != null)
        {
            _buttonOk.gameObject.SetActive(false);
            _timeAccu = 0f;
        }

        // RefreshInputs reads only the current input type, so the first argument has no effect
        // here.
        RefreshInputs(InputStateMachine.EInputType.PAD, InputStateMachine.CurrentInputType);

        // Keeps the visible child in line with device changes while the popup is open, until
        // OnClickOK removes the handler.
        InputStateMachine.inputHasChanged += RefreshInputs;
    }

    private void RefreshInputs(InputStateMachine.EInputType oldInput, InputStateMachine.EInputType newInput)
    {
        SetActiveIfNotNull(_specificMouseInputChild, false);
        SetActiveIfNotNull(_specificTouchInputChild, false);
        SetActiveIfNotNull(_specificPadInputChild, false);

        ValbezoDebug.Log("[PopupTutoBFF] Openening tuto popup with input type " + newInput + ".");

        // Switches on the current input type rather than newInput, which is used only in the log
        // messages.
        switch(InputStateMachine.CurrentInputType)
        {
            case InputStateMachine.EInputType.MOUSE:
                SetActiveIfNotNull(_specificMouseInputChild, true);
                break;
            case InputStateMachine.EInputType.TOUCH:
                SetActiveIfNotNull(_specificTouchInputChild, true);
                break;
            case InputStateMachine.EInputType.PAD:
                SetActiveIfNotNull(_specificPadInputChild, true);
                break;
            default:
                ValbezoDebug.LogError("[PopupTuto] Unknown Input type in Popup tuto : " + newInput);
                break;
        }

        // Force reinit of locs
        InputDependantElement[] inputDependantElements = GetComponentsInChildren<InputDependantElement>();
        foreach (InputDependantElement element in inputDependantElements)
        {
            element.Init();
        }
    }

    private void SetActiveIfNotNull(GameObject go, bool active)
    {
        if (go != null)
        {
            go.SetActive(active);
        }
    }

    public override void OnBackActionCalled()
    {
        OnClickOK();         
    }
}
