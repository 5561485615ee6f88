// Stand-in for NGUI's UIButton (runs onClick when clicked; isEnabled switches its collider and colour).
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public List<EventDelegate> onClick = new List<EventDelegate>();

	Color mDefaultColor = Color.white;
	UIWidget mWidget;
	bool mInitDone = false;

	/// Colour of the target widget when enabled (read from the widget the first time).
	public Color defaultColor { get { Init(); return mDefaultColor; } set { Init(); mDefaultColor = value; } }

	/// Enabled when the component is enabled and its collider (if any) is enabled. Setting it switches the
	/// collider (or, without a collider, the component) and shows the normal or disabled colour.
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) { col.enabled = value; SetColor(value); }
			else enabled = value;
		}
	}

	void Init ()
	{
		if (mInitDone) return;
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null) mDefaultColor = mWidget.color;
	}

	void SetColor (bool normal)
	{
		Init();
		if (mWidget != null) mWidget.color = normal ? mDefaultColor : disabledColor;
	}

	protected virtual void OnEnable () { SetColor(isEnabled); }
	protected virtual void OnDisable () { if (mInitDone) SetColor(true); }

	protected virtual void OnClick ()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}
