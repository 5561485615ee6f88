// Stand-in for NGUI's UIRoot (the UI's root: its active height in virtual pixels and the matching scale).
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public enum Scaling { Flexible, Constrained, ConstrainedOnMobiles }

	public Scaling scalingStyle = Scaling.Flexible;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;

	/// Constrained: manualHeight; otherwise the screen height kept within minimum..maximum (desktop player).
	public int activeHeight
	{
		get
		{
			if (scalingStyle == Scaling.Constrained) return Mathf.Max(manualHeight, 1);
			return Mathf.Clamp(Screen.height, minimumHeight, maximumHeight);
		}
	}

	protected virtual void Start () { UpdateScale(); }
	protected virtual void Update () { UpdateScale(); }

	/// One UI unit is one virtual pixel: the root is scaled so that activeHeight units span two world units.
	void UpdateScale ()
	{
		float size = 2f / activeHeight;
		Vector3 ls = transform.localScale;
		if (ls.x != size || ls.y != size || ls.z != size) transform.localScale = new Vector3(size, size, size);
	}
}
