/*
 * Marks the object under which popups and UI screens are instantiated. The anchors alive are kept
 * in creation order; GetLastAnchorPopup returns the most recent one (the current scene's).
 */
using System.Collections.Generic;
using UnityEngine;

public class AnchorPopup : MonoBehaviour
{
	private static List<AnchorPopup> _anchors = new List<AnchorPopup>();

	void Awake()
	{
		_anchors.Add(this);
	}

	void OnDestroy()
	{
		_anchors.Remove(this);
	}

	public static AnchorPopup GetLastAnchorPopup()
	{
		_anchors.RemoveAll(anchor => anchor == null);
		return _anchors.Count > 0 ? _anchors[_anchors.Count - 1] : null;
	}
}
