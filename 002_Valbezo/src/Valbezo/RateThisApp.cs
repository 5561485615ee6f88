/*
 * Sends the player to the game's store page to rate it. The page address comes from the build
 * configuration (valbezo.ratethisapp.url); without one, rating is off and the rater is not offered.
 */
using UnityEngine;

namespace Valbezo
{
	public class RateThisApp
	{
		private const string STORE_URL_VARIABLE = "valbezo.ratethisapp.url";

		private static RateThisApp _instance;

		public static RateThisApp Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RateThisApp();
				}
				return _instance;
			}
		}

		private RateThisApp()
		{
		}

		public bool IsEnable()
		{
			return !string.IsNullOrEmpty(BuildConfigVariables.Instance.GetVariable(STORE_URL_VARIABLE));
		}

		public void LaunchRateThisApp()
		{
			if (!IsEnable())
			{
				ValbezoDebug.Log("[RateThisApp] No store page configured (" + STORE_URL_VARIABLE + "): nothing to open.");
				return;
			}

			string url = BuildConfigVariables.Instance.GetVariable(STORE_URL_VARIABLE);
			ValbezoDebug.Log("[RateThisApp] Opening " + url);
			Application.OpenURL(url);
		}
	}
}
