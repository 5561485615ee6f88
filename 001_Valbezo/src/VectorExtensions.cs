/*
 * Component picks on vectors: XY drops z (screen positions), XYZ drops w (a position packed with
 * a length, as TrailFeedback.Move returns it).
 */
using UnityEngine;

public static class VectorExtensions
{
	public static Vector2 XY(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}

	public static Vector3 XYZ(this Vector4 v)
	{
		return new Vector3(v.x, v.y, v.z);
	}
}
