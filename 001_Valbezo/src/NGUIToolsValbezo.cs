/*
 * NGUI helpers of the game. GetFullName gives the hierarchy path of a component's object
 * ("/Root/Panel/Button"), which GameObject.Find resolves back to that object: popups get their
 * callback target that way.
 */
using UnityEngine;

public static class NGUIToolsValbezo
{
	public static string GetFullName(Component component)
	{
		string path = string.Empty;
		for (Transform t = component.transform; t != null; t = t.parent)
		{
			path = "/" + t.name + path;
		}
		return path;
	}
}
