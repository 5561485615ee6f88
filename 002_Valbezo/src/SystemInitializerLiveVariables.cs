/*
 * Start-up step that initializes the live variables system, or finishes at once when the build
 * variable marks it as disabled.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerLiveVariables : SystemInitializer {
	public override string Name{
		get{
			return "LiveVariables";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
        if(BuildConfigVariables.Instance.GetVariableAsBool("valbezo.livevariables.disabled") == true)
        {
            finishCallback.Invoke();
            return;
        }

			LiveVariablesSystem.Instance.Initialize(finishCallback);
	}
}
