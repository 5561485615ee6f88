// Stand-in for NGUI's UIAnchor (places its object on a side of the screen, in the UIRoot's units).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
	public enum Side { BottomLeft, Left, TopLeft, Top, TopRight, Right, BottomRight, Bottom, Center }

	/// <summary>
	/// This stub ignores uiCamera and works from UIRoot.activeHeight and the screen's aspect, while
	/// NGUI's UIAnchor places the object through this camera.
	/// </summary>
	public Camera uiCamera;
	public Side side = Side.Center;
	public bool runOnlyOnce = true;
	public Vector2 relativeOffset = Vector2.zero;
	public Vector2 pixelOffset = Vector2.zero;

	protected virtual void Update ()
	{
		UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
		if (root != null && transform.parent != null)
		{
			float h = root.activeHeight, w = h * Screen.width / Screen.height, unitsPerPixel = h / Screen.height;
			Vector2 f = SideFactor(side);
			Vector3 local = new Vector3((f.x - 0.5f + relativeOffset.x) * w + pixelOffset.x * unitsPerPixel,
				(f.y - 0.5f + relativeOffset.y) * h + pixelOffset.y * unitsPerPixel, 0f);
			Vector3 v = transform.parent.worldToLocalMatrix.MultiplyPoint3x4(root.transform.TransformPoint(local));
			Vector3 pos = transform.localPosition;
			v.z = pos.z;
			if (v != pos) transform.localPosition = v;
		}
		if (runOnlyOnce) enabled = false;
	}

	static Vector2 SideFactor (Side s)
	{
		float x = (s == Side.Top || s == Side.Bottom || s == Side.Center) ? 0.5f : (s == Side.TopRight || s == Side.Right || s == Side.BottomRight) ? 1f : 0f;
		float y = (s == Side.Left || s == Side.Right || s == Side.Center) ? 0.5f : (s == Side.TopLeft || s == Side.Top || s == Side.TopRight) ? 1f : 0f;
		return new Vector2(x, y);
	}
}
