/*
 * Chooses a graphics quality level and applies it by enabling a shader keyword, saving it in the
 * user options and notifying listeners. Initialize tries three sources in order: the value saved
 * in the user options, an XML list keyed by device model or graphics processor name, and finally a
 * level computed from the hardware and the screen size; the first source that yields a level wins.
 * CurrentConfig runs Initialize lazily on its first read. Every change, whether it comes from
 * Initialize or from the setter, goes through SetConfig, which does nothing while the build
 * variable disables the feature.
 */
using Valbezo.Utils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Valbezo
{
	public class QualityConfigSystem
	{
		//-------------------------------------------------- SINGLETON ------------------------------------------------//
		
		private static QualityConfigSystem _instance = null;
		
		/// <summary>
		/// Created on first access and shared for the rest of the run.
		/// </summary>
		public static QualityConfigSystem Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new QualityConfigSystem();
				}
				return _instance;
			}
		}
		
		//-------------------------------------------------- ATTRIBUTES ------------------------------------------------//
		
		private bool _initialized;
		/// <summary>
		/// Stays at this value until SetConfig runs; while the feature is disabled it never
		/// changes.
		/// </summary>
		private QualityConfig _currentConfig = QualityConfig.UltraHighConfig;
		
		/// <summary>
		/// Filled by LoadEntries from the devices section of the XML and keyed by
		/// SystemInfo.deviceModel values; the next map is keyed by the graphics processor name
		/// instead.
		/// </summary>
		private Dictionary<String , QualityConfig> _settingsGraphConfigByDevice = new Dictionary<String , QualityConfig>();
		private Dictionary<String , QualityConfig> _settingsGraphConfigByGraphicProc = new Dictionary<String , QualityConfig>();
		
		//-------------------------------------------------- EVENTS ------------------------------------------------//

		public static event Action OnQualityConfigUpdated;
		
		//-------------------------------------------------- PROPERTIES ------------------------------------------------//
		
		public QualityConfig CurrentConfig
		{
			get
			{
				// Initialize sets the flag as its first step, so even a disabled or failed
				// initialization is attempted only once.
				if(! _initialized)
				{
					ValbezoDebug.LogWarning("[QualityConfig] Automatic initialization on first call. You should consider call QualityConfigSystem.Init yourselves.");

					Initialize();
				}
				return _currentConfig;
			}
			set
			{
				// The value is applied through SetConfig, so a forced value is also saved and
				// broadcast, but it is ignored while the feature is disabled.
				ValbezoDebug.LogWarning("[QualityConfig] we force config change from "+_currentConfig+" to "+value);
				
				SetConfig(value);	
			}
		}
		
		
		public bool IsEnabled
		{
			get
			{
				return BuildConfigVariables.Instance.GetVariableAsBool("valbezo.quality.enabled");
			}
		}
		
		public bool ShowInSettings
		{
			get
			{
				return IsEnabled && BuildConfigVariables.Instance.GetVariableAsBool("valbezo.quality.showInSettings");
			}
		}
		
		public string DefaultConfig
		{
			get
			{
				return "";
			}
		}


        /// <summary>
        /// One score per quality level, in enum order; a build variable can replace them through
        /// LoadlLevelScores.
        /// </summary>
        private float[] _defaultLevelScores = new float[]{5,30,80,130,200,320};
        private float[] _manualLevelScores;
        /// <summary>
        /// Falls back to the defaults whenever no valid override has been parsed.
        /// </summary>
        private float[] LevelScores { get { return _manualLevelScores == null ? _defaultLevelScores : _manualLevelScores; } }

		//-------------------------------------------------- METHODS -------------------------------------------------//
		
		private void SetConfig(QualityConfig config)
		{
			if(IsEnabled)
			{
				_currentConfig = config;
				
				// Every level's keyword is turned off before the chosen one is turned on, so
				// exactly one of these quality keywords is left enabled globally.
				foreach(QualityConfig type in System.Enum.GetValues(typeof(QualityConfig)))
				{
					Shader.DisableKeyword(type.ToString().ToUpperInvariant());
				}
				
				Shader.EnableKeyword(config.ToString().ToUpperInvariant());
				
				// The stored string is the enum name, which Initialize later compares exactly
				// against each enum name.
				UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Options, "QualitySettings", config.ToString());
				
				if(OnQualityConfigUpdated != null)
				{
					OnQualityConfigUpdated();
				}
			}
		}

        /// <summary>
        /// Parses the build variable as a semicolon-separated list of floats in the invariant
        /// culture, one per quality level, and ignores extra items. Example with six levels:
        /// "1;2;3;4;5;6;7" gives scores 1 to 6, while "1;2;x;4;5;6" sets the override back to null.
        /// A list shorter than the level count leaves _manualLevelScores as it was.
        /// </summary>
        private void LoadlLevelScores()
        {
            bool levelScoreDefinedBuild = BuildConfigVariables.Instance.ContainsVariable("valbezo.quality.levelscore");
            if (levelScoreDefinedBuild)
            {
                string levels = BuildConfigVariables.Instance.GetVariable("valbezo.quality.levelscore");
                string[] levelsArray = levels.Split(';');
                int nbOfLevel = System.Enum.GetNames(typeof(QualityConfig)).Length;
                if (levelsArray.Length >= nbOfLevel)
                {
                    _manualLevelScores = new float[nbOfLevel];

                    for (int i = 0; i < nbOfLevel; i++)
                    {
                        string levelString = levelsArray[i];

                        if (!System.Single.TryParse(levelString, NumberStyles.Any, CultureInfo.InvariantCulture, out _manualLevelScores[i]))
                        {
                            _manualLevelScores = null;
                            break;
                        }
                    }
                }
            }
            else
            {
                _manualLevelScores = null;
            }
        }
		
		/// <summary>Loads user graphic options, else initialize graphics with GraphConfig file </summary>
		public void Initialize()
		{
			// Set before any early return so that CurrentConfig never re-enters Initialize.
			_initialized = true;
			
			if(! IsEnabled)
			{
				ValbezoDebug.LogWarning("[QualityConfig] Feature is disabled. Aborting intitialization.");
				
				return;
			}
			
			string savedConfig;
			
			// A saved value that matches no enum name is ignored, and detection continues below.
			if(UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Options, "QualitySettings", out savedConfig))
			{
				ValbezoDebug.Log ("[QualityConfig] Found saved quality config: " + savedConfig);
				
				foreach(QualityConfig type in System.Enum.GetValues(typeof(QualityConfig)))
				{
					if(savedConfig == type.ToString())
					{
						SetConfig(type);
						
						return;
					}
				}
			}
			
			// Only the file-based detection is timed, because a matching saved value has already
			// returned above.
			Stopwatch sw = Stopwatch.StartNew ();
			
			string fileContent = string.Empty;
			// A null path skips straight to the bundled resource.
			string graphConfigFilppath = PlatformBridge.Instance.QualityConfigPath;
			
			if (graphConfigFilppath != null)
			{
				// Any exception while loading leaves fileContent empty, which triggers the
				// resource fallback below.
				try 
				{
					using (WWW toLoadFile = new WWW (graphConfigFilppath))
					{
						while (! toLoadFile.isDone)
						{
						}
						fileContent = toLoadFile.text;
					}
				} 
				catch (Exception) 
				{
					ValbezoDebug.LogError("[QualityConfig] Could not load graphic configuration file: "+graphConfigFilppath);
				}
			}
			
			// Also reached when the file loaded but its text was empty.
			if (string.IsNullOrEmpty(fileContent))
			{
				TextAsset graphConfigFileDefault = (TextAsset) Resources.Load ("graphic_config_properties");
				
				if (graphConfigFileDefault != null)
				{
					fileContent = graphConfigFileDefault.text;
				}
				else
				{
					ValbezoDebug.LogError("[QualityConfig] Can't load build config file");
				}
			}		
				
			if (! string.IsNullOrEmpty(fileContent) )
			{
				XMLParser parser = new XMLParser( fileContent );
				XMLElement root = parser.Parse();
				
				XMLElement entriesGraphConfigByDevice = null;
				XMLElement entriesGraphConfigByGprocessor = null;
				
				// Only top-level elements named devices and graphicprocessor are read; other
				// children are skipped, and a repeated section only adds keys that are not already
				// present.
				foreach( IXMLNode item in root.Children )
				{
					 
					if( item.type == XMLNodeType.ELEMENT)
					{
						
						if (item.value == "devices")
						{
							entriesGraphConfigByDevice = item as XMLElement;
							LoadEntries(entriesGraphConfigByDevice, _settingsGraphConfigByDevice);
						} 
						else if (item.value == "graphicprocessor")
						{
							entriesGraphConfigByGprocessor = item as XMLElement;
							LoadEntries(entriesGraphConfigByGprocessor, _settingsGraphConfigByGraphicProc);
						}
					}
				}

                // A match on the device or the processor takes priority over the automatic level.
                QualityConfig? qualityConfig = GetGraphicConfig();
                if (qualityConfig.HasValue && qualityConfig.HasValue)
                {
                    ValbezoDebug.Log("[QualityConfig] Setting quality from config file. Config: " + qualityConfig);

                    SetConfig(qualityConfig.Value);
                }
                else
                {
                    LoadlLevelScores();

                    int qualityLevelAuto = ComputeQualityConfigAuto();
                    
                    ValbezoDebug.Log("[QualityConfig] Setting quality from auto level. Level: " + qualityLevelAuto);

                    // The automatic level is used as a position in the enum's value list, so a
                    // level of 2 picks the third declared QualityConfig.
                    SetConfig((QualityConfig)(int)System.Enum.GetValues(typeof(QualityConfig)).GetValue(qualityLevelAuto));
                }
			}
			else
			{
				ValbezoDebug.LogError("[QualityConfig] Could not load graph config.");					
			}	
			
			sw.Stop();
			
			ValbezoDebug.Log("[QualityConfig] Initialization load time: "+sw.ElapsedMilliseconds);
		}

        /// <summary>
        /// Starts from a base of 2 and moves at most one step: down to 1 for a single-core CPU, or
        /// up to 3 when there is more than one core, at least 255 MB of video memory and a screen
        /// area above 921600 pixels; the two Metro player platforms always get 5. Example: four
        /// cores, 512 MB and a 1920x1080 screen give 2073600 &gt; 921600, so the result is 3.
        /// </summary>
        private int ComputeQualityConfigAuto()
        {
            int shaderLevel = SystemInfo.graphicsShaderLevel;
            int fillrate = SystemInfo.graphicsPixelFillrate;
            int graphicsMemorySize = SystemInfo.graphicsMemorySize;
            int processorCount = SystemInfo.processorCount;
            ValbezoDebug.Log("[QualityConfig] shaderLevel="+ shaderLevel  +", fillrate="+fillrate +", vram="+ graphicsMemorySize +", cpus="+ processorCount);

            if (Application.platform == RuntimePlatform.MetroPlayerX86 || Application.platform == RuntimePlatform.MetroPlayerX64)
                return 5;

            // initial base level
            int qualityLevel = 2;

            int width = Screen.width;
            int height = Screen.height;
            float biggestSide = Mathf.Max(width, height);
            float smallestSide = Mathf.Min(width, height);

            // cpu check (no multi core ?)
            if (processorCount == 1)
                qualityLevel--;
            // usual value for a high graphic card
            else if (graphicsMemorySize >= 255) // 256
            {
                // it's capable. hight resolution ?
                if (biggestSide * smallestSide > 921600) // if strictly more than 1280x720
                    qualityLevel++;
            }

            return qualityLevel;
        }

		/// <summary>
		/// The device model is tried first and wins over the processor name; the method returns
		/// null when neither map has a matching key. The processor name is trimmed before lookup,
		/// but the model is used exactly as reported.
		/// </summary>
		private QualityConfig? GetGraphicConfig()
		{
			QualityConfig? graphConfig = null;
			
			String currentDevice = SystemInfo.deviceModel;
			String currentGraphicProc = SystemInfo.graphicsDeviceName;
			currentGraphicProc = currentGraphicProc.Trim();

            QualityConfig config;
            bool isAConfigByDevice = _settingsGraphConfigByDevice.TryGetValue(currentDevice, out config);
            if (! isAConfigByDevice)
            {
                // try for a specific Graphics Processor
                isAConfigByDevice = _settingsGraphConfigByGraphicProc.TryGetValue(currentGraphicProc, out config);
            }
            if(isAConfigByDevice)
            {
                graphConfig = config;

            }

			ValbezoDebug.Log("[QualityConfig] Model: "+currentDevice+", GPU: "+currentGraphicProc+", Config: "+graphConfig);
			
			return graphConfig;
		}

		/// <summary>
		/// Reads each entry element's key attribute and its first text child, then maps the text
		/// plus the suffix Config to the enum value with that name; for example, the text UltraHigh
		/// maps the key to UltraHighConfig. The text is compared without trimming, text that names
		/// no enum value is dropped silently, and when a key is already present the first value is
		/// kept and a warning is logged.
		/// </summary>
		private void LoadEntries(XMLElement xmlEntries, Dictionary<string, QualityConfig> dict)
		{	
            if (xmlEntries == null)
            {
                Debug.LogError("[GraphConfig] Unable to find the \"Settings\" tag in the buildConfigSettings xml file!");
                return;
            }
			foreach (IXMLNode iXmlEntry in xmlEntries.Children)
            {
				// Children not named entry are skipped before the type check, so only nodes named
				// entry can trigger the warning below.
				if( ! iXmlEntry.value.Equals("entry"))
				{
					continue;
				}
				
				if(iXmlEntry.type != XMLNodeType.ELEMENT)
				{
					Debug.LogWarning("[GraphConfig] Unexpected NodeType for Entry : "+iXmlEntry.type);
					continue;
				}
				
				 
				String keyEntry = null;
				String valueEntry = null;
				
				// Only the first attribute named key is used.
				foreach (XMLAttribute attribute in iXmlEntry.Attributes)
				{
					if (attribute.name.Equals("key"))
					{
						keyEntry = attribute.value;
						break;
					}	
				}
				
				foreach (IXMLNode iXMLNode in iXmlEntry.Children)
				{
					if (iXMLNode.type == XMLNodeType.CHARDATA)
					{
                        valueEntry = iXMLNode.value;
                        break;
                    }
                }
					
				if (keyEntry == null)
				{
					Debug.LogWarning("[GraphConfig] Unable to retrieve the name attribute of an entry.");
				}
				else if (valueEntry == null)
				{
					Debug.LogWarning("[GraphConfig] Unable to retrieve the configuration for device "+keyEntry );
				}
				else if (! dict.ContainsKey(keyEntry) )
                {
                        foreach (QualityConfig c in System.Enum.GetValues(typeof(QualityConfig)))
                        {
                            if (c.ToString().Equals(valueEntry + "Config"))
                            {
                                dict.Add(keyEntry, c);
                                break;
                            }
                        }
				}
				else
				{
					Debug.LogWarning("[GraphConfig] There is already a settings entry with the name \"" + keyEntry + "\" and value \"" + dict [keyEntry] + "\". Replacing the value by \"" + valueEntry + "\".");
				}
			}	
			
		}
		
	}
	
}
