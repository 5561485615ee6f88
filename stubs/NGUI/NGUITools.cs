// Stand-in for NGUI's NGUITools (activation, child creation, destruction and widget helpers).
using UnityEngine;

public static class NGUITools
{
	static float mGlobalVolume = 1f;

	/// Volume of the UI sounds (0..1).
	public static float soundVolume { get { return mGlobalVolume; } set { mGlobalVolume = value; } }

	public static bool GetActive (Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }
	public static bool GetActive (GameObject go) { return go != null && go.activeInHierarchy; }

	public static void SetActive (GameObject go, bool state) { SetActive(go, state, true); }

	/// Deactivates go, or activates it; in compatibility mode, when none of its children is active, they are
	/// activated too, down the hierarchy.
	public static void SetActive (GameObject go, bool state, bool compatibilityMode)
	{
		if (go == null) return;
		if (state) Activate(go.transform, compatibilityMode);
		else go.SetActive(false);
	}

	static void Activate (Transform t, bool compatibilityMode)
	{
		t.gameObject.SetActive(true);
		if (!compatibilityMode) return;
		for (int i = 0; i < t.childCount; ++i) if (t.GetChild(i).gameObject.activeSelf) return;
		for (int i = 0; i < t.childCount; ++i) Activate(t.GetChild(i), true);
	}

	/// A new empty child of parent: zero position, no rotation, unit scale, parent's layer.
	public static GameObject AddChild (GameObject parent)
	{
		return Attach(parent, new GameObject("New Game Object"));
	}

	/// A copy of prefab made a child of parent, placed as AddChild places a new object.
	public static GameObject AddChild (GameObject parent, GameObject prefab)
	{
		return Attach(parent, Object.Instantiate(prefab) as GameObject);
	}

	static GameObject Attach (GameObject parent, GameObject go)
	{
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// A new child named after T (without its "UI" prefix) carrying a T.
	public static T AddChild<T> (GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		string name = typeof(T).Name;
		go.name = name.StartsWith("UI") ? name.Substring(2) : name;
		return go.AddComponent<T>();
	}

	/// A new 100x100 widget child, drawn above the widgets already under go.
	public static T AddWidget<T> (GameObject go) where T : UIWidget
	{
		int depth = CalculateNextDepth(go);
		T widget = AddChild<T>(go);
		widget.width = 100;
		widget.height = 100;
		widget.depth = depth;
		return widget;
	}

	public static UISprite AddSprite (GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = AddWidget<UISprite>(go);
		sprite.type = UIBasicSprite.Type.Simple;
		sprite.atlas = atlas;
		sprite.spriteName = spriteName;
		return sprite;
	}

	public static int CalculateNextDepth (GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>()) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// Destroys an object; a GameObject (or a Transform's GameObject) is first detached from its parent.
	public static void Destroy (Object obj)
	{
		if (obj == null) return;
		if (obj is Transform) obj = ((Transform)obj).gameObject;
		GameObject go = obj as GameObject;
		if (go != null) go.transform.parent = null;
		Object.Destroy(obj);
	}

	/// Tells the widgets and panels under go that their parents changed (they look for their panel again).
	public static void MarkParentAsChanged (GameObject go)
	{
		foreach (UIRect rect in go.GetComponentsInChildren<UIRect>()) rect.ParentHasChanged();
	}

	/// Fits go's BoxCollider to its widget, or else to the widgets under it.
	public static void UpdateWidgetCollider (GameObject go)
	{
		if (go == null) return;
		BoxCollider box = go.GetComponent<BoxCollider>();
		if (box == null) return;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null)
		{
			Vector3[] c = w.localCorners;
			box.center = Vector3.Lerp(c[0], c[2], 0.5f);
			box.size = c[2] - c[0];
		}
		else
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(go.transform, go.transform);
			box.center = b.center;
			box.size = new Vector3(b.size.x, b.size.y, 0f);
		}
	}

	/// The first T on go or up its parents.
	public static T FindInParents<T> (GameObject go) where T : Component
	{
		if (go == null) return null;
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null) return comp;
		}
		return null;
	}
}
