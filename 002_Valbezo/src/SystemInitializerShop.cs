/*
 * Start-up step that only checks that the shop instance exists, logs an error if it does not, and
 * always finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerShop : SystemInitializer {
	
	public override string Name{
		get{
			return "Shop";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		if(Valbezo.Shop.Instance == null)
			ValbezoDebug.LogError("[SystemsInitializationStage] Valbezo.Shop.Instance is null on this platform... This should not happen.");


		finishCallback.Invoke();
	
	}
}
