/*
 * PocketChange rewards, an Android plug-in (com.valbezo.pocketchange). Without the plug-in (any
 * other platform) there is never a reward: HasReward is false and the other calls only log.
 */
using UnityEngine;

namespace Valbezo
{
	public class PocketChange : PocketChangeDriver
	{
		private static PocketChange _instance;

		private AndroidJavaObject _javaInstance;

		public static PocketChange instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PocketChange();
				}
				return _instance;
			}
		}

		private PocketChange()
		{
			_javaInstance = PlatformBridge.Instance.GetPluginInstance("com.valbezo.pocketchange.PocketChangePlugin", "com.valbezo.pocketchange");
		}

		public void Initialize()
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("initialize");
			}
			else
			{
				ValbezoDebug.Log("[PocketChange] Not available on this platform.");
			}
		}

		public void OpenShop()
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("openShop");
			}
			else
			{
				ValbezoDebug.Log("[PocketChange] Not available on this platform: no shop.");
			}
		}

		public bool HasReward()
		{
			return _javaInstance != null && _javaInstance.Call<bool>("hasReward");
		}

		/// <summary>
		/// Shows the pending reward, if any (called each time the map opens).
		/// </summary>
		public void DisplayReward()
		{
			if (HasReward())
			{
				_javaInstance.Call("displayReward");
			}
		}

		public void RewardTokens(int amount = 1)
		{
			if (_javaInstance != null)
			{
				_javaInstance.Call("rewardTokens", amount);
			}
			else
			{
				ValbezoDebug.Log("[PocketChange] Not available on this platform: " + amount + " token(s) not rewarded.");
			}
		}
	}
}
