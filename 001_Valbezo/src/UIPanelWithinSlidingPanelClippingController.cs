/*
 * A panel placed inside a sliding (clipped, scrolled) panel: NGUI clips each panel by its own
 * region only, so this one takes the sliding panel's clip region, moved into its own space, every
 * frame; its widgets disappear at the sliding panel's edges like the others.
 */
using UnityEngine;

public class UIPanelWithinSlidingPanelClippingController : MonoBehaviour
{
	[SerializeField]
	private UIPanel _slidingPanel;

	public UIPanel SlidingPanel
	{
		get { return _slidingPanel; }
		set
		{
			_slidingPanel = value;
			UpdateClipping();
		}
	}

	void LateUpdate()
	{
		UpdateClipping();
	}

	private void UpdateClipping()
	{
		UIPanel panel = GetComponent<UIPanel>();
		if (_slidingPanel == null || panel == null)
		{
			return;
		}
		Vector4 region = _slidingPanel.finalClipRegion;
		Vector3 center = transform.InverseTransformPoint(_slidingPanel.transform.TransformPoint(new Vector3(region.x, region.y, 0f)));
		panel.clipping = _slidingPanel.clipping;
		panel.clipSoftness = _slidingPanel.clipSoftness;
		panel.clipOffset = Vector2.zero;
		panel.baseClipRegion = new Vector4(center.x, center.y, region.z, region.w);
	}
}
