/*
 * A preview of the save: values written here hide the save's own without changing it, so that
 * the shop can check what a purchase would lead to before making it.
 */
using System.Collections.Generic;

namespace Valbezo
{
	public class VirtualShopSave
	{
		private Dictionary<string, int> _entries = new Dictionary<string, int>();

		public bool GetEntry(EEnvDict dictionary, string key, out int value)
		{
			return _entries.TryGetValue(Key(dictionary, key), out value);
		}

		public void SetEntry(EEnvDict dictionary, string key, int value)
		{
			_entries[Key(dictionary, key)] = value;
		}

		private static string Key(EEnvDict dictionary, string key)
		{
			return (int)dictionary + "/" + key;
		}
	}
}
