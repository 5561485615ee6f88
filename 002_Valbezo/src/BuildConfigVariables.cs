/*
 * The build configuration: `key=value` lines read once from the BuildConfig text resource, blank
 * lines and lines starting with '#' skipped. A key that is absent reads as null; the debug menu
 * can override a value for the rest of the run.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Instance builds the single object on first use, and its constructor reads the resource then.
/// Every reader goes through GetVariable, so a null name or an absent key gives null there, false
/// from GetVariableAsBool and the given default from GetVariableAsInteger. SetOverrideVariable
/// writes into the same dictionary.
/// </summary>
public class BuildConfigVariables
{
	private const string RESOURCE_NAME = "BuildConfig";

	private static BuildConfigVariables _instance;

	private Dictionary<string, string> _variables = new Dictionary<string, string>();

	public static BuildConfigVariables Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new BuildConfigVariables();
			}
			return _instance;
		}
	}

	private BuildConfigVariables()
	{
		TextAsset file = Resources.Load(RESOURCE_NAME) as TextAsset;
		// Without the resource the dictionary stays empty, so every read falls back as described.
		if (file == null)
		{
			ValbezoDebug.LogError("[BuildConfigVariables] No build configuration resource \"" + RESOURCE_NAME + "\": every variable is unset.");
			return;
		}

		foreach (string fileLine in file.text.Split('\n'))
		{
			string line = fileLine.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				continue;
			}

			int separator = line.IndexOf('=');
			// Rejects both a line without '=' and one with an empty key such as "=x". Only the
			// first '=' splits, so "a=b=c" gives key "a" and value "b=c".
			if (separator <= 0)
			{
				ValbezoDebug.LogWarning("[BuildConfigVariables] Ignoring a line that is not key=value: " + line);
				continue;
			}
			// A key repeated later in the file overwrites the earlier value.
			_variables[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
		}
		ValbezoDebug.Log("[BuildConfigVariables] " + _variables.Count + " variables loaded.");
	}

	public string this[string name]
	{
		get { return GetVariable(name); }
	}

	public bool ContainsVariable(string name)
	{
		return name != null && _variables.ContainsKey(name);
	}

	public string GetVariable(string name)
	{
		string value;
		if (name == null || !_variables.TryGetValue(name, out value))
		{
			return null;
		}
		return value;
	}

	public bool GetVariableAsBool(string name)
	{
		bool value;
		// bool.TryParse ignores case, so "True" and "true" both read as true; an absent or
		// unparsable value reads as false.
		return bool.TryParse(GetVariable(name), out value) && value;
	}

	public int GetVariableAsInteger(string name, int defaultValue)
	{
		int value;
		// An absent key passes null to TryParse, which fails, so the default is returned;
		// invariant culture keeps "-12" readable on any device locale.
		if (!int.TryParse(GetVariable(name), NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
		{
			return defaultValue;
		}
		return value;
	}

	public void SetOverrideVariable(string name, string value)
	{
		ValbezoDebug.Log("[BuildConfigVariables] Override " + name + "=" + value);
		_variables[name] = value;
	}
}
