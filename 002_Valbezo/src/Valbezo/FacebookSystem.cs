/*
 * Facebook: sign-in, profile, likes, app requests, graph requests and feed posts. The Facebook
 * SDK is not part of this build, so there is never a session: IsEnabled and IsLoggedIn are false,
 * Login answers "not logged in", and graph and feed requests answer with an error.
 */
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class FacebookSystem
	{
		private const string NO_SESSION_ERROR = "Facebook is not available on this platform";

		private static FacebookSystem _instance;

		private FacebookProfileDetailsHelper _profileDetailsHelper = new FacebookProfileDetailsHelper();
		private FacebookLikesHelper _likesHelper = new FacebookLikesHelper();
		private FacebookAppRequestHelper _appRequestHelper = new FacebookAppRequestHelper();

		public event Action<bool> loginCompletedEvent;
		public event Action loggedOutEvent;

		public static FacebookSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new FacebookSystem();
				}
				return _instance;
			}
		}

		private FacebookSystem()
		{
		}

		public bool IsEnabled
		{
			get { return false; }
		}

		public bool IsLoggedIn
		{
			get { return false; }
		}

		public string AccessToken
		{
			get { return string.Empty; }
		}

		public FacebookProfileDetailsHelper ProfileDetailsHelper
		{
			get { return _profileDetailsHelper; }
		}

		public FacebookLikesHelper LikesHelper
		{
			get { return _likesHelper; }
		}

		public FacebookAppRequestHelper AppRequestHelper
		{
			get { return _appRequestHelper; }
		}

		public void Initialize(string appId, Action callback)
		{
			ValbezoDebug.Log("[FacebookSystem] " + NO_SESSION_ERROR + " (app id " + (string.IsNullOrEmpty(appId) ? "not set" : appId) + ").");
			if (callback != null)
			{
				callback();
			}
		}

		public void Login(string scope, Action<bool> callback)
		{
			ValbezoDebug.Log("[FacebookSystem] Login: " + NO_SESSION_ERROR);
			if (callback != null)
			{
				callback(false);
			}
			if (loginCompletedEvent != null)
			{
				loginCompletedEvent(false);
			}
		}

		public void Logout()
		{
			// Without a session there is nobody to log out, so loggedOutEvent is not raised.
			ValbezoDebug.Log("[FacebookSystem] Logout: not logged in.");
		}

		public void API(string query, ValbezoHttpMethod method, Dictionary<string, string> formData, ValbezoFacebookDelegate callback)
		{
			ValbezoDebug.Log("[FacebookSystem] " + method + " " + query + ": " + NO_SESSION_ERROR);
			AnswerError(callback);
		}

		public void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "", string linkDescription = "", string picture = "",
			string mediaSource = "", string actionName = "", string actionLink = "", string reference = "",
			Dictionary<string, string[]> properties = null, ValbezoFacebookDelegate callback = null)
		{
			ValbezoDebug.Log("[FacebookSystem] Feed \"" + linkName + "\": " + NO_SESSION_ERROR);
			AnswerError(callback);
		}

		private void AnswerError(ValbezoFacebookDelegate callback)
		{
			if (callback != null)
			{
				callback(new ValbezoFBResult(null, NO_SESSION_ERROR));
			}
		}
	}
}
