/*
 * Arguments handed to a popup through NotificationsManager.AskForPopup. The popup receives them as
 * the object[] of its ShowPopup. An object[] (or a string[]) converts to it, so callers may pass
 * their arrays as they are or cast them.
 */
public class PopupArguments
{
	private object[] _arguments;

	public PopupArguments(params object[] arguments)
	{
		_arguments = arguments;
	}

	public object[] Arguments
	{
		get
		{
			return _arguments;
		}
	}

	public static implicit operator PopupArguments(object[] arguments)
	{
		return arguments != null ? new PopupArguments(arguments) : null;
	}
}
