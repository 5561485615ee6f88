/*
 * The Google+ "+1" button of the title screen, an Android plug-in (com.valbezo.googleplus).
 * Without the plug-in (any other platform) there is no button: Initialize calls back at once and
 * DisplayPlus/HidePlus only log.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class GooglePlusSystem
	{
		private static GooglePlusSystem _instance;

		private AndroidJavaObject _javaInstance;

		public static GooglePlusSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new GooglePlusSystem();
				}
				return _instance;
			}
		}

		private GooglePlusSystem()
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance("com.valbezo.googleplus.GooglePlusPlugin", "com.valbezo.googleplus");
		}

		public void Initialize(Action callback)
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("initialize");
			}
			else
			{
				ValbezoDebug.Log("[GooglePlusSystem] Not available on this platform.");
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void DisplayPlus()
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("displayPlus");
			}
			else
			{
				ValbezoDebug.Log("[GooglePlusSystem] No +1 button on this platform.");
			}
		}

		public void HidePlus()
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("hidePlus");
			}
			else
			{
				ValbezoDebug.Log("[GooglePlusSystem] No +1 button to hide on this platform.");
			}
		}
	}
}
