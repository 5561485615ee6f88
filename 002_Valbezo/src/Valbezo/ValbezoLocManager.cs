/*
 * Serves localised text from a static table keyed first by a lowercased language suffix, then by
 * text key. The first GetLocalisation call, or ForceCurrentLanguage, runs InitLoc. InitLoc reads
 * the available languages, loads the resource file for the resolved language, and merges the "Loc"
 * live-variable category once it is ready; later sources overwrite earlier values for the same
 * key. Both language-changed events then fire, preloading listeners before GUI listeners.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using MiniJSON;

namespace Valbezo
{
	/// <summary>
	/// Localisation manager
	/// </summary>
	public class ValbezoLocManager
	{

		private static bool		bForceLanguage						= false;
		private static SystemLanguage curForcedLanguage;
		/// <summary>
		/// These flags stop the missing-file and empty-list errors from being logged more than
		/// once.
		/// </summary>
		static           bool     bLogError1                        = false ;
		static           bool     bLogError2                        = false ;
		
		private					ValbezoLocManager(){}
		
		/// <summary>
		/// Null until initialisation, and GetLocalisation uses that null as its trigger. When the
		/// file is missing, LoadJSON creates an empty table so the trigger does not fire again.
		/// </summary>
		private static Dictionary< string , Dictionary<string, string> >	_locMap= null;
		/// <summary>
		/// Maps each language to its suffix and is read by GetSuffix. It is never cleared, so
		/// repeated initialisation only adds or overwrites entries.
		/// </summary>
		private static Dictionary<SystemLanguage,string>					_availableLanguage	= new Dictionary<SystemLanguage,string>();
		static private List<SystemLanguage>									_listLanguagesDisplayed = new List<SystemLanguage>();

		/// <summary>
		/// List of languages to display in menu menu.
		/// </summary>
		public static List<SystemLanguage> listLanguagesDisplayed {
			get {
				return _listLanguagesDisplayed;
			}
		}

		/// <summary>
		/// Initialize the localization. Check the Json req
		/// </summary>
		static private void InitLoc()
		{
			// Must run before LoadJSON, because LoadJSON picks its file from the suffix GetSuffix
			// resolves out of this dictionary.
			InitAvailableLanguage();
			LoadJSON();

			// If live variables have already arrived they are merged now; otherwise they are
			// merged when the update event fires.
			if( !LiveVariablesSystem.Instance.LiveVariablesUpdated)
			{
				LiveVariablesSystem.Instance.OnLiveVariablesUpdated += OnLiveVariablesUpdated;
			}
			else
			{
				OnLiveVariablesUpdated();
			}
		}

		public static event System.Action EventLanguageHasChangedForGUI;
		public static event System.Action EventLanguageHasChangedForPreloading;

		/// <summary>
		/// Returns the text of the key in the current language.
		/// </summary>
		/// <param name='sKey'>
		/// Keyname in english
		/// </param>
		/// <returns>
		/// The requested localisation text
		/// </returns>
		public static string GetLocalisation( string sKey )
		{
			if(_locMap== null)
			{
				InitLoc();
				if (EventLanguageHasChangedForPreloading != null) {
					EventLanguageHasChangedForPreloading();
				}

				if (EventLanguageHasChangedForGUI != null) {
					EventLanguageHasChangedForGUI();
				}
			}

			// An empty key logs an error and returns an empty string without any lookup.
			if(sKey == string.Empty)
			{
				ValbezoDebug.LogError("[Loc] Key is empty !");
				return string.Empty; 
			}
			
			string sText;
			string sCurLanguageSuffix = GetSuffix();
			
			if(_locMap.ContainsKey(sCurLanguageSuffix))
			{
				if(_locMap[sCurLanguageSuffix].TryGetValue(sKey , out sText))
				{
					// Turns the two-character sequence backslash-n stored in the data into a real
					// line break.
					sText = sText.Replace(@"\n","\n");
					return sText;
				}
				ValbezoDebug.LogWarning("[Loc] " + sKey + " NOT FOUND ");
				// A missing key returns the key itself so the gap stays visible; an unknown
				// language returns "ERRORLANG" instead.
				return  sKey;
			}
			
			ValbezoDebug.LogError("[Loc] invalid language ! " + sCurLanguageSuffix);
			return "ERRORLANG";
		}

		/// <summary>
		/// Initialize the localisation with the .json (eng, fre, ita ... ) the game can handle
		/// </summary>
		public static void InitAvailableLanguage()
		{
			// load the file		
			TextAsset JsonFileData = (TextAsset)Resources.Load("Loc/AvailableLanguages.json");
			// Without the file, English is still added to the menu list.
			if(JsonFileData == null)
			{
				if(!bLogError1)
				{
					ValbezoDebug.LogError("Could not parse localization!");
					bLogError1 = true;
				}
				if(!_listLanguagesDisplayed.Contains(SystemLanguage.English))
				{
					_listLanguagesDisplayed.Add(SystemLanguage.English);
				}
				return;
			}
			string jsonString = JsonFileData.text;
			List<object> listObj = Json.Deserialize(jsonString) as List<object>;
			if(listObj == null)
			{
				if(!_listLanguagesDisplayed.Contains(SystemLanguage.English))
				{
					_listLanguagesDisplayed.Add(SystemLanguage.English);
				}
				return;
			}
			// Each entry is lowercased and "all" is skipped. Any other entry is mapped by
			// GetLanguageFromSuffix, which turns an unknown suffix into English.
			foreach(string item in listObj)
			{
				string sAvLanguage = null;
				sAvLanguage = item.ToLower();
				if(!sAvLanguage.Equals("all") ) 
				{
					SystemLanguage lang = GetLanguageFromSuffix(sAvLanguage);
					
					// The first suffix seen for a language wins, except that "eng" always takes
					// English. With ["xyz", "eng"], "xyz" first maps to English with a warning and
					// is then replaced by "eng".
					if( !_availableLanguage.ContainsKey(lang) || sAvLanguage.Equals("eng") )
					{
						_availableLanguage[lang] = sAvLanguage;
					}

					if(!_listLanguagesDisplayed.Contains(lang))
					{
						_listLanguagesDisplayed.Add(lang);
					}
				}
			}
		}

		public static void ForceCurrentLanguage(SystemLanguage forceLanguage, bool activate)
		{
			curForcedLanguage = forceLanguage;
			bForceLanguage = activate;
			// Reloads with the forced or restored language. Its file is merged into the existing
			// table under its own suffix, so earlier languages stay loaded.
			InitLoc();

			if (EventLanguageHasChangedForPreloading != null) {
				EventLanguageHasChangedForPreloading();
			}

			if (EventLanguageHasChangedForGUI != null) {
				EventLanguageHasChangedForGUI();
			}
		}

		private static void OnLiveVariablesUpdated()
		{
			Dictionary<string, object> dict = LiveVariablesSystem.Instance.LiveVariables.GetCategoryContent("Loc", true);

			if(dict != null)
			{
				LoadLocDictionnary(dict);
			}
		}
		
		/// <summary>
		/// Loads the loc dictionnary in the database.
		/// </summary>
		/// <param name='dict'>
		/// Dictionnary can come from live variables. Don't forget to sort lower case.
		/// </param>
		private static void LoadLocDictionnary(Dictionary<string, object> dict)
		{
			// Top-level keys are lowercased as language suffixes, and each value must be a
			// dictionary of text keys. Text keys keep their case, values are stored via ToString,
			// and a key already present is overwritten.
			if(_locMap == null)
			{
				_locMap = new Dictionary< string , Dictionary<string, string> >();
			}
			
			foreach( KeyValuePair<string, object> pair in dict)
			{
				if( !_locMap.ContainsKey(pair.Key.ToLower()) )
				{
					_locMap.Add(pair.Key.ToLower(), new Dictionary<string, string>());
				}
				
				Dictionary<string, string> dicoValue = _locMap[pair.Key.ToLower()];

				foreach( KeyValuePair<string, object> pair2 in (Dictionary<string, object>)pair.Value )
				{
					if( !dicoValue.ContainsKey(pair2.Key) )
					{
						dicoValue.Add(pair2.Key, pair2.Value.ToString());
					}
					else
					{
						dicoValue[pair2.Key] = pair2.Value.ToString();
					}
				}
				
			}


		}

		/// <summary>
		/// Loads the JSON language file of the current language.
		/// Used to create the _locMap.
		/// </summary>
		private static void LoadJSON()
		{
			string sSuffix =  GetSuffix().ToLower();
			// For suffix "fre" the resource path is "Loc/TextData_fre.json".
			TextAsset file = (TextAsset)Resources.Load("Loc/TextData_" + sSuffix+".json");
			if(file == null) 
			{
				ValbezoDebug.LogError("Could not parse localization!");
				if(_locMap == null)
				{
					_locMap = new Dictionary< string , Dictionary<string, string> >();
				}
				return;
			}
			string jsonString = file.text;
			Dictionary<string, object> dict = Json.Deserialize(jsonString) as Dictionary<string, object>;

			LoadLocDictionnary( dict);
		}
		
		
		/// <returns>
		/// 3 letter suffix will be returned
		/// </returns>
		public static string GetSuffix()
		{

			// Tries the current language if it is listed, then English, then whichever suffix the
			// dictionary enumerates first. With an empty dictionary it returns "eng" and logs the
			// error once.
			if(_availableLanguage.Count > 0)
			{
				SystemLanguage curLanguage = GetActualLanguage();

				if(_availableLanguage.ContainsKey(curLanguage) )
				{
					return _availableLanguage[curLanguage].ToLower();
				}
				
				ValbezoDebug.LogWarning("[Loc] The Current language " + curLanguage.ToString() + " is not present in the Available Language dictionary.");

				if(_availableLanguage.ContainsKey(SystemLanguage.English) )
				{
					ValbezoDebug.LogWarning("[Loc] The default language is set to " + SystemLanguage.English.ToString() );
					return "eng";
				}
				string sDefaultSuffix = new List<string>(_availableLanguage.Values)[0];
				ValbezoDebug.LogWarning("[Loc] The default language is set to " + sDefaultSuffix );
				return sDefaultSuffix.ToLower();
			}
			else 
			{
				if(!bLogError2)
				{
					ValbezoDebug.LogError("[Loc] AvailableLanguages.json may be empty or missing. The default language is set to English");
					bLogError2 = true;
				}
				return "eng";
			}
			
		}

		public static SystemLanguage GetActualLanguage()
		{
			SystemLanguage curLanguage = Application.systemLanguage;

			if(bForceLanguage)
			{
				curLanguage = curForcedLanguage;
			}
			return curLanguage;
		}
		
		public static SystemLanguage GetLanguageFromSuffix (string suffix)
		{
			SystemLanguage lang;

			
			// Matching is case-sensitive, so callers pass lowercase suffixes; any suffix not
			// listed logs a warning and maps to English.
			switch (suffix)
			{
			case "fre":
				lang =  SystemLanguage.French;
				break;
			case "eng":
				lang =  SystemLanguage.English;
				break;
			case "ger":
				lang =  SystemLanguage.German;
				break;
			case "ita":
				lang =  SystemLanguage.Italian;
				break;
			case "spa":
				lang = SystemLanguage.Spanish;
				break;
			case "bre":
				lang = SystemLanguage.Portuguese;
				break;
			case "rus":
				lang = SystemLanguage.Russian;
				break;
			default :
				ValbezoDebug.LogWarning("[Loc] we shouldn't be here !!");
				lang=  SystemLanguage.English;
				break;
			
			}
			return lang;
		}
	}
}
