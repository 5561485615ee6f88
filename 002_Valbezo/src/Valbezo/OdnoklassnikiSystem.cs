/*
 * Sign-in to the Odnoklassniki social network, an Android plug-in (com.valbezo.odnoklassniki).
 * Without the plug-in (any other platform) the feature is off: IsEnabled and IsLoggedIn are false,
 * Login answers "not logged in" and Initialize calls back at once.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	/// <summary>
	/// Wraps the plug-in's Java object, which is fetched once when the singleton is first read.
	/// Every call first checks IsEnabled, which means that object is present. Login reports its
	/// result to the callback first, then to loginCompletedEvent. Logout calls the plug-in and
	/// raises loggedOutEvent only when a session is open. The profile helper is given the same
	/// object, even when it is null.
	/// </summary>
	public class OdnoklassnikiSystem
	{
		private static OdnoklassnikiSystem _instance;

		private AndroidJavaObject _javaInstance;
		private OdnoklassnikiProfileDetailsHelper _profileDetailsHelper;

		public event Action<bool> loginCompletedEvent;
		public event Action loggedOutEvent;

		public static OdnoklassnikiSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new OdnoklassnikiSystem();
				}
				return _instance;
			}
		}

		private OdnoklassnikiSystem()
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance("com.valbezo.odnoklassniki.OdnoklassnikiPlugin", "com.valbezo.odnoklassniki");
			_profileDetailsHelper = new OdnoklassnikiProfileDetailsHelper(_javaInstance);
		}

		public bool IsEnabled
		{
			get { return _javaInstance != null; }
		}

		public bool IsLoggedIn
		{
			// The && stops the Java call from running on a null object when the plug-in is
			// missing.
			get { return IsEnabled && _javaInstance.Call<bool>("isLoggedIn"); }
		}

		public OdnoklassnikiProfileDetailsHelper ProfileDetailsHelper
		{
			get { return _profileDetailsHelper; }
		}

		public void Initialize(Action callback)
		{
			if (IsEnabled)
			{
				_javaInstance.Call("initialize");
			}
			else
			{
				ValbezoDebug.Log("[OdnoklassnikiSystem] Not available on this platform.");
			}

			if (callback != null)
			{
				callback();
			}
		}

		public void Login(Action<bool> callback)
		{
			// A failed or unavailable login is still reported: the callback and the event both
			// receive false.
			bool loggedIn = IsEnabled && _javaInstance.Call<bool>("login");
			ValbezoDebug.Log("[OdnoklassnikiSystem] Login " + (loggedIn ? "succeeded" : "failed"));

			if (callback != null)
			{
				callback(loggedIn);
			}
			if (loginCompletedEvent != null)
			{
				loginCompletedEvent(loggedIn);
			}
		}

		public void Logout()
		{
			// Logging out while signed out, or without the plug-in, does nothing and raises no
			// event.
			if (!IsLoggedIn)
			{
				ValbezoDebug.Log("[OdnoklassnikiSystem] Logout: not logged in.");
				return;
			}

			_javaInstance.Call("logout");
			if (loggedOutEvent != null)
			{
				loggedOutEvent();
			}
		}
	}
}
