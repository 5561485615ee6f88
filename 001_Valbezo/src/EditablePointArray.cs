/*
 * The point-only view of an EditableTransformArray: the positions of its transforms, relative to
 * the object (GameObjectChildren, the default) or in world space once GameObjectChildren is set
 * to false. Used for shoot spots, tutorial targets and tutorial crate drops.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditablePointArray : EditableTransformArray, IEnumerable<Vector3>
{
	public Vector3[] points
	{
		get
		{
			Vector3[] result = new Vector3[transforms.Length];
			for (int i = 0; i < transforms.Length; i++)
			{
				result[i] = transforms[i].position;
			}
			return result;
		}
	}

	public new IEnumerator<Vector3> GetEnumerator()
	{
		foreach (CustomTransform t in transforms)
		{
			yield return t.position;
		}
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}
