/*
 * Android push-notification driver over the Google Cloud Messaging Java plugin. Off Android there
 * is no plugin: registration then answers false (push off), as the other plug-in facades do.
 */
using UnityEngine;

namespace Valbezo
{
	public class GoogleCloudMessaging : PushNotificationDriver
	{
		private AndroidJavaObject _javaInstance = null;

		public GoogleCloudMessaging()
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance("com.valbezo.pushnotification.GoogleCloudMessagingPlugin");
		}

		/// <summary>
		/// Registers the device for push notifications (or not, when register is false).
		/// </summary>
		public bool Initialize(bool register)
		{
			if (_javaInstance != null)
			{
				ValbezoDebug.Log("[GoogleCloudMessaging] JNI call initialize register=" + register);
				return _javaInstance.Call<bool>("initialize", register);
			}
			return false;
		}

		public void EnableNotification(bool enable)
		{
			if (_javaInstance != null)
			{
				ValbezoDebug.Log("[GoogleCloudMessaging] JNI call enableNotification " + enable);
				_javaInstance.Call("enableNotification", enable);
			}
		}

		public bool CanToggleNotifications
		{
			get { return BuildConfigVariables.Instance.GetVariableAsBool("com.valbezo.pushnotification"); }
		}
	}
}
