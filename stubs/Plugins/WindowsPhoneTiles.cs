// Stand-in for the ValbezoWinRT plug-in's Windows Phone live tiles (there are no live tiles on this platform).
using UnityEngine;

namespace ValbezoWinRT
{
	public static class WindowsPhoneTiles
	{
		public static void SetSimpleFlipTile(string backContent, string wideBackContent)
		{
			Debug.Log("[WindowsPhoneTiles] No live tiles on this platform; flip tile not set: " + wideBackContent);
		}
	}
}
