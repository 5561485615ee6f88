/*
 * Start-up step that hands its finish callback to the initialization of the remote user settings
 * system.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerDistantSave : SystemInitializer {
	
	public override string Name{
		get{
			return "DistantSave";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.DistantUserSettingsSystem.Instance.Initialize( finishCallback );
	}
}
