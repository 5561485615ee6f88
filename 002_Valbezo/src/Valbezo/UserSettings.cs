/*
 * The save store: typed values under a key in one of the EEnvDict dictionaries. A dictionary is
 * found by the enum's numeric value, so all the names of one dictionary meet. It converts to and
 * from JSON: {"<dictionary number>": {"<key>": value, ...}, ...}.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MiniJSON;

namespace Valbezo
{
	public class UserSettings
	{
		private Dictionary<int, Dictionary<string, object>> _dictionaries = new Dictionary<int, Dictionary<string, object>>();

		public UserSettings()
		{
		}

		public UserSettings(string json)
		{
			Dictionary<string, object> content = Json.Deserialize(json) as Dictionary<string, object>;
			if (content == null)
			{
				ValbezoDebug.LogError("[UserSettings] The save data is not a JSON object, starting from an empty save.");
				return;
			}

			foreach (KeyValuePair<string, object> dictionary in content)
			{
				int dictionaryNumber;
				Dictionary<string, object> values = dictionary.Value as Dictionary<string, object>;
				if (!int.TryParse(dictionary.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out dictionaryNumber) || values == null)
				{
					ValbezoDebug.LogWarning("[UserSettings] Ignoring unknown save entry " + dictionary.Key);
					continue;
				}
				_dictionaries[dictionaryNumber] = values;
			}
		}

		/// <summary>
		/// False, with the type's default, when the key was never stored or its value cannot be
		/// read as T.
		/// </summary>
		public bool GetStoredValue<T>(EEnvDict dictionary, string key, out T value)
		{
			value = default(T);

			Dictionary<string, object> values;
			object storedValue;
			if (!_dictionaries.TryGetValue((int)dictionary, out values) || !values.TryGetValue(key, out storedValue))
			{
				return false;
			}

			if (storedValue is T)
			{
				value = (T)storedValue;
				return true;
			}

			// Values read back from JSON are long, double, bool or string.
			try
			{
				value = (T)Convert.ChangeType(storedValue, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception e)
			{
				if (!(e is InvalidCastException || e is FormatException || e is OverflowException))
				{
					throw;
				}
				ValbezoDebug.LogWarning("[UserSettings] " + dictionary + "/" + key + " holds " + storedValue + ", not a " + typeof(T).Name);
				return false;
			}
		}

		public void SetStoredValue<T>(EEnvDict dictionary, string key, T value)
		{
			Dictionary<string, object> values;
			if (!_dictionaries.TryGetValue((int)dictionary, out values))
			{
				values = new Dictionary<string, object>();
				_dictionaries.Add((int)dictionary, values);
			}
			values[key] = value;
		}

		public string ToJson()
		{
			Dictionary<string, object> content = new Dictionary<string, object>();
			foreach (KeyValuePair<int, Dictionary<string, object>> dictionary in _dictionaries)
			{
				content.Add(dictionary.Key.ToString(CultureInfo.InvariantCulture), dictionary.Value);
			}
			return Json.Serialize(content);
		}
	}
}
