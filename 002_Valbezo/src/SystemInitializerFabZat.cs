/*
 * Start-up step that passes its finish callback straight to the system's Initialize call.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerFabZat : SystemInitializer {
	
	public override string Name{
		get{
			return "FabZat";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.FabZat.Instance.Initialize( finishCallback );
	}
}
