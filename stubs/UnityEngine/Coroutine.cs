// Stand-in for UnityEngine's coroutines and yield instructions (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;
		public WaitForSeconds(float seconds) { _seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal bool _done;
		public bool isDone { get { return _done; } }
		/// <summary>
		/// Progress is only 0 or 1 here; Unity reports fractions while the operation runs.
		/// </summary>
		public float progress { get { return _done ? 1f : 0f; } }
	}

	// Fetches at once: file:// URLs and plain paths are read; there is no network here.
	public sealed class WWW : IDisposable
	{
		public WWW(string url)
		{
			this.url = url;
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			try
			{
				if (url.Contains("://") && !url.StartsWith("file://")) throw new IOException("no network");
				bytes = File.ReadAllBytes(path);
				text = new StreamReader(new MemoryStream(bytes), true).ReadToEnd();
			}
			catch (Exception e) { error = e.Message; bytes = new byte[0]; text = ""; }
		}
		public string url { get; private set; }
		public bool isDone { get { return true; } }
		public float progress { get { return 1f; } }
		public string text { get; private set; }
		public byte[] bytes { get; private set; }
		public string error { get; private set; }
		public void Dispose() { }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _method;
		internal object _wait;
		internal float _resumeAt;
		internal int _yieldFrame;
		internal bool _done, _stopped;
	}

	internal static class Coroutines
	{
		internal static readonly List<Coroutine> _running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { _owner = owner, _routine = routine, _method = method };
			_running.Add(co);
			Step(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, Predicate<Coroutine> which)
		{
			foreach (Coroutine co in _running) if (ReferenceEquals(co._owner, owner) && which(co)) co._stopped = true;
		}

		static void Step(Coroutine co)
		{
			bool more;
			try { more = co._routine.MoveNext(); }
			catch (Exception e) { Debug.LogException(e); more = false; }
			if (!more || co._stopped)
			{
				co._done = !co._stopped;
				co._stopped = true;
				// What waited for this one goes on at once.
				if (co._done) foreach (Coroutine waiter in _running.ToArray()) if (!waiter._stopped && waiter._wait == co) Step(waiter);
				return;
			}
			object w = co._routine.Current;
			co._yieldFrame = Time.frameCount;
			if (w is IEnumerator nested) w = Start(co._owner, nested, null);
			if (w is WaitForSeconds s) co._resumeAt = Time.time + s._seconds;
			co._wait = w;
		}

		// Resumes what is due: endOfFrame selects WaitForEndOfFrame waiters, otherwise all the others.
		internal static void Run(bool endOfFrame)
		{
			foreach (Coroutine co in _running.ToArray())
			{
				if (co._stopped) continue;
				if (Object.IsNull(co._owner) || !co._owner.gameObject.activeInHierarchy) { co._stopped = true; continue; }
				object w = co._wait;
				bool ready;
				// WaitForFixedUpdate takes the last case and resumes on the next frame; Unity
				// resumes it after the next FixedUpdate.
				if (w is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame) ready = false;
				else if (w is Coroutine c) ready = c._done;
				else if (w is AsyncOperation op) ready = op.isDone;
				else if (w is WaitForSeconds) ready = Time.frameCount > co._yieldFrame && Time.time >= co._resumeAt;
				else ready = Time.frameCount > co._yieldFrame;
				if (ready) Step(co);
			}
			_running.RemoveAll(co => co._stopped);
		}
	}
}
