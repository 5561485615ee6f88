// Stand-in for NGUI's UIScrollView (moves its content inside its panel's clip region; no touch dragging here).
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public enum Movement { Horizontal, Vertical, Unrestricted }

	public Movement movement = Movement.Horizontal;
	UIPanel mPanel;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	/// Bounds of the widgets under the scroll view, in its local space.
	public Bounds bounds { get { return NGUIMath.CalculateRelativeWidgetBounds(transform, transform); } }

	public bool canMoveHorizontally { get { return movement == Movement.Horizontal || movement == Movement.Unrestricted; } }
	public bool canMoveVertically { get { return movement == Movement.Vertical || movement == Movement.Unrestricted; } }

	/// Puts the content's top-left corner at the clip region's top-left corner.
	public void ResetPosition () { SetDragAmount(0f, 0f, false); }

	/// Scrolls to a relative amount (0..1 on each axis) of the content's extent beyond the clip region.
	public void SetDragAmount (float x, float y, bool updateScrollbars)
	{
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 clip = p.finalClipRegion;
		float hx = clip.z * 0.5f, hy = clip.w * 0.5f;
		float left = b.min.x + hx, right = b.max.x - hx, bottom = b.min.y + hy, top = b.max.y - hy;
		if (p.clipping == UIDrawCall.Clipping.SoftClip)
		{
			left -= p.clipSoftness.x; right += p.clipSoftness.x;
			bottom -= p.clipSoftness.y; top += p.clipSoftness.y;
		}
		float ox = Mathf.Lerp(left, right, x), oy = Mathf.Lerp(top, bottom, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (canMoveHorizontally) pos.x += clip.x - ox;
			if (canMoveVertically) pos.y += clip.y - oy;
			transform.localPosition = pos;
		}
		if (canMoveHorizontally) clip.x = ox;
		if (canMoveVertically) clip.y = oy;
		Vector4 cr = p.baseClipRegion;
		p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
	}

	/// Moves the content by a local offset; the clip region stays where it is on screen.
	public void MoveRelative (Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p == null) return;
		Vector2 co = p.clipOffset;
		co.x -= relative.x;
		co.y -= relative.y;
		p.clipOffset = co;
	}

	/// Moves the content by a world-space offset.
	public void MoveAbsolute (Vector3 absolute)
	{
		Matrix4x4 toLocal = transform.worldToLocalMatrix;
		MoveRelative(toLocal.MultiplyPoint3x4(absolute) - toLocal.MultiplyPoint3x4(Vector3.zero));
	}

	public bool RestrictWithinBounds (bool instant) { return RestrictWithinBounds(instant, true, true); }

	/// Brings the content back inside the clip region; true if it had to move. (Moves at once: no spring here.)
	public bool RestrictWithinBounds (bool instant, bool horizontal, bool vertical)
	{
		UIPanel p = panel;
		if (p == null) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (!horizontal) constraint.x = 0f;
		if (!vertical) constraint.y = 0f;
		if (constraint.sqrMagnitude <= 0.1f) return false;
		MoveRelative(constraint);
		return true;
	}
}
