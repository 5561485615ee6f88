/*
 * The FabZat store, an Android plug-in (com.valbezo.fabzat). Without the plug-in (any other
 * platform) the feature is off: Initialize and ShowStore only log and call back.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class FabZat
	{
		private static FabZat _instance;

		private AndroidJavaObject _javaInstance;

		public static FabZat Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FabZat();
				}
				return _instance;
			}
		}

		private FabZat()
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance("com.valbezo.fabzat.FabZatPlugin", "com.valbezo.fabzat");
		}

		public bool IsEnable
		{
			get { return _javaInstance != null; }
		}

		public void Initialize(Action callback)
		{
			if (IsEnable)
			{
				_javaInstance.Call("initialize");
			}
			else
			{
				ValbezoDebug.Log("[FabZat] Not available on this platform.");
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void ShowStore(string playerName, Action callback)
		{
			if (IsEnable)
			{
				_javaInstance.Call("showStore", playerName);
			}
			else
			{
				ValbezoDebug.Log("[FabZat] Not available on this platform: no store for " + playerName);
			}

			if (callback != null)
			{
				callback();
			}
		}
	}
}
