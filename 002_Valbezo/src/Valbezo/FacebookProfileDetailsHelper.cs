/*
 * Reads a Facebook profile's name and picture. Facebook sign-in is not available here, so there is
 * never a session: the name is empty and there is no picture.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class FacebookProfileDetailsHelper
	{
		/// <summary>
		/// Answers (name, user id).
		/// </summary>
		public void GetProfileName(string userId, Action<string, string> callback)
		{
			ValbezoDebug.Log("[FacebookSystem] No session: no profile name for " + userId);
			if (callback != null)
			{
				callback(string.Empty, userId);
			}
		}

		/// <summary>
		/// Answers (success, user id, picture).
		/// </summary>
		public void GetTextureFromFbId(string userId, Action<bool, string, Texture2D> callback)
		{
			ValbezoDebug.Log("[FacebookSystem] No session: no profile picture for " + userId);
			if (callback != null)
			{
				callback(false, userId, null);
			}
		}
	}
}
