// Stand-in for UnityEngine's Renderer, MeshRenderer, Projector, Light and Terrain components (engine not available here; nothing is drawn).
namespace UnityEngine
{
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public class Renderer : Component
	{
		bool _enabled = true;
		Material[] _sharedMaterials = new Material[0];

		// Which materials are this renderer's own copies (made on first access of material/materials).
		bool[] _owned = new bool[0];

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial
		{
			get { return _sharedMaterials.Length > 0 ? _sharedMaterials[0] : null; }
			set { SetMaterial(value, false); }
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_sharedMaterials.Clone(); }
			set { _sharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; _owned = new bool[_sharedMaterials.Length]; }
		}

		// The renderer's own copy of its first material, as Unity makes it on first access.
		public Material material
		{
			get { return _sharedMaterials.Length > 0 ? Own(0) : null; }
			set { SetMaterial(value, true); }
		}

		public Material[] materials
		{
			get
			{
				Material[] m = new Material[_sharedMaterials.Length];
				for (int i = 0; i < m.Length; i++) m[i] = Own(i);
				return m;
			}
		}

		void SetMaterial(Material value, bool owned)
		{
			if (_sharedMaterials.Length == 0) sharedMaterials = new Material[1];
			_sharedMaterials[0] = value;
			if (_owned.Length != _sharedMaterials.Length) _owned = new bool[_sharedMaterials.Length];
			_owned[0] = owned;
		}

		Material Own(int i)
		{
			if (_owned.Length != _sharedMaterials.Length) _owned = new bool[_sharedMaterials.Length];
			if (!_owned[i] && _sharedMaterials[i] != null)
			{
				Material copy = new Material(_sharedMaterials[i]);
				copy.name = _sharedMaterials[i].name + " (Instance)";
				_sharedMaterials[i] = copy;
			}
			_owned[i] = true;
			return _sharedMaterials[i];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class Projector : Behaviour
	{
		Material _material;
		float _orthographicSize = 10f;
		float _aspectRatio = 1f;

		public Material material { get { return _material; } set { _material = value; } }
		public float orthographicSize { get { return _orthographicSize; } set { _orthographicSize = value; } }
		public float aspectRatio { get { return _aspectRatio; } set { _aspectRatio = value; } }
	}

	public class Light : Behaviour
	{
		LightShadows _shadows = LightShadows.None;
		int _cullingMask = -1;

		public LightShadows shadows { get { return _shadows; } set { _shadows = value; } }
		public int cullingMask { get { return _cullingMask; } set { _cullingMask = value; } }
	}

	public struct TreeInstance
	{
		public Vector3 position;
	}

	// Terrain size, trees and a height grid (normalised heights, rows along z).
	public class TerrainData : Object
	{
		Vector3 _size = new Vector3(1000f, 600f, 1000f);
		TreeInstance[] _treeInstances = new TreeInstance[0];
		float[,] _heights = new float[1, 1];

		public Vector3 size { get { return _size; } set { _size = value; } }
		public TreeInstance[] treeInstances { get { return (TreeInstance[])_treeInstances.Clone(); } set { _treeInstances = (TreeInstance[])value.Clone(); } }

		// Writes heights[y, x] at (xBase, yBase) in the grid, which grows to hold them.
		public void SetHeights(int xBase, int yBase, float[,] heights)
		{
			// Unity's heightmap has a fixed resolution and SetHeights rejects a block that runs
			// past it. This stub instead enlarges the grid to fit, and new cells outside the block
			// stay 0.
			int rows = Mathf.Max(_heights.GetLength(0), yBase + heights.GetLength(0)), cols = Mathf.Max(_heights.GetLength(1), xBase + heights.GetLength(1));
			float[,] grid = new float[rows, cols];
			for (int y = 0; y < _heights.GetLength(0); y++) for (int x = 0; x < _heights.GetLength(1); x++) grid[y, x] = _heights[y, x];
			for (int y = 0; y < heights.GetLength(0); y++) for (int x = 0; x < heights.GetLength(1); x++) grid[yBase + y, xBase + x] = heights[y, x];
			_heights = grid;
		}

		// Bilinear height at normalised coordinates (0..1) on the terrain.
		public float GetInterpolatedHeight(float x, float y)
		{
			int rows = _heights.GetLength(0), cols = _heights.GetLength(1);
			float fx = Mathf.Clamp01(x) * (cols - 1), fy = Mathf.Clamp01(y) * (rows - 1);
			int x0 = Mathf.FloorToInt(fx), y0 = Mathf.FloorToInt(fy);
			int x1 = Mathf.Min(x0 + 1, cols - 1), y1 = Mathf.Min(y0 + 1, rows - 1);
			float tx = fx - x0, ty = fy - y0;
			float h = Mathf.Lerp(Mathf.Lerp(_heights[y0, x0], _heights[y0, x1], tx), Mathf.Lerp(_heights[y1, x0], _heights[y1, x1], tx), ty);
			return h * _size.y;
		}
	}

	public class Terrain : Behaviour
	{
		TerrainData _terrainData;
		float _heightmapPixelError = 5f;
		float _basemapDistance = 1000f;

		public TerrainData terrainData { get { return _terrainData; } set { _terrainData = value; } }
		public float heightmapPixelError { get { return _heightmapPixelError; } set { _heightmapPixelError = value; } }
		public float basemapDistance { get { return _basemapDistance; } set { _basemapDistance = value; } }

		// The first enabled terrain of an active object.
		public static Terrain activeTerrain
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Terrain)))
				{
					Terrain t = o as Terrain;
					if (t != null && t.enabled && t.gameObject.activeInHierarchy) return t;
				}
				return null;
			}
		}

		// Height of the terrain surface under the point, relative to the terrain's position.
		public float SampleHeight(Vector3 worldPosition)
		{
			if (_terrainData == null) return 0f;
			Vector3 local = worldPosition - transform.position;
			Vector3 size = _terrainData.size;
			return _terrainData.GetInterpolatedHeight(local.x / size.x, local.z / size.z);
		}
	}
}
