/*
 * A tab of the navigation bar. E_CURRENT: the tab of the screen shown, drawn in the default tab
 * colour but not clickable; E_CLICKABLE: a normal button; E_DISABLED: greyed out and not clickable
 * (tutorials lock the other tabs). NavigationBarBFF sets the states; a tab tapped (taps reach clickable
 * tabs only) makes itself the current one.
 */
using UnityEngine;

public class TabButtonBFF : MonoBehaviour
{
	public enum EButtonState
	{
		E_CURRENT,
		E_CLICKABLE,
		E_DISABLED
	}

	[SerializeField]
	private EButtonState _state = EButtonState.E_CLICKABLE;

	public EButtonState State
	{
		get { return _state; }
		set
		{
			_state = value;
			Refresh();
		}
	}

	void Start()
	{
		Refresh();
	}

	void OnClick()
	{
		NavigationBarBFF.Instance.SetCurrentTabButton(this);
	}

	private void Refresh()
	{
		UIButton button = GetComponent<UIButton>();
		if (button == null)
		{
			return;
		}

		NavigationBarBFF bar = NavigationBarBFF.Instance;
		if (bar != null)
		{
			button.disabledColor = (_state == EButtonState.E_CURRENT) ? bar._defaultTabColor : bar._disableTabColor;
		}
		// A disabled button keeps its colour when only the disabled colour changes: switch it again.
		button.isEnabled = true;
		button.isEnabled = (_state == EButtonState.E_CLICKABLE);
	}
}
