// Stand-in for UnityEngine's rendering assets: Material, Shader, Mesh, Texture, Texture2D, RenderTexture, Font (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// A material keeps its shader and the properties set on it.
	public class Material : Object
	{
		Shader _shader;
		Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		Dictionary<string, float> _floats = new Dictionary<string, float>();

		public Material(Shader shader) { _shader = shader; name = shader != null ? shader.name : ""; }

		// Unity 4 compiles a shader from its source text; the shader's name is the quoted name after "Shader".
		public Material(string contents) : this(Shader.FromSource(contents)) { }

		public Material(Material source)
		{
			_shader = source._shader;
			name = source.name;
			_colors = new Dictionary<string, Color>(source._colors);
			_floats = new Dictionary<string, float>(source._floats);
		}

		public Shader shader { get { return _shader; } set { _shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public void SetColor(string propertyName, Color value) { _colors[propertyName] = value; }
		public Color GetColor(string propertyName) { Color c; return _colors.TryGetValue(propertyName, out c) ? c : new Color(0f, 0f, 0f, 0f); }
		public void SetFloat(string propertyName, float value) { _floats[propertyName] = value; }
		public float GetFloat(string propertyName) { float f; return _floats.TryGetValue(propertyName, out f) ? f : 0f; }
	}

	// Shaders are known by name; the global keywords are kept as Unity keeps them.
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();
		static readonly HashSet<string> _keywords = new HashSet<string>();

		int _maximumLOD = -1;

		public int maximumLOD { get { return _maximumLOD; } set { _maximumLOD = value; } }

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!_byName.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				_byName[name] = s;
			}
			return s;
		}

		internal static Shader FromSource(string contents)
		{
			int i = contents.IndexOf('"');
			int j = i < 0 ? -1 : contents.IndexOf('"', i + 1);
			return Find(j > i ? contents.Substring(i + 1, j - i - 1) : "");
		}

		public static void EnableKeyword(string keyword) { _keywords.Add(keyword); }
		public static void DisableKeyword(string keyword) { _keywords.Remove(keyword); }
		public static bool IsKeywordEnabled(string keyword) { return _keywords.Contains(keyword); }
	}

	// Mesh data as set; bounds follow the vertices.
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0];
		Vector3[] _normals = new Vector3[0];
		Vector2[] _uv = new Vector2[0];
		int[] _triangles = new int[0];
		Bounds _bounds;

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; RecalculateBounds(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public int[] triangles
		{
			get { return (int[])_triangles.Clone(); }
			set
			{
				foreach (int t in value) if (t < 0 || t >= _vertices.Length) { Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices."); return; }
				_triangles = (int[])value.Clone();
			}
		}
		public Bounds bounds { get { return _bounds; } set { _bounds = value; } }

		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { _bounds = new Bounds(); return; }
			Bounds b = new Bounds(_vertices[0], Vector3.zero);
			foreach (Vector3 v in _vertices) b.Encapsulate(v);
			_bounds = b;
		}

		public void Clear() { _vertices = new Vector3[0]; _normals = new Vector3[0]; _uv = new Vector2[0]; _triangles = new int[0]; _bounds = new Bounds(); }
	}

	// Textures are blank: only their size and name.
	public class Texture : Object
	{
		protected int _width;
		protected int _height;

		public int width { get { return _width; } }
		public int height { get { return _height; } }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { _width = width; _height = height; }
	}

	// A blank render target of the given size (depth buffer bits are not kept).
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { _width = width; _height = height; }
	}

	public class Font : Object
	{
	}
}
