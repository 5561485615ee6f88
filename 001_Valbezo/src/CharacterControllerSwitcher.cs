/*
 * Keeps one of a character's controllers (walking, walking between two paths, shooting) enabled
 * at a time: SetNextController disables the current one and enables the next (null: none).
 */
using UnityEngine;

public class CharacterControllerSwitcher
{
	private Character _character;
	private AbstractCharacterController _current = null;

	public CharacterControllerSwitcher(Character character)
	{
		_character = character;
	}

	public T GetController<T>() where T : AbstractCharacterController
	{
		return _character.GetComponent<T>();
	}

	public void SetNextController<T>() where T : AbstractCharacterController
	{
		T next = GetController<T>();
		if (next == null)
		{
			ValbezoDebug.LogError("[Character] " + _character.name + " has no " + typeof(T).Name + ".");
		}
		SetNextController(next);
	}

	public void SetNextController(AbstractCharacterController next)
	{
		if (next == _current)
		{
			return;
		}
		if (_current != null)
		{
			_current.enabled = false;
		}
		_current = next;
		if (_current != null)
		{
			_current.enabled = true;
		}
	}

	public void DisableAll()
	{
		foreach (AbstractCharacterController c in _character.GetComponents<AbstractCharacterController>())
		{
			c.enabled = false;
		}
		_current = null;
	}
}
