/*
 * A short text shown over the screens by NotificationsManager.AskForFloatingText (shop results,
 * rewards). It rises slowly for its display time, or until it is tapped, then it is destroyed and
 * the next floating text appears.
 */
using UnityEngine;

public class SkippableFloatingText : MonoBehaviour
{
	[SerializeField]
	private UILabel _label = null;
	[SerializeField]
	private float _displayTime = 2f;
	[SerializeField]
	private float _risingSpeed = 20f;

	private float _timeAccu = 0f;

	public void Show(string text)
	{
		if (_label == null)
		{
			_label = GetComponentInChildren<UILabel>();
		}
		if (_label != null)
		{
			_label.text = text;
		}
		else
		{
			ValbezoDebug.LogError("[SkippableFloatingText] No label to display \"" + text + "\".");
		}
		_timeAccu = 0f;
	}

	void Update()
	{
		_timeAccu += Time.deltaTime;
		transform.localPosition += new Vector3(0f, _risingSpeed * Time.deltaTime, 0f);
		if (_timeAccu >= _displayTime)
		{
			NotificationsManager.FloatingTextHasFinished(this);
		}
	}

	void OnClick()
	{
		NotificationsManager.FloatingTextHasFinished(this);
	}
}
