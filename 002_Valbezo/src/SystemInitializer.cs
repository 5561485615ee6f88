/*
 * Base for one start-up step: InitSystem runs OnInit only when the serialized priority is zero or
 * more; otherwise it logs an error and never calls the callback.
 */
using UnityEngine;

public abstract class SystemInitializer : MonoBehaviour {

	[SerializeField]
	private int _priority = -1;
	public int Priority {
		get{
			return _priority;
		}
	}
	public void InitSystem( System.Action finishCallback )
	{
		if( Priority < 0 )
		{
			Debug.LogError("[SystemInitializer] " + Name + " : Undefined priority !"); 
		}
		else
		{
			OnInit( finishCallback );
		}
	}
	protected abstract void OnInit( System.Action finishCallback );
	public abstract string Name{ get; }
}
