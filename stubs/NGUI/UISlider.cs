// Stand-in for NGUI's UISlider (a 0..1 value, optionally in steps; a change runs onChange).
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public UIWidget foregroundWidget;
	public int numberOfSteps = 0;
	public List<EventDelegate> onChange = new List<EventDelegate>();
	[SerializeField] float mValue = 1f;

	public float value
	{
		get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (mValue == val) return;
			float before = this.value;
			mValue = val;
			if (before != this.value) ForceUpdate();
			if (current == null && NGUITools.GetActive(this) && onChange.Count > 0)
			{
				current = this;
				EventDelegate.Execute(onChange);
				current = null;
			}
		}
	}

	protected virtual void Start ()
	{
		if (current == null && onChange.Count > 0)
		{
			current = this;
			EventDelegate.Execute(onChange);
			current = null;
		}
		ForceUpdate();
	}

	/// Shows the value on the foreground: a filled sprite's fill amount.
	public void ForceUpdate ()
	{
		UIBasicSprite sprite = foregroundWidget as UIBasicSprite;
		if (sprite != null && sprite.type == UIBasicSprite.Type.Filled) sprite.fillAmount = value;
	}
}
