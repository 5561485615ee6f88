// Stand-in for NGUI's NGUIMath (pivot offsets, widget bounds and rectangle constraints).
using UnityEngine;

public static class NGUIMath
{
	public static Vector2 GetPivotOffset (UIWidget.Pivot pv)
	{
		Vector2 v = Vector2.zero;
		if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
		else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
		if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
		else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
		return v;
	}

	/// Bounds of the enabled, active widgets under content, in relativeTo's local space.
	public static Bounds CalculateRelativeWidgetBounds (Transform relativeTo, Transform content)
	{
		Matrix4x4 toLocal = relativeTo.worldToLocalMatrix;
		bool any = false;
		Bounds b = new Bounds(Vector3.zero, Vector3.zero);
		foreach (UIWidget w in content.GetComponentsInChildren<UIWidget>())
		{
			if (!w.enabled) continue;
			foreach (Vector3 corner in w.worldCorners)
			{
				Vector3 v = toLocal.MultiplyPoint3x4(corner);
				if (!any) { b = new Bounds(v, Vector3.zero); any = true; }
				else b.Encapsulate(v);
			}
		}
		return b;
	}

	/// Offset that moves the rectangle (minRect, maxRect) inside the area (minArea, maxArea).
	public static Vector2 ConstrainRect (Vector2 minRect, Vector2 maxRect, Vector2 minArea, Vector2 maxArea)
	{
		Vector2 offset = Vector2.zero;
		float contentX = maxRect.x - minRect.x, contentY = maxRect.y - minRect.y;
		float areaX = maxArea.x - minArea.x, areaY = maxArea.y - minArea.y;
		if (contentX > areaX) { float diff = contentX - areaX; minArea.x -= diff; maxArea.x += diff; }
		if (contentY > areaY) { float diff = contentY - areaY; minArea.y -= diff; maxArea.y += diff; }
		if (minRect.x < minArea.x) offset.x += minArea.x - minRect.x;
		if (maxRect.x > maxArea.x) offset.x -= maxRect.x - maxArea.x;
		if (minRect.y < minArea.y) offset.y += minArea.y - minRect.y;
		if (maxRect.y > maxArea.y) offset.y -= maxRect.y - maxArea.y;
		return offset;
	}
}
