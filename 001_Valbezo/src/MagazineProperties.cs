/*
 * The shell count of a magazine. Every change of the current count raises bulletCountChanged and
 * every change of the maximum raises maxBulletCountChanged, both with (current, max); the current
 * count always stays between 0 and the maximum. InitBulletCount raises the count again so that a
 * late listener (the HUD) can show it.
 */
using System;
using UnityEngine;

[Serializable]
public class MagazineProperties
{
	[SerializeField]
	private int _maxShells = 5;
	private int _currentNbShells = 0;

	public event Action<int, int> bulletCountChanged;
	public event Action<int, int> maxBulletCountChanged;

	public int maxShells
	{
		get { return _maxShells; }
		set
		{
			_maxShells = Mathf.Max(0, value);
			_currentNbShells = Mathf.Min(_currentNbShells, _maxShells);
			if(maxBulletCountChanged != null)
			{
				maxBulletCountChanged(_currentNbShells, _maxShells);
			}
		}
	}

	public int currentNbShells
	{
		get { return _currentNbShells; }
		set
		{
			_currentNbShells = Mathf.Clamp(value, 0, _maxShells);
			InitBulletCount();
		}
	}

	public bool Empty
	{
		get { return _currentNbShells <= 0; }
	}

	/// <summary>
	/// Fills the magazine.
	/// </summary>
	public void Reload()
	{
		currentNbShells = _maxShells;
	}

	public void InitBulletCount()
	{
		if(bulletCountChanged != null)
		{
			bulletCountChanged(_currentNbShells, _maxShells);
		}
	}
}
