/*
 * Start-up step that initializes its system only when that system reports itself enabled, and
 * otherwise finishes at once.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerQuavilorCarnival : SystemInitializer {
	public override string Name{
		get{
			return "QuavilorCarnival";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		if(! QuavilorCarnivalSystem.Instance.IsEnabled)
		{
			finishCallback.Invoke();
			return;
		}
		
		QuavilorCarnivalSystem.Instance.Initialize(finishCallback);
        
    }
}
