/*
 * The analytics events: no analytics service is reachable here, so each event is written to the
 * log with its parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace Valbezo
{
	public class Analytics
	{
		private static Analytics _instance;

		public static Analytics instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Analytics();
				}
				return _instance;
			}
		}

		private Analytics()
		{
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			string parametersText = parameters == null ? string.Empty : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).ToArray());
			ValbezoDebug.Log("[Analytics] " + eventName + " {" + parametersText + "}");
		}
	}
}
