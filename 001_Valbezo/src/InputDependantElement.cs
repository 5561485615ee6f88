/*
 * Shows or hides its GameObject by the current input type. It is visible only for _inputType, or
 * for every other type when _exludeSelectedInput is set. It refreshes on Start, on Init and on
 * each inputHasChanged event, subscribing in Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class InputDependantElement : MonoBehaviour {

    [SerializeField]
    private bool _exludeSelectedInput = false;

    /// <summary>
    /// Prevents a double subscription and prevents removing a handler that was never added.
    /// </summary>
    private bool _registeredOnInputChangeEvent = false;

    [SerializeField]
    private InputStateMachine.EInputType _inputType = InputStateMachine.EInputType.TOUCH;

    void Awake()
    {
        if (!_registeredOnInputChangeEvent)
        {
            InputStateMachine.inputHasChanged += Refresh;
            _registeredOnInputChangeEvent = true;
        }
    }

    void Start()
    {
        Refresh();
    }

    public void Init()
    {
        Refresh();
    }

    void OnDestroy()
    {
        if (_registeredOnInputChangeEvent)
        {
            InputStateMachine.inputHasChanged -= Refresh;
            _registeredOnInputChangeEvent = false;
        }
    }

    /// <summary>
    /// Event adapter: both input types are ignored and the current type is read again.
    /// </summary>
    public void Refresh(InputStateMachine.EInputType oldInputType, InputStateMachine.EInputType newInputType)
    {
        Refresh();
    }

    public void Refresh()
    {
        if (!_exludeSelectedInput)
        {
            gameObject.SetActive(InputStateMachine.CurrentInputType == _inputType);
        }
        else
        {
            gameObject.SetActive(!(InputStateMachine.CurrentInputType == _inputType));
        }
    }
}
