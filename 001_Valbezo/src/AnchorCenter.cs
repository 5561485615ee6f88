/*
 * Exposes this object's UIAnchor, fetched with GetComponent on every access.
 */
using UnityEngine;

public class AnchorCenter : MonoBehaviour {
	
	public UIAnchor Anchor {
		get {
			return GetComponent<UIAnchor>();
		}
	}
}
