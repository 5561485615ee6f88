// Stand-in for NGUI's UIWidget (base of sprites, labels and textures: colour, alpha, size, depth, pivot).
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth = 0;
	UIPanel mPanel;

	public Color color { get { return mColor; } set { mColor = value; } }
	public override float alpha { get { return mColor.a; } set { mColor.a = value; } }
	public int depth { get { return mDepth; } set { mDepth = value; } }
	public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
	public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }

	/// The panel drawing this widget: the first UIPanel up the hierarchy.
	public UIPanel panel { get { if (mPanel == null) mPanel = NGUITools.FindInParents<UIPanel>(gameObject); return mPanel; } }

	/// Changing the pivot keeps the widget where it is on screen (the transform moves), as NGUI does.
	public Pivot pivot
	{
		get { return mPivot; }
		set
		{
			if (mPivot == value) return;
			Vector3 before = worldCorners[0];
			mPivot = value;
			Vector3 after = worldCorners[0];
			Transform t = cachedTransform;
			float z = t.localPosition.z;
			t.position += new Vector3(before.x - after.x, before.y - after.y, 0f);
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), z);
		}
	}

	public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }

	/// Corners in the widget's local space: bottom-left, top-left, top-right, bottom-right.
	public Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new Vector3[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) };
		}
	}

	public Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			for (int i = 0; i < 4; i++) c[i] = cachedTransform.TransformPoint(c[i]);
			return c;
		}
	}

	public override void ParentHasChanged () { mPanel = null; }

	/// Rounds the position to whole pixels and the scale to one, as NGUI does.
	public virtual void MakePixelPerfect ()
	{
		Transform t = cachedTransform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), Mathf.Round(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.Sign(ls.x), Mathf.Sign(ls.y), 1f);
	}
}
