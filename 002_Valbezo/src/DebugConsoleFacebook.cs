/*
 * Debug console handlers for the Facebook integration. Each public method reads a sub-command from
 * args[0], calls the FacebookSystem singleton or one of its helpers, and logs results through
 * ValbezoDebug. Graph, app-request and feed calls report through callbacks, so their output
 * reaches the log only when those callbacks run. Unknown sub-command names do nothing.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Valbezo;

public class DebugConsoleFacebook: MonoBehaviour
{
	public static string screenshotFilename = "facebookScreenshot.png";

	#region FacebookSession
	/// <summary>
	/// Logs the result and its runtime type, then logs each entry when the type is exactly
	/// Dictionary&lt;string, object&gt;. The GetType equality check means derived dictionary types
	/// are not expanded. A non-null error is logged last; result must not be null, because ToString
	/// is called on it first.
	/// </summary>
	private void completionHandler(string error, object result) 
	{
		ValbezoDebug.Log("RESULT = " + result.ToString());
		
		ValbezoDebug.Log("RESULTTYPE = " + result.GetType());
		
		if (result.GetType() == typeof(Dictionary<string, object>))
		{
			foreach(KeyValuePair<string, object> kp in (Dictionary<string, object>) result)
			{
				ValbezoDebug.Log(kp.Key + " = " + kp.Value.ToString());
			}
		}
		
		if (error != null) 
		{
			ValbezoDebug.LogError(error);
		}
	}

	public void FacebookInit(object[] args)
	{
		// Nothing to do.
	}

	/// <summary>
	/// Login passes an empty string and a null callback, so its outcome is not logged here.
	/// AccessToken logs only whether a token exists and its length, never the token text.
	/// </summary>
	public void FacebookSession(object[] args)
	{		
		string name = args[0].ToString();
		
		if (name == "Login")
		{
			FacebookSystem.Instance.Login(string.Empty, null);
		}
		else if (name == "Logout")
		{
			FacebookSystem.Instance.Logout();
		}
		else if (name == "IsLoggedIn")
		{
			bool isLoggedInAuth = FacebookSystem.Instance.IsLoggedIn;
			
			ValbezoDebug.Log("Is session valid?: " + isLoggedInAuth);
		}
		else if (name == "AccessToken")
		{
			string token = FacebookSystem.Instance.AccessToken;
			
			ValbezoDebug.Log("session token: " + (string.IsNullOrEmpty(token) ? "<none>" : "<present, length " + token.Length + ">"));
		}
	}
	#endregion

	#region FacebookGraphRequest
	/// <summary>
	/// Page ids sent with RequestLikes and then checked one by one with IsLiked after a successful
	/// request.
	/// </summary>
	private readonly string[] _likes =
	{
		"152415054821136",//the internet
		"141889963483",	  //wired
		"81174647292",    //NYTimes
		"35547436135"	  //techcrunch
	};


	/// <summary>
	/// The two checks are separate ifs, but name can equal only one of the strings, so at most one
	/// request starts. Me issues a GET on "me" with no parameters and logs the raw text and error.
	/// </summary>
	public void FacebookGraphRequest(object[] args)
	{
		string name = args[0].ToString();
		
		if (name == "Me")
        {
			FacebookSystem.Instance.API("me", ValbezoHttpMethod.GET, null, (result) =>
             {
				 ValbezoDebug.Log("[DebugConsoleFacebook] Me: result.Text=" + result.Text + ", result.Error=" + result.Error);
			 });
		}

		if (name == "Likes")
		{
			FacebookSystem.Instance.LikesHelper.RequestLikes((success) =>
             {
				 if (success)
	 			 {
	 			 	foreach (string likeID in _likes)
					{
						ValbezoDebug.Log(likeID + " : " + FacebookSystem.Instance.LikesHelper.IsLiked(likeID));
	 			 	}
				 }
				 else
					ValbezoDebug.LogError("Request likes failed.");
			 }, _likes);
		}
	}
	#endregion

	#region FacebookAppRequest
	/// <summary>
	/// Show opens the request dialog with a fixed message, title and data and the "all" filter, and
	/// reports to OnAppRequestResult. Check logs the id, sender name and data of each request
	/// returned.
	/// </summary>
	public void FacebookAppRequest(object[] args)
	{		
		string name = args[0].ToString();
		
		if (name == "Show")
		{
			FacebookSystem.Instance.AppRequestHelper.ShowAppRequestDialog("Debug AppRequest Message",
			                                                              null,
			                                                              Valbezo.FacebookAppRequest.FacebookAppRequestFilter.all,
			                                                              null, null,
			                                                              "myFakeData",
			                                                              "Debug AppRequest Title",
			                                                              OnAppRequestResult);
		}
		else if (name == "Check")
		{
			FacebookSystem.Instance.AppRequestHelper.CheckAppRequest((requests) => 
			{
				foreach (Valbezo.FacebookAppRequest.AppRequestData request in requests)
				{
					ValbezoDebug.Log("[Facebook] AppRequests: id=" + request.id + ", from=" + request.fromName + ", data=" + request.data);
				}
			});
		}
	}
	#endregion

	#region FacebookWebDialogFeed
	/// <summary>
	/// Posts a fixed link and ignores args. The callback checks Error and Text separately, so both
	/// may be logged for one response.
	/// </summary>
	public void FacebookFeed(object[] args)
	{
		ValbezoDebug.Log("[DebugConsoleFacebook] FacebookWebDialogFeed");

		FacebookSystem.Instance.Feed(string.Empty,
		                             "http://www.sample-studio.example/",
		                             "Sample Studio",
		                             "Web Site",
		                             "Web Site of Sample Studio",
		                             "http://www.sample-studio.example/images/logo.jpg",
		                             string.Empty, string.Empty, string.Empty, string.Empty,
		                             null,
		                             (result) => 
		{
			if (result.Error != null)
				ValbezoDebug.Log("PostMessageWithALinkToAnImage Error = " + result.Error.ToString());
			if (result.Text != null)
				ValbezoDebug.Log("PostMessageWithALinkToAnImage Response = " + result.Text.ToString());
		});
	}

	/// <summary>
	/// userIds may be null, so ids are listed only when a list is present; success is logged either
	/// way.
	/// </summary>
	void OnAppRequestResult(bool success, List<string> userIds)
	{
		ValbezoDebug.Log("[DebugConsoleFacebook] App Request result=" + success);
		if (userIds != null)
		{
			foreach (string id in userIds)
			{
				ValbezoDebug.Log("[DebugConsoleFacebook] Found: " + id);
			}
		}
	}

	#endregion
	
	#region ScreenshotPost
	IEnumerator WebScreenShot()
	{
		return null;
	}
	#endregion

}
