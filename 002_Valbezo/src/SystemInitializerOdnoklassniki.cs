/*
 * Start-up step that initializes its social system only when that system reports itself enabled
 * and the build variable does not disable it; otherwise it finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerOdnoklassniki : SystemInitializer {
	
	public override string Name{
		get{
			return "Odnoklassniki";
		}
	}
	
	protected override void OnInit( System.Action finishCallback )
	{
		if( !OdnoklassnikiSystem.Instance.IsEnabled || BuildConfigVariables.Instance.GetVariableAsBool("valbezo.odnoklassniki.disableinit") )
		{
			finishCallback.Invoke();
		}
		else
		{
			OdnoklassnikiSystem.Instance.Initialize(finishCallback);
		}
	}
}
