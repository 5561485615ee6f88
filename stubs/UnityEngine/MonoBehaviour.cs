// Stand-in for UnityEngine's MonoBehaviour: coroutines and delayed calls (engine not available here).
using System.Collections;

namespace UnityEngine
{
	/// <summary>
	/// Unity's MonoBehaviour also has the static print method and the useGUILayout property, which
	/// this stub lacks.
	/// </summary>
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine(string methodName, object value)
		{
			object r = Engine.Invoke(this, methodName, value, out bool found);
			if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
			return r is IEnumerator e ? Coroutines.Start(this, e, methodName) : null;
		}
		public void StopCoroutine(string methodName) { Coroutines.Stop(this, co => co._method == methodName); }
		public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, co => co._routine == routine); }
		public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, co => co == routine); }
		public void StopAllCoroutines() { Coroutines.Stop(this, co => true); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0f); }
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine._invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate, frame = Time.frameCount });
		}
		public void CancelInvoke() { Engine._invokes.RemoveAll(i => ReferenceEquals(i.owner, this)); }
		public void CancelInvoke(string methodName) { Engine._invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
		public bool IsInvoking() { return Engine._invokes.Exists(i => ReferenceEquals(i.owner, this)); }
		public bool IsInvoking(string methodName) { return Engine._invokes.Exists(i => ReferenceEquals(i.owner, this) && i.method == methodName); }
	}
}
