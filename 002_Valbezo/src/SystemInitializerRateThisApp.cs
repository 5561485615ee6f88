/*
 * Start-up step that only checks that the rate-this-app instance exists, logs an error if it does
 * not, and always finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerRateThisApp : SystemInitializer {
	
	public override string Name{
		get{
			return "RateThisApp";
		}
	}
	
	protected override void OnInit( System.Action finishCallback )
	{
		if(Valbezo.RateThisApp.Instance == null)
			ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.RateThisApp.Instance is null on this platform... This should not happen.");
		
		finishCallback.Invoke();
	
	}
}
