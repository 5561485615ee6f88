/*
 * Stores values under dotted path keys, such as "audio.music.volume", in one flat dictionary, and
 * keeps two indexes from each category path to its direct variable keys and direct subcategory
 * paths. Values come in through SetVariable, or from a nested dictionary or MiniJSON text that
 * PatchWithDictionary flattens into dotted keys. GetCategoryContent walks the indexes back into
 * nested dictionaries, which CreateJSONString serializes. Only InternalAddVariable writes to the
 * indexes, and it runs only when a key is first added, so overwriting a value leaves the indexes
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UnityEngine;

public class LiveVariableAttribute : PropertyAttribute
{
    public LiveVariableAttribute() { }
}

public class LiveVariables : IEnumerable<KeyValuePair<string, object>>
{
    /// <summary>
    /// Flat store that owns every value, keyed by its full dotted path.
    /// </summary>
    private Dictionary<string, object> _variableDictionary = new Dictionary<string, object>();
    /// <summary>
    /// Maps a category path to the full keys of the variables directly inside it; top-level keys
    /// are listed under ROOT_CATEGORY.
    /// </summary>
    private Dictionary<string, List<string>> _variablesNameByCategory = new Dictionary<string, List<string>>();
    /// <summary>
    /// Maps a category path to the full paths of its direct subcategories; top-level categories are
    /// listed under ROOT_CATEGORY, and deeper ones under their dotted path.
    /// </summary>
    private Dictionary<string, List<string>> _categoriesNameByCategory = new Dictionary<string, List<string>>();

    /// <summary>
    /// Key of the top-level category in both indexes; it is never part of a stored variable key.
    /// </summary>
    public const string ROOT_CATEGORY = "./";
    public const char PATH_SEPARATOR = '.';

    #region Constructors
    public LiveVariables(string json)
    {
        LoadFromJSONAsString(json);
    }
    public LiveVariables(Dictionary<string, object> data)
    {
        PatchWithDictionary(string.Empty, data);
    }
    /// <summary>
    /// Copies the index lists so the copy can gain keys without touching the source; the stored
    /// value objects themselves are shared, not cloned.
    /// </summary>
    public LiveVariables(LiveVariables copy)
    {
        _categoriesNameByCategory = copy._categoriesNameByCategory.ToDictionary(p => p.Key, p => new List<string>(p.Value));
        _variablesNameByCategory = copy._variablesNameByCategory.ToDictionary(p => p.Key, p => new List<string>(p.Value));
        _variableDictionary = new Dictionary<string, object>(copy._variableDictionary);
    }
    public LiveVariables()
    {
        _categoriesNameByCategory = new Dictionary<string, List<string>>();
        _variablesNameByCategory = new Dictionary<string, List<string>>();
        _variableDictionary = new Dictionary<string, object>();
    }
    #endregion
    #region IEnumerable
    // Implementation for the GetEnumerator method.
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        // Enumeration yields the flat full-path keys and their values, not the nested view.
        return _variableDictionary.GetEnumerator();
    }
    IEnumerator<KeyValuePair<string, object>> IEnumerable<KeyValuePair<string, object>>.GetEnumerator()
    {
        return _variableDictionary.GetEnumerator();
    }
    #endregion
    #region Accessors
    public object GetVariable(string key)
    {
        if (!_variableDictionary.ContainsKey(key))
        {
            return null;
        }

        return _variableDictionary[key];
    }
    public bool IsVariableExist(string key)
    {
        return _variableDictionary.ContainsKey(key);
    }
    /// <summary>
    /// Returns default(T) both when the key is missing and when the stored value is not a T; asking
    /// for int when a long is boxed gives 0, because `is` does not convert numeric types.
    /// </summary>
    public T GetVariable<T>(string key)
    {
        if(_variableDictionary.ContainsKey(key))
        {
            object variable = _variableDictionary[key];

            if(variable is T)
            {
                return (T)variable;
            }
        }
        return default(T);
    }
    /// <summary>
    /// Same lookup as the generic getter, but the bool tells a missing or mistyped value apart from
    /// a stored default.
    /// </summary>
    public bool GetVariable<T>(string key, out T value)
    {
        if (_variableDictionary.ContainsKey(key))
        {
            object variable = _variableDictionary[key];

            if (variable is T)
            {
                value = (T)variable;
                return true;
            }
        }

        value = default(T);
        return false;
    }
    /// <summary>
    /// Returns the index's own list, so a caller that changes it changes the index; unknown
    /// categories give null, not an empty list.
    /// </summary>
    public List<string> GetVariablesNameInCategory(string category)
    {
        if (!_variablesNameByCategory.ContainsKey(category) || _variablesNameByCategory[category] == null)
        {
            return null;
        }

        return _variablesNameByCategory[category];
    }
    public List<string> GetCategoriesNameInCategory(string category)
    {
        if (!_categoriesNameByCategory.ContainsKey(category) || _categoriesNameByCategory[category] == null)
        {
            return null;
        }

        return _categoriesNameByCategory[category];
    }
    /// <summary>
    /// Rebuilds a nested dictionary in which keys are cut down to their last path segment.
    /// Variables stored with a null value are left out. With includeSubcategories set, each
    /// subcategory becomes a nested dictionary built by recursion.
    /// </summary>
    public Dictionary<string, object> GetCategoryContent(string category, bool includeSubcategories)
    {
        Dictionary<string, object> contentDict = new Dictionary<string, object>();

        List<string> variables = GetVariablesNameInCategory(category);
        List<string> categroies = GetCategoriesNameInCategory(category);

        if(variables != null)
        {
            foreach(string variableKey in variables)
            {
                object variable = GetVariable(variableKey);
               
                if (variable != null) 
                {
                    // "audio.music.volume" becomes the key "volume" in the dictionary for category
                    // "audio.music".
                    string[] parts = GetPathFromKey(variableKey);
                    string key = parts[parts.Length - 1];

                    contentDict.Add(key, variable);  
                }
            }
        }
        if (includeSubcategories && categroies != null)
        {
            foreach (string subCategory in categroies)
            {
                Dictionary<string,object> subResult = GetCategoryContent(subCategory, true);
                string[] parts = GetPathFromKey(subCategory);
                string key = parts[parts.Length - 1];
                contentDict.Add(key, subResult);
            }
        }

        return contentDict;
    }
    public Dictionary<string, object> GetAllContent()
    {
        // Starts at ROOT_CATEGORY, so the whole tree is rebuilt with the same nesting as the JSON
        // it came from.
        return GetCategoryContent(ROOT_CATEGORY, true);
    }
    public bool Empty
    {
        get
        {
            return _variableDictionary.Count == 0;
        }
    }
    public int Count
    {
        get
        {
            return _variableDictionary.Count;
        }
    }
    #endregion
    #region Editors
    //return if key exist or not
    public bool SetVariable(string key, object variable)
    {
        // An empty key is rejected and not stored; it also returns false, like a new key.
        if (key == string.Empty)
        {
            ValbezoDebug.LogWarning("[LiveVariables] LiveVariables: try to add a variable with empty key.");
            return false;
        }

        if(!_variableDictionary.ContainsKey(key))
        {
            InternalAddVariable(key, variable);
            return false;
        }
        
        _variableDictionary[key] = variable;
        return true;
    }
    /// <summary>
    /// Updates the indexes along the key's path. For "audio.music.volume", "./" lists subcategory
    /// "audio", "audio" lists subcategory "audio.music", and "audio.music" lists the variable
    /// "audio.music.volume".
    /// </summary>
    private void InternalAddVariable(string key, object variable)
    {
        _variableDictionary.Add(key, variable);
        string[] parts = GetPathFromKey(key);

        if(parts.Length == 1)
        {
            InternalAddNameForCategory(_variablesNameByCategory, ROOT_CATEGORY, key);        
        }
        else
        {
            // The walk starts at ROOT_CATEGORY, but the first segment's path is the bare segment,
            // so no stored path carries the "./" prefix.
            string categoryPath = ROOT_CATEGORY;

            for (int i = 0; i < parts.Length; ++i)
            {
                string part = parts[i];
                string partialPath = i == 0 ? part : categoryPath + PATH_SEPARATOR + part;

                // Every segment but the last names a category; the last names the variable itself.
                Dictionary<string, List<string>> nameForCategoryDict = (i == parts.Length - 1) ? _variablesNameByCategory : _categoriesNameByCategory;


                InternalAddNameForCategory(nameForCategoryDict, categoryPath, partialPath);

                categoryPath = partialPath;
            }
        }
    }
    /// <summary>
    /// Creates the list on first use and skips names already present, so keys that share a prefix
    /// list it only once.
    /// </summary>
    private void InternalAddNameForCategory(Dictionary<string, List<string>> nameForCategoryDict, string category, string variableName)
    {
        if (nameForCategoryDict.ContainsKey(category))
        {
            if (!nameForCategoryDict[category].Contains(variableName))
            {
                nameForCategoryDict[category].Add(variableName);
            }
        }
        else
        {
            List<string> nameList = new List<string>(1);
            nameList.Add(variableName);

            nameForCategoryDict.Add(category, nameList);
        }
    }
    #endregion
    #region Utils
    private string FlattenPath(params string[] path)
    {
        string finalPath = string.Empty;

        for (int i = 0; i < path.Length - 1; ++i)
        {
            string subPath = path[i];
            finalPath += subPath + PATH_SEPARATOR;
        }

        finalPath += path[path.Length - 1];
        return finalPath;
    }
    private string[] GetPathFromKey(string key)
    {
        return key.Split(new char[] { PATH_SEPARATOR });
    }
    #endregion
    #region Json
    /// <summary>
    /// Serializes the nested view from GetAllContent, so null-valued variables are not written out.
    /// </summary>
    public string CreateJSONString()
    {
        Dictionary<string, object> content = GetAllContent();

        string json = Json.Serialize(content);

        return json;
    }
    /// <summary>
    /// Patches rather than replaces: keys already present are overwritten, and other keys are kept.
    /// </summary>
    public void LoadFromJSONAsString(string json)
    {
        Dictionary<string, object> data = Json.Deserialize(json) as Dictionary<string, object>;
        PatchWithDictionary(string.Empty, data); 
    }
    /// <summary>
    /// Nested dictionaries are followed by recursion with a longer prefix; every other value, lists
    /// included, is stored as a single variable. An empty category means the top level, so keys get
    /// no leading separator.
    /// </summary>
    public void PatchWithDictionary(string category, Dictionary<string,object> dictionary)
    {
        foreach (KeyValuePair<string, object> keyValue in dictionary)
        {
            string variableKeyPath = category == string.Empty ? keyValue.Key : (category + PATH_SEPARATOR + keyValue.Key);

            if (keyValue.Value is Dictionary<string, object>)
            {
                PatchWithDictionary(variableKeyPath, keyValue.Value as Dictionary<string, object>);
            }
            else
            {
                SetVariable(variableKeyPath, keyValue.Value);
            }
        }
    }
    #endregion
    #region ToString
    /// <summary>
    /// Lists the flat store, one "key: value" line per variable.
    /// </summary>
    public override string ToString()
    {
        string customToString = "Flatten Content\n";

        foreach(var pair in _variableDictionary)
        {
            customToString += pair.Key + ": " + pair.Value + "\n";
        }

        return customToString;
    }
    public void LogCategoriesNameByCategory()
    {
        string categoriesNameByCategory = "categoriesNameByCategory: \n";
        foreach (var pair in _categoriesNameByCategory)
        {
            categoriesNameByCategory += pair.Key + " contains: \n";

            foreach(string subCategory in pair.Value)
            {
                categoriesNameByCategory += "\t" + subCategory + "\n";
            }
        }
        ValbezoDebug.Log(categoriesNameByCategory);
    }
    public void LogVariablesNameByCategory()
    {
        string variableNameByCategory = "variableNameByCategory: \n";
        foreach (var pair in _variablesNameByCategory)
        {
            variableNameByCategory += pair.Key + " contains: \n";

            foreach (string subCategory in pair.Value)
            {
                variableNameByCategory += "\t" + subCategory + "\n";
            }
        }
        ValbezoDebug.Log(variableNameByCategory);
    }
    #endregion
}
