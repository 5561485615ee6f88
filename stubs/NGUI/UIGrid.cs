// Stand-in for NGUI's UIGrid (lays its children out in cells, row by row or column by column).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool sorted = false;
	public bool hideInactive = false;

	/// Setting it to true repositions the children on the next Update.
	public bool repositionNow { set { if (value) enabled = true; } }

	protected virtual void Start () { Reposition(); enabled = false; }
	protected virtual void Update () { Reposition(); enabled = false; }

	/// Children (the active ones only with hideInactive; by name when sorted) go to x = cellWidth * column,
	/// y = -cellHeight * row, keeping their z; a line holds maxPerLine cells (0 = one line).
	public void Reposition ()
	{
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (!hideInactive || t.gameObject.activeInHierarchy) list.Add(t);
		}
		if (sorted) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float z = t.localPosition.z;
			t.localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * x, -cellHeight * y, z)
				: new Vector3(cellWidth * y, -cellHeight * x, z);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
	}
}
