// Stand-in for UnityEngine's Resources and TextAsset: text files under the Engine's Resources folders, other assets as registered (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly string[] _textExtensions = { ".txt", ".json", ".xml", ".bytes", ".csv", ".html", ".htm", ".yaml", ".fnt" };
		internal static readonly Dictionary<string, TextAsset> _cache = new Dictionary<string, TextAsset>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// The asset registered under path, else a text file "path.ext" (or "path" itself when it ends with a
		/// text extension) under a Resources folder, as a TextAsset named after the path's last part.
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			if (Engine._resources.TryGetValue(path, out Object asset) && !Object.IsNull(asset))
				return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
			if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
			if (_cache.TryGetValue(path, out TextAsset cached)) return cached;
			string baseName = Path.GetFileName(path);
			foreach (string folder in Engine._folders)
			{
				string full = Path.Combine(folder, path), dir = Path.GetDirectoryName(full);
				if (!Directory.Exists(dir)) continue;
				string file = Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)
					.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == baseName && IsText(f));
				if (file == null && File.Exists(full) && IsText(full)) file = full;
				if (file != null) return _cache[path] = new TextAsset(baseName, File.ReadAllBytes(file));
			}
			return null;
		}

		static bool IsText(string file) { return _textExtensions.Contains(Path.GetExtension(file).ToLowerInvariant()); }

		/// Every loaded object of the type: scene objects (active or not), prefabs and assets.
		public static Object[] FindObjectsOfTypeAll(Type type) { return Object.TypedArray(Object.All().Where(type.IsInstanceOfType).ToList(), type); }
		/// Frees the asset's memory in Unity; nothing is held apart here.
		public static void UnloadAsset(Object assetToUnload) { }
		/// Forgets the loaded text assets (the next Load reads the file again).
		public static AsyncOperation UnloadUnusedAssets() { _cache.Clear(); return new AsyncOperation { _done = true }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		string _text;

		public TextAsset() : this("") { }
		public TextAsset(string text) { _text = text; _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(string name, byte[] bytes) { this.name = name; _bytes = bytes; }

		public string text { get { return _text ?? (_text = new StreamReader(new MemoryStream(_bytes), Encoding.UTF8, true).ReadToEnd()); } }
		public byte[] bytes { get { return _bytes; } }
		public override string ToString() { return text; }
	}
}
