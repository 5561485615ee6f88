/*
 * Start-up step that passes its finish callback straight to the initialization of
 * GooglePlusSystem.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerGooglePlus : SystemInitializer {
	
	public override string Name{
		get{
			return "GooglePlus";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.GooglePlusSystem.Instance.Initialize( finishCallback );
	}
}
