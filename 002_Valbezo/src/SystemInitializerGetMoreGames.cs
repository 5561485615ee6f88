/*
 * Start-up step that only checks that two more-games instances exist, logs an error for each one
 * that is missing, and always finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerGetMoreGames : SystemInitializer {
	public override string Name{
		get{
			return "GetMoreGames";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		if(ValbezoGetMoreGames.Instance == null)
			ValbezoDebug.LogError("[SystemsInitializationStage] ValbezoGetMoreGames.Instance is null on this platform... This should not happen.");

        // This second check reads a different class from the first check, through its lowercase
        // instance field.
        if(Valbezo.GetMoreGames.instance == null)
            ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.GetMoreGames.Instance is null on this platform... This should not happen.");


		finishCallback.Invoke();
	}
}
