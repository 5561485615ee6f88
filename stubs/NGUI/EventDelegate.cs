// Stand-in for NGUI's EventDelegate (a callback kept in a list, run by Execute, dropped after one run when oneShot).
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	public bool oneShot = false;
	/// <summary>
	/// Only a raw callback is held in this stub, while NGUI's EventDelegate can also name a target
	/// object and a method, with parameters.
	/// </summary>
	Callback mCallback;

	public EventDelegate () { }
	public EventDelegate (Callback call) { mCallback = call; }

	public bool isValid { get { return mCallback != null; } }

	public bool Execute ()
	{
		if (mCallback == null) return false;
		mCallback();
		return true;
	}

	bool Holds (Callback call) { return mCallback != null && mCallback.Equals(call); }

	public static void Execute (List<EventDelegate> list)
	{
		if (list == null) return;
		for (int i = 0; i < list.Count; )
		{
			EventDelegate del = list[i];
			if (del != null)
			{
				del.Execute();
				if (i >= list.Count) break;
				if (list[i] != del) continue;
				if (del.oneShot) { list.RemoveAt(i); continue; }
			}
			++i;
		}
	}

	public static void Set (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return;
		list.Clear();
		list.Add(new EventDelegate(callback));
	}

	public static EventDelegate Add (List<EventDelegate> list, Callback callback) { return Add(list, callback, false); }

	public static EventDelegate Add (List<EventDelegate> list, Callback callback, bool oneShot)
	{
		if (list == null) return null;
		foreach (EventDelegate del in list) if (del != null && del.Holds(callback)) return del;
		EventDelegate ed = new EventDelegate(callback);
		ed.oneShot = oneShot;
		list.Add(ed);
		return ed;
	}

	public static void Add (List<EventDelegate> list, EventDelegate ev, bool oneShot)
	{
		if (list == null || ev == null) return;
		foreach (EventDelegate del in list) if (del == ev || (del != null && del.Holds(ev.mCallback))) return;
		ev.oneShot = oneShot;
		list.Add(ev);
	}

	public static bool Remove (List<EventDelegate> list, Callback callback)
	{
		if (list == null) return false;
		int i = list.FindIndex(d => d != null && d.Holds(callback));
		if (i < 0) return false;
		list.RemoveAt(i);
		return true;
	}
}
