// Stand-in for NGUI's UIButtonMessage (on its trigger, sends functionName to target with this object as argument).
using UnityEngine;

/// <summary>
/// Unlike NGUI's UIButtonMessage, being enabled again here does not replay the current hover state
/// through OnHover.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger { OnClick, OnMouseOver, OnMouseOut, OnPress, OnRelease, OnDoubleClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	protected virtual void OnHover (bool isOver)
	{
		if (enabled && ((isOver && trigger == Trigger.OnMouseOver) || (!isOver && trigger == Trigger.OnMouseOut))) Send();
	}

	protected virtual void OnPress (bool isPressed)
	{
		if (enabled && ((isPressed && trigger == Trigger.OnPress) || (!isPressed && trigger == Trigger.OnRelease))) Send();
	}

	protected virtual void OnClick () { if (enabled && trigger == Trigger.OnClick) Send(); }
	protected virtual void OnDoubleClick () { if (enabled && trigger == Trigger.OnDoubleClick) Send(); }

	void Send ()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
