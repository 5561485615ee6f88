/*
 * Reads a player's Odnoklassniki profile through the plug-in. The picture is not fetched (null);
 * without the plug-in the name is empty.
 */
using System;
using UnityEngine;

namespace Valbezo
{
	public class OdnoklassnikiProfileDetailsHelper
	{
		private AndroidJavaObject _javaInstance;

		public OdnoklassnikiProfileDetailsHelper(AndroidJavaObject javaInstance)
		{
			_javaInstance = javaInstance;
		}

		/// <summary>
		/// Answers (name, user id, picture).
		/// </summary>
		public void GetProfileNameAndPicture(string userId, Action<string, string, Texture2D> callback)
		{
			string profileName = _javaInstance != null ? _javaInstance.Call<string>("getProfileName", userId) : null;
			if (callback != null)
			{
				callback(profileName ?? string.Empty, userId, null);
			}
		}
	}
}
