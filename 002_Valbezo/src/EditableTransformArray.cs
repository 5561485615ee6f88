/*
 * Keeps a list of entries on a game object, each with a position, Euler rotation and scale, and
 * draws them in the Scene view with gizmos. The GameObjectChildren setter decides whether stored
 * entries are read relative to the object or in world space. When that mode flips, the setter
 * converts every entry so each point stays where it is in the world. OnDrawGizmos and
 * OnDrawGizmosSelected use the same drawing steps and split each kind of gizmo between them by its
 * "only when selected" flag.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Array of transforms (position, rotation, scale) editable in the scene, drawn with gizmos.
/// The points are either relative to the game object or in world coordinates.
/// </summary>
public class EditableTransformArray : MonoBehaviour, IEnumerable
{
	/// <summary>
	/// Each kind of gizmo has a Display switch and a DisplayOnlyWhenSelected switch. With both on,
	/// OnDrawGizmosSelected draws it; with only Display on, OnDrawGizmos draws it; with Display
	/// off, nothing draws it.
	/// </summary>
	[System.Serializable]
	public class EditorHelper
	{
		public bool DisplayLinkToFather = true;
		public bool DisplayOnlyWhenSelectedLinkToFather = true;
		public Color LinkToFatherColor = new Color(0f, 1f, 0f, 1f);
		public bool DisplayLinks = true;
		public bool DisplayOnlyWhenSelectedLinks = true;
		public Color LinkColor = new Color(0f, 0f, 1f, 1f);
		public bool DisplayPointIndexes = true;
		public bool DisplayOnlyWhenSelectedPointIndexes = true;
		public bool DisplayPointsAsSphere = true;
		public bool DisplayOnlyWhenSelectedPointsAsSphere = true;
		public float SphereSize = 2f;
		public Color SphereColor = new Color(1f, 0f, 0f, 1f);
		public int selectedIndex = -1;
	}

	[System.Serializable]
	public class CustomTransform
	{
		public Vector3 position = Vector3.zero;
		public Vector3 scale = Vector3.one;
		public Vector3 rotation = Vector3.zero;
	}

	public EditorHelper editorHelper = new EditorHelper();
	/// <summary>
	/// The indexer and the enumerator use array order, and the link gizmos join consecutive entries
	/// in this same order.
	/// </summary>
	public CustomTransform[] transforms = new CustomTransform[0];

	/// <summary>
	/// True means entries hold local coordinates. Change it through GameObjectChildren so the
	/// entries get converted; assigning the field alone would reinterpret the stored numbers.
	/// </summary>
	private bool m_bGameObjectChildren = true;

	#region Getters/Setters

	public int Count
	{
		get { return transforms.Length; }
	}

	public CustomTransform this[int i]
	{
		get { return transforms[i]; }
		// An out-of-range write is ignored without error, while the getter lets the array throw.
		set
		{
			if(i >= 0 && i < transforms.Length)
			{
				transforms[i] = value;
			}
		}
	}

	public bool GameObjectChildren
	{
		get { return m_bGameObjectChildren; }
		set
		{
			// Only a real transition converts the entries, so setting the same value twice leaves
			// them untouched.
			if(m_bGameObjectChildren && !value)
			{
				TransformPointsToAbsoluteCoordinate();
			}
			if(!m_bGameObjectChildren && value)
			{
				TransformPointsToGameObjectCoordinate();
			}
			m_bGameObjectChildren = value;
		}
	}

	#endregion

	#region Private Functions

	private void TransformPointsToGameObjectCoordinate()
	{
		// Positions go through the full matrix, so the object's scale is undone too. For an
		// unrotated, unscaled object at (10,0,0), the world point (12,0,0) becomes (2,0,0). Scale
		// values are not converted.
		Matrix4x4 worldToLocal = transform.worldToLocalMatrix;
		Quaternion inverseRotation = Quaternion.Inverse(transform.rotation);
		for(int i = 0; i < transforms.Length; i++)
		{
			transforms[i].position = worldToLocal.MultiplyPoint3x4(transforms[i].position);
			// Putting the inverse object rotation first turns a world rotation into one relative
			// to the object, and the result is stored back as Euler angles.
			transforms[i].rotation = (inverseRotation * Quaternion.Euler(transforms[i].rotation)).eulerAngles;
		}
	}

	private void TransformPointsToAbsoluteCoordinate()
	{
		Matrix4x4 localToWorld = transform.localToWorldMatrix;
		Quaternion rotation = transform.rotation;
		for(int i = 0; i < transforms.Length; i++)
		{
			// Reverses the local conversion: local (2,0,0) on an object at (10,0,0) becomes
			// (12,0,0).
			transforms[i].position = localToWorld.MultiplyPoint3x4(transforms[i].position);
			transforms[i].rotation = (rotation * Quaternion.Euler(transforms[i].rotation)).eulerAngles;
		}
	}

	private void OnDrawGizmos()
	{
		if(transforms.Length <= 0)
		{
			return;
		}

		Vector3 fatherPosition = transform.position;
		// In local mode the gizmo matrix places entries in the object's space, so the object's
		// origin is (0,0,0) and sphere sizes scale with the object.
		if(m_bGameObjectChildren)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			fatherPosition = Vector3.zero;
		}

		if(editorHelper.DisplayLinkToFather && !editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{
			Gizmos.color = editorHelper.LinkToFatherColor;
			foreach(CustomTransform point in transforms)
			{
				Gizmos.DrawLine(point.position, fatherPosition);
			}
		}

		// Draws a polyline through the entries in array order, which needs at least two entries.
		if(editorHelper.DisplayLinks && !editorHelper.DisplayOnlyWhenSelectedLinks && transforms.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			CustomTransform previous = transforms[0];
			for(int i = 1; i < transforms.Length; i++)
			{
				Gizmos.DrawLine(previous.position, transforms[i].position);
				previous = transforms[i];
			}
		}

		if(editorHelper.DisplayPointsAsSphere && !editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{
			Gizmos.color = editorHelper.SphereColor;
			foreach(CustomTransform point in transforms)
			{
				Gizmos.DrawWireSphere(point.position, editorHelper.SphereSize);
			}
		}
	}

	private void OnDrawGizmosSelected()
	{
		if(transforms.Length <= 0)
		{
			return;
		}

		Vector3 fatherPosition = transform.position;
		if(m_bGameObjectChildren)
		{
			Gizmos.matrix = transform.localToWorldMatrix;
			fatherPosition = Vector3.zero;
		}

		if(editorHelper.DisplayLinkToFather && editorHelper.DisplayOnlyWhenSelectedLinkToFather)
		{
			foreach(CustomTransform point in transforms)
			{
				Gizmos.color = editorHelper.LinkToFatherColor;
				Gizmos.DrawLine(point.position, fatherPosition);
			}
		}

		if(editorHelper.DisplayLinks && editorHelper.DisplayOnlyWhenSelectedLinks && transforms.Length > 1)
		{
			Gizmos.color = editorHelper.LinkColor;
			CustomTransform previous = transforms[0];
			for(int i = 1; i < transforms.Length; i++)
			{
				Gizmos.DrawLine(previous.position, transforms[i].position);
				previous = transforms[i];
			}
		}

		if(editorHelper.DisplayPointsAsSphere && editorHelper.DisplayOnlyWhenSelectedPointsAsSphere)
		{
			Gizmos.color = editorHelper.SphereColor;
			foreach(CustomTransform point in transforms)
			{
				// Saving and restoring the matrix around each cube stops one entry's position,
				// rotation and scale from adding onto the next.
				Matrix4x4 previousMatrix = Gizmos.matrix;
				Gizmos.matrix *= Matrix4x4.TRS(point.position, Quaternion.Euler(point.rotation), point.scale);
				// A unit cube under the entry's TRS shows its orientation and scale, which the
				// wire spheres drawn in OnDrawGizmos do not.
				Gizmos.DrawCube(Vector3.zero, Vector3.one);
				Gizmos.matrix = previousMatrix;
			}
		}
	}

	#endregion

	#region Public Interface

	/// <summary>
	/// Yields the CustomTransform objects through the non-generic interface, so foreach callers
	/// must cast each item.
	/// </summary>
	public IEnumerator GetEnumerator()
	{
		return transforms.GetEnumerator();
	}

	#endregion
}
