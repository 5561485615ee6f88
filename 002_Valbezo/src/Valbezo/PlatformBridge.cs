/*
 * The game's view of the platform it runs on: the build configuration (through
 * BuildConfigVariables), which native plug-ins are usable, which game controllers are plugged and
 * where an external graphics quality file is. Plug-ins are Android libraries: one is enabled only
 * when the build lists it in valbezo.plugins and the game runs on an Android device.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class PlatformBridge
	{
		private const string PLUGINS_VARIABLE = "valbezo.plugins";
		private const string QUALITY_CONFIG_PATH_VARIABLE = "valbezo.quality.configpath";

		private static PlatformBridge _instance;

		public static PlatformBridge Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PlatformBridge();
				}
				return _instance;
			}
		}

		public string QualityConfigPath
		{
			get { return GetBuildConfigVariable(QUALITY_CONFIG_PATH_VARIABLE); }
		}

		public void Initialize(Action callback)
		{
			ValbezoDebug.Log("[PlatformBridge] Initialized on " + Application.platform + ", plug-ins listed by the build: " + (GetBuildConfigVariable(PLUGINS_VARIABLE) ?? "none"));

			if (callback != null)
			{
				callback();
			}
		}

		public bool ContainsBuildConfigVariable(string name)
		{
			return BuildConfigVariables.Instance.ContainsVariable(name);
		}

		public string GetBuildConfigVariable(string name)
		{
			return BuildConfigVariables.Instance.GetVariable(name);
		}

		public bool IsPluginEnabled(string pluginName)
		{
			string plugins = GetBuildConfigVariable(PLUGINS_VARIABLE);
			if (Application.platform != RuntimePlatform.Android || plugins == null)
			{
				return false;
			}

			foreach (string plugin in plugins.Split(','))
			{
				if (plugin.Trim() == pluginName)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The Java object of a plug-in (its class's static instance()) on an Android device, when the
		/// build lists pluginName (or no name is given); else null.
		/// </summary>
		public AndroidJavaObject GetPluginInstance(string javaClass, string pluginName = null)
		{
			if (Application.platform != RuntimePlatform.Android || (pluginName != null && !IsPluginEnabled(pluginName)))
			{
				return null;
			}
			using (AndroidJavaClass pluginClass = new AndroidJavaClass(javaClass))
			{
				return pluginClass.CallStatic<AndroidJavaObject>("instance");
			}
		}

		/// <summary>
		/// True when a plugged game controller's name contains the given name (e.g. "360").
		/// </summary>
		public bool IsInputEnabled(string inputName)
		{
			foreach (string joystickName in Input.GetJoystickNames())
			{
				if (joystickName != null && joystickName.IndexOf(inputName, StringComparison.OrdinalIgnoreCase) >= 0)
				{
					return true;
				}
			}
			return false;
		}
	}
}
