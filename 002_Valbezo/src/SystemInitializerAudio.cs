/*
 * Start-up step that loads the saved audio volumes through SystemAudio, which then calls the
 * finish callback.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerAudio : SystemInitializer {
	public override string Name{
		get{
			return "Audio";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.SystemAudio.Initialize( finishCallback );
	}
}
