/*
 * Start-up step that only checks that the analytics instance exists, logs an error if it does not,
 * and always finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerAnalytics : SystemInitializer {
	public override string Name{
		get{
			return "Analytics";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		if(Valbezo.Analytics.instance == null)
			ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.Analytics.Instance is null on this platform... This should not happen.");

		finishCallback.Invoke();
	
	}
}
