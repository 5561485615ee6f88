/*
 * Start-up step that passes its finish callback straight to the initialization of the platform
 * bridge.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerPlatformBridge : SystemInitializer {
	public override string Name{
		get{
			return "PlatformBridge";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.PlatformBridge.Instance.Initialize( finishCallback );
	}
}
