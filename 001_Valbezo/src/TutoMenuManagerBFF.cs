/*
 * The tutorial hints of the menus: an arrow and a text per step (tap the mission on the map, go
 * to the weapons, upgrade the rifle, start the briefed mission, then free play). The screens
 * decide from TutoManager's saved progress which hint a visit needs: Activate brings the manager
 * up, DisplayTuto shows a hint until HideTuto (the screen leaving or the step being done) hides it.
 */
using UnityEngine;

public class TutoMenuManagerBFF : MonoBehaviour
{
	public enum ETuto
	{
		E_MAP,
		E_MAP_TO_WEAPON,
		E_BACK_TO_MAP,
		E_BRIEF,
		E_WEAPON_TO_UPGRADE
	}

	// one hint per ETuto value, in the enum's order
	[SerializeField]
	private GameObject[] _tutoHints = new GameObject[0];

	private static TutoMenuManagerBFF _instance = null;
	public static TutoMenuManagerBFF Instance
	{
		get { return _instance; }
	}

	void Awake()
	{
		_instance = this;
		foreach (GameObject hint in _tutoHints)
		{
			if (hint != null)
			{
				hint.SetActive(false);
			}
		}
	}

	void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public bool IsDisplayingTuto
	{
		get
		{
			foreach (GameObject hint in _tutoHints)
			{
				if (hint != null && hint.activeSelf)
				{
					return true;
				}
			}
			return false;
		}
	}

	public void Activate()
	{
		_instance = this;
		gameObject.SetActive(true);
	}

	public void DisplayTuto(ETuto tuto)
	{
		int index = (int)tuto;
		GameObject hint = (index < _tutoHints.Length) ? _tutoHints[index] : null;
		if (hint == null)
		{
			ValbezoDebug.LogWarning("[TutoMenuManager] No hint for " + tuto);
			return;
		}
		ValbezoDebug.Log("[TutoMenuManager] Display " + tuto);
		Activate();
		NavigationManager.SetActiveState(hint.transform, true);
	}

	public void HideTuto(ETuto tuto)
	{
		int index = (int)tuto;
		GameObject hint = (index < _tutoHints.Length) ? _tutoHints[index] : null;
		if (hint != null && hint.activeSelf)
		{
			ValbezoDebug.Log("[TutoMenuManager] Hide " + tuto);
			NavigationManager.SetActiveState(hint.transform, false);
		}
	}
}
