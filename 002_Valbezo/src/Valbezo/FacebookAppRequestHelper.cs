/*
 * Sends and reads Facebook app requests. Facebook sign-in is not available here: the dialog cannot
 * be shown (answered false, nobody invited) and there is no received request.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class FacebookAppRequestHelper
	{
		/// <summary>
		/// Answers (sent, ids of the invited users).
		/// </summary>
		public void ShowAppRequestDialog(string message, string[] to, FacebookAppRequest.FacebookAppRequestFilter filter, string[] excludeIds, int? maxRecipients, string data, string title, Action<bool, List<string>> callback)
		{
			ValbezoDebug.Log("[FacebookSystem] No session: app request \"" + title + "\" not sent.");
			if (callback != null)
			{
				callback(false, new List<string>());
			}
		}

		public void CheckAppRequest(Action<IEnumerable<FacebookAppRequest.AppRequestData>> callback)
		{
			ValbezoDebug.Log("[FacebookSystem] No session: no app request received.");
			if (callback != null)
			{
				callback(new List<FacebookAppRequest.AppRequestData>());
			}
		}
	}
}
