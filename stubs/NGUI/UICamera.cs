// Stand-in for NGUI's UICamera (the UI camera's input switches; Notify delivers touch events to objects).
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static List<UICamera> list = new List<UICamera>();

	public bool useMouse = true;
	public bool useTouch = true;
	public bool useKeyboard = true;
	public bool useController = true;

	static GameObject mSelected;
	static int mNotifying = 0;

	/// The selected object; changing it sends OnSelect(false) to the old one and OnSelect(true) to the new one.
	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value) return;
			GameObject old = mSelected;
			mSelected = value;
			if (old != null) Notify(old, "OnSelect", false);
			if (value != null) Notify(value, "OnSelect", true);
		}
	}

	protected virtual void Awake () { list.Add(this); }
	protected virtual void OnDestroy () { list.Remove(this); }

	/// Sends funcName to an active object (receivers optional). A touch event (OnClick, OnPress,
	/// OnDoubleClick) only reaches what NGUI's raycast would hit: not a disabled collider, not a
	/// disabled button, and not while every UI camera seeing the object has mouse and touch input off.
	public static void Notify (GameObject go, string funcName, object obj)
	{
		if (mNotifying > 10 || !NGUITools.GetActive(go)) return;
		bool touch = funcName == "OnClick" || funcName == "OnPress" || funcName == "OnDoubleClick";
		if (touch && !CanBeTouched(go)) return;
		++mNotifying;
		try { go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver); }
		finally { --mNotifying; }
	}

	static bool CanBeTouched (GameObject go)
	{
		Collider col = go.GetComponent<Collider>();
		if (col != null && !col.enabled) return false;
		UIButton button = go.GetComponent<UIButton>();
		if (button != null && !button.isEnabled) return false;
		bool seen = false;
		foreach (UICamera cam in list)
		{
			if (!NGUITools.GetActive(cam)) continue;
			Camera c = cam.GetComponent<Camera>();
			if (c != null && (c.cullingMask & (1 << go.layer)) == 0) continue;
			if (cam.useMouse || cam.useTouch) return true;
			seen = true;
		}
		return !seen;
	}
}
