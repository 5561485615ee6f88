/*
 * Line of sight of the bunker's guns: a target is occluded when buildings, static gameplay objects
 * or the terrain stand between the shooting point and it. The last unit before the target is not
 * tested, since the target itself lies on the ground.
 */
using UnityEngine;

public static class RifleBulletRaycast
{
	private static readonly string[] _occludingLayers = { "Building", "StaticGameplayObject", "Terrain" };

	public static bool IsTargetOccluded(Vector3 from, Vector3 to)
	{
		Vector3 line = to - from;
		float distance = line.magnitude - 1.0f;
		if(distance <= 0.0f)
		{
			return false;
		}
		int mask = 0;
		foreach(string layerName in _occludingLayers)
		{
			int layer = LayerMask.NameToLayer(layerName);
			if(layer >= 0)
			{
				mask |= 1 << layer;
			}
		}
		return Physics.Raycast(new Ray(from, line), distance, mask);
	}
}
