// Stand-in for NGUI's UIPanel and UIDrawCall.Clipping (a panel: alpha, depth and clip region of the widgets under it).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth = 0;
	[SerializeField] UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;
	[SerializeField] Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
	[SerializeField] Vector2 mClipSoftness = new Vector2(4f, 4f);
	[SerializeField] Vector2 mClipOffset = Vector2.zero;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
	public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }
	public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }
	public Vector2 clipSoftness { get { return mClipSoftness; } set { mClipSoftness = value; } }

	/// The clip region with its offset (x, y = centre, z, w = size); without clipping, the whole screen in UI units.
	public Vector4 finalClipRegion
	{
		get
		{
			if (mClipping != UIDrawCall.Clipping.None)
				return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w);
			UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);
			float h = root != null ? root.activeHeight : Screen.height;
			return new Vector4(0f, 0f, h * Screen.width / Screen.height, h);
		}
	}

	/// Offset that brings the rectangle (min, max), in this panel's space, inside the clip region.
	public Vector3 CalculateConstrainOffset (Vector2 min, Vector2 max)
	{
		Vector4 cr = finalClipRegion;
		float ox = cr.z * 0.5f, oy = cr.w * 0.5f;
		Vector2 minArea = new Vector2(cr.x - ox, cr.y - oy);
		Vector2 maxArea = new Vector2(cr.x + ox, cr.y + oy);
		if (mClipping == UIDrawCall.Clipping.SoftClip)
		{
			minArea.x += mClipSoftness.x; minArea.y += mClipSoftness.y;
			maxArea.x -= mClipSoftness.x; maxArea.y -= mClipSoftness.y;
		}
		Vector2 offset = NGUIMath.ConstrainRect(min, max, minArea, maxArea);
		return new Vector3(offset.x, offset.y, 0f);
	}
}

public class UIDrawCall
{
	public enum Clipping { None = 0, TextureMask = 1, SoftClip = 3, ConstrainButDontClip = 4 }
}
