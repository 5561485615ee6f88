/*
 * Start-up step that initializes the Facebook system with the app id from the build variables, or
 * finishes at once when the disable variable is exactly the string true.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerFacebook : SystemInitializer {
	public override string Name{
		get{
			return "Facebook";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		//Bypass initialization if disabled in buildconfig
		if(BuildConfigVariables.Instance.GetVariable("valbezo.facebook.disableinit") == "true")
		{
			finishCallback.Invoke();
		}
		else
		{
			string appId = BuildConfigVariables.Instance.GetVariable("valbezo.facebook.appid");
			FacebookSystem.Instance.Initialize(appId, finishCallback );
		}
	}
}
