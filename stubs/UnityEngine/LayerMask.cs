// Stand-in for UnityEngine's LayerMask and the project's layer table (engine not available here).
using System;

namespace UnityEngine
{
	[Serializable]
	public struct LayerMask
	{
		// Unity's builtin layers, then the layers the project's scripts name.
		static readonly string[] _names = new string[32]
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Terrain", "Building", "Cover", "Hittable", "Collectible", "StaticGameplayObject", "ContextualPower", "",
			"", "", "", "", "", "", "", "", "", "", "", "", "", "", "", ""
		};

		int _mask;

		public int value { get { return _mask; } set { _mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask._mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m._mask = intVal; return m; }

		/// <summary>
		/// Names come from the fixed table above, while Unity reads them from the project's layer
		/// settings, so a layer renamed or added there changes nothing here.
		/// </summary>
		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? _names[layer] : ""; }

		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < 32; i++) if (_names[i] == layerName) return i;
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l != -1) mask |= 1 << l;
			}
			return mask;
		}
	}
}
