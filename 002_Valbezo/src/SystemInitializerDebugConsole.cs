/*
 * Start-up step that initializes the debug console system and, if that system is enabled and a
 * console prefab is assigned, instantiates the console before finishing; a missing prefab is
 * skipped without a message.
 */
using UnityEngine;
using Valbezo;

public class SystemInitializerDebugConsole : SystemInitializer {
	
	[SerializeField]
	private DebugConsole _debugConsole = null;
	
	public override string Name{
		get{
			return "DebugConsole";
		}
	}
	protected override void OnInit( System.Action finishCallback )
	{
		Valbezo.DebugConsoleSystem.Instance.Initialize( delegate() {
			
			if(Valbezo.DebugConsoleSystem.Instance.IsEnable)
			{
				if(_debugConsole != null)
				{
					Valbezo.DebugConsoleSystem.Instance.InstantiateDebugConsole(_debugConsole);
				}
			}
			
			finishCallback.Invoke();
		});
	
	}
}
