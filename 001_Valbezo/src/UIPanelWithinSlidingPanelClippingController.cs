/*
 * A panel placed inside a sliding panel; PromoMenuScreen hands it the sliding panel. No screen of
 * the game has one.
 */
using UnityEngine;

public class UIPanelWithinSlidingPanelClippingController : MonoBehaviour
{
	[SerializeField]
	private UIPanel _slidingPanel;

	public UIPanel SlidingPanel
	{
		get { return _slidingPanel; }
		set { _slidingPanel = value; }
	}
}
