/*
 * The war goodies screen: Instance while it is shown, and WarGoodiesManager calls Refresh on it
 * when a goody is given. No screen of the game builds it, so there is nothing to draw.
 */
using UnityEngine;

public class WarGoodiesMenuBFF : MonoBehaviour
{
	private static WarGoodiesMenuBFF _instance = null;
	public static WarGoodiesMenuBFF Instance
	{
		get { return _instance; }
	}

	void OnEnable()
	{
		_instance = this;
	}

	void OnDisable()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public void Refresh()
	{
	}
}
