// Stand-in for NGUI's UIRect (common base of UIWidget and UIPanel: cached transform and alpha).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

	public abstract float alpha { get; set; }

	/// Called by NGUITools.MarkParentAsChanged when the hierarchy above has changed.
	public virtual void ParentHasChanged () { }
}
