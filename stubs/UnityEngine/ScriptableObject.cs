// Stand-in for UnityEngine's ScriptableObject (engine not available here).
using System;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		/// A new instance that has received Awake and OnEnable.
		public static ScriptableObject CreateInstance(Type type)
		{
			var o = (ScriptableObject)Activator.CreateInstance(type, true);
			Engine.Call(o, "Awake");
			Engine.Call(o, "OnEnable");
			return o;
		}
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
	}
}
