// Stand-in for UnityEngine's AndroidJavaObject/AndroidJavaClass: no Android device here, so each call is logged and returns the default.
using System;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		readonly string _className;

		public AndroidJavaObject(string className, params object[] args) : this(className) { Trace("new", args); }
		protected AndroidJavaObject(string className) { _className = className; }

		public void Call(string methodName, params object[] args) { Trace(methodName, args); }
		public virtual T Call<T>(string methodName, params object[] args) { Trace(methodName, args); return default(T); }
		public void CallStatic(string methodName, params object[] args) { Trace(methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { Trace(methodName, args); return default(T); }
		/// <summary>
		/// Does nothing here. Unity's Dispose releases the object's Java reference.
		/// </summary>
		public void Dispose() { }

		void Trace(string method, object[] args)
		{
			Debug.Log("[AndroidJava] " + _className + "." + method + "(" + string.Join(", ", (args ?? new object[0]).Select(a => a ?? "null")) + ") (no Android device)");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
