// Stand-in for UnityEngine's Camera: real perspective/orthographic projection onto Screen (engine not available here).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		float _fieldOfView = 60f;
		float _nearClipPlane = 0.3f;
		float _farClipPlane = 1000f;
		bool _orthographic;
		float _orthographicSize = 5f;
		float _depth;
		int _cullingMask = -1;
		Rect _rect = new Rect(0f, 0f, 1f, 1f);
		RenderTexture _targetTexture;

		public float fieldOfView { get { return _fieldOfView; } set { _fieldOfView = value; } }
		public float nearClipPlane { get { return _nearClipPlane; } set { _nearClipPlane = value; } }
		public float farClipPlane { get { return _farClipPlane; } set { _farClipPlane = value; } }
		public bool orthographic { get { return _orthographic; } set { _orthographic = value; } }
		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public float depth { get { return _depth; } set { _depth = value; } }
		public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
		public Rect rect { get { return _rect; } set { _rect = value; } }
		public RenderTexture targetTexture { get { return _targetTexture; } set { _targetTexture = value; } }

		// The viewport rect on the target (the render texture, else the screen), in pixels.
		public Rect pixelRect
		{
			get
			{
				float w = _targetTexture != null ? _targetTexture.width : Screen.width;
				float h = _targetTexture != null ? _targetTexture.height : Screen.height;
				float x0 = Mathf.Clamp01(_rect.xMin), x1 = Mathf.Clamp01(_rect.xMax), y0 = Mathf.Clamp01(_rect.yMin), y1 = Mathf.Clamp01(_rect.yMax);
				return new Rect(x0 * w, y0 * h, (x1 - x0) * w, (y1 - y0) * h);
			}
		}

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		/// <summary>
		/// Read-only here, always the pixel rect's width over its height, or 1 when the height is
		/// zero; Unity's Camera.aspect can also be set, and ResetAspect returns it to the automatic
		/// value.
		/// </summary>
		public float aspect { get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; } }

		// Enabled cameras of active objects, by depth.
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = o as Camera;
					if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
				}
				return list.OrderBy(c => c._depth).ToArray();
			}
		}

		// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Camera c in allCameras) if (c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		// Half extents of the view at distance 1 (perspective) or of the view box (orthographic).
		Vector2 HalfExtents(float z)
		{
			float h = _orthographic ? _orthographicSize : Mathf.Tan(_fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector2(h * aspect, h);
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			Vector2 e = HalfExtents(_orthographic ? 1f : local.z);
			return new Vector3((local.x / e.x + 1f) * 0.5f, (local.y / e.y + 1f) * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Vector2 e = HalfExtents(position.z);
			Vector3 local = new Vector3((position.x * 2f - 1f) * e.x, (position.y * 2f - 1f) * e.y, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3(p.x + position.x * p.width, p.y + position.y * p.height, position.z);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect p = pixelRect;
			return new Vector3((position.x - p.x) / p.width, (position.y - p.y) / p.height, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// From the near plane through the screen point.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 v = ScreenToViewportPoint(position);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, _nearClipPlane));
			Vector3 dir = _orthographic ? transform.rotation * Vector3.forward : near - transform.position;
			return new Ray(near, dir);
		}
	}
}
