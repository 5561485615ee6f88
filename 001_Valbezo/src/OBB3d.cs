/*
 * Represents an oriented box as eight corner points and three axis vectors, and tests two such
 * boxes for intersection with the separating axis test. One constructor takes explicit axes,
 * center and size; the other reads a BoxCollider and converts its local box to world space through
 * the collider's transform. Overlap projects every corner of both boxes onto fifteen candidate
 * axes through GetInterval and reports no overlap as soon as one axis shows a gap between the two
 * intervals.
 */
using UnityEngine;

public class OBB3d
{
	private Vector3[] _vertexes;
	private Vector3[] _axis;
    private Vector3 _center = Vector3.zero;
	
	public OBB3d( Vector3[] axis, Vector3 center, Vector3 size )
	{
		Vector3 extents = size * 0.5f;

        _center = center;

		_vertexes = new Vector3[8];

        // The caller's array is kept without copying, so later edits to it change the axes Overlap
        // uses, while the corners stay as computed here; axes that are not unit length scale the
        // box.
        _axis = axis;

		for(int i = 0; i < 8; ++i)
		{
			// Each bit of i picks the sign on one axis: bit 0 for x, bit 1 for y, bit 2 for z. For
			// example i = 5 (binary 101) gives -x, +y, -z.
			_vertexes[i] = center
				+ ((i & 1) == 0 ? extents.x : -extents.x) * _axis[0]
				+ ((i & 2) == 0 ? extents.y : -extents.y) * _axis[1]
				+ ((i & 4) == 0 ? extents.z : -extents.z) * _axis[2];
		}
	}

	public OBB3d( BoxCollider collider )
	{
		Vector3 center = collider.center;
		Vector3 extents = collider.size * 0.5f;

        _center = center;

		Transform trans = collider.transform;
		
		_vertexes = new Vector3[8];
		
		_axis = new Vector3[3];

		_axis[0] = Vector3.right;
		_axis[1] = Vector3.up;
		_axis[2] = Vector3.forward;
		
		// Corners are built in the collider's local space first, using unit world axes, so that
		// TransformPoint below can apply position, rotation and scale in one step.
		for(int i = 0; i < 8; ++i)
		{
			_vertexes[i] = center
				+ ((i & 1) == 0 ? extents.x : -extents.x) * _axis[0]
				+ ((i & 2) == 0 ? extents.y : -extents.y) * _axis[1]
				+ ((i & 4) == 0 ? extents.z : -extents.z) * _axis[2];
		}
		
		for(int i = 0, imax = 3; i < imax; ++i)
		{
			// TransformDirection applies rotation only, so the three axes stay unit length even on
			// a scaled object.
			_axis[i] = trans.TransformDirection(_axis[i]);
		}
		
		for(int i = 0, imax = 8; i < imax; ++i)
		{
			_vertexes[i] = trans.TransformPoint(_vertexes[i]);
		}
	}

	#region Getter
	/// <summary>
	/// Projects every corner onto the axis and keeps the smallest and largest dot products. The
	/// axis need not be normalised, because both boxes are always projected onto the same axis
	/// before comparing.
	/// </summary>
	public static void GetInterval (OBB3d o, Vector3 axis, ref float min, ref float max)
	{
		min = max = Vector3.Dot( axis, o._vertexes[0] );
		
		for(int i = 1; i < o._vertexes.Length; ++i)
		{
			float dotValue = Vector3.Dot( axis, o._vertexes[i] );
			min = Mathf.Min( min, dotValue );
			max = Mathf.Max( max, dotValue );
		}
	}
	#endregion

	#region CollisionSAT
	public static bool Overlap(OBB3d o1, OBB3d o2)
	{
		float min1 = 0; float max1 = 0;
		float min2 = 0; float max2 = 0;
		
		for(int i = 0; i < 3; ++i)
		{
			GetInterval(o1, o1._axis[i], ref min1, ref max1);
			GetInterval(o2, o1._axis[i], ref min2, ref max2);
			
			// Strict comparisons mean boxes whose intervals only touch still count as overlapping.
			if(max1 < min2 || max2 < min1)
				return false;
		}
		
		for(int i = 0; i < 3; ++i)
		{
			GetInterval(o1, o2._axis[i], ref min1, ref max1);
			GetInterval(o2, o2._axis[i], ref min2, ref max2);
			
			if(max1 < min2 || max2 < min1)
				return false;
		}

		for(int i = 0; i < 3; ++i)
		{
			for(int j = 0; j < 3; ++j)
			{
				// When the two edges are parallel the cross product is the zero vector, both
				// intervals become [0, 0], and this axis can never report a gap.
				Vector3 axis = Vector3.Cross(o1._axis[i], o2._axis[j]);
				GetInterval(o1, axis, ref min1, ref max1);
				GetInterval(o2, axis, ref min2, ref max2);

				if(max1 < min2 || max2 < min1)
					return false;
			}
		}

		return true;
	}
	#endregion
}
