// The typed commands of the host (README): click, touch, release, key, wait, screen, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

namespace ValbezoHost
{
	/// <summary>
	/// Runs one typed command line per call. The input commands (click, touch, release and key)
	/// each end by running `Engine.Frame()`, so the next command sees what they caused; `screen`
	/// and unknown commands run no frame.
	/// </summary>
	public static class Commands
	{
		/// <summary>
		/// One engine step is fixed at a thirtieth of a second, and `Wait` advances in steps of
		/// this size.
		/// </summary>
		const float FrameTime = 1f / 30f;

		/// Runs one command line; false on quit.
		public static bool Execute(string line)
		{
			// The line splits only at the first space: "touch 10,20 30,40" gives the verb "touch"
			// and the argument "10,20 30,40", which the touch case splits again. A blank or
			// all-space line yields no words and is ignored.
			string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0)
			{
				return true;
			}
			string arg = words.Length > 1 ? words[1].Trim() : "";
			switch (words[0])
			{
				case "quit":
					return false;
				case "wait":
					// With no argument it waits one second. A number is read with the invariant
					// culture, so "0.5" means half a second whatever the machine's locale, and
					// text that is not a number throws.
					Wait(arg.Length > 0 ? float.Parse(arg, CultureInfo.InvariantCulture) : 1f);
					break;
				case "click":
					Click(arg);
					break;
				case "touch":
					// Each space-separated "x,y" pair becomes one touch point, and all points are
					// set together before the single frame runs.
					Engine.SetTouches(arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(ParsePoint).ToArray());
					Engine.Frame();
					break;
				case "release":
					Engine.ReleaseTouches();
					Engine.Frame();
					break;
				case "key":
					// Key names match `KeyCode` members ignoring case, so "escape" and "Escape"
					// press the same key; a name that is no member throws.
					Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
					Engine.Frame();
					break;
				case "screen":
					Console.Write(Screen());
					break;
				default:
					Console.WriteLine("[Host] Unknown command: " + words[0]);
					break;
			}
			return true;
		}

		public static void Wait(float seconds)
		{
			// Steps until the time is covered, so 1 second gives about 30 frames. The 0.0001
			// margin stops summed float rounding from adding one frame too many. A quit request
			// ends the loop early, and 0 or a negative value runs no frame.
			for (float t = 0f; t < seconds - 0.0001f && !Engine.QuitRequested; t += FrameTime)
			{
				Engine.Frame(FrameTime);
			}
		}

		/// Taps the object at that hierarchy path, as NGUI's camera does, then runs a frame.
		public static bool Click(string path)
		{
			GameObject go = Find(path);
			if (go == null)
			{
				Console.WriteLine("[Host] Nothing active at " + path);
				return false;
			}
			// Sends OnClick with no argument straight to the found object. When nothing active
			// matches, the caller gets false and no frame runs.
			UICamera.Notify(go, "OnClick", null);
			Engine.Frame();
			return true;
		}

		static Vector2 ParsePoint(string text)
		{
			string[] xy = text.Split(',');
			// "12.5,40" gives (12.5, 40); a text without a comma throws.
			return new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
		}

		static IEnumerable<Transform> Roots()
		{
			// Roots are all transforms without a parent; their order is the order
			// `FindObjectsOfType` returns them in.
			return ((Transform[])UnityEngine.Object.FindObjectsOfType(typeof(Transform))).Where(t => t.parent == null);
		}

		/// The active object at "Root/Child/..." .
		public static GameObject Find(string path)
		{
			// Only the first segment is split off: "UIRoot/Camera/Panel_Title" gives the root
			// "UIRoot" and the rest "Camera/Panel_Title", which `Transform.Find` resolves in one
			// call. When several roots share a name, the first whose target is active wins.
			string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
			foreach (Transform root in Roots())
			{
				if (root.name != parts[0])
				{
					continue;
				}
				Transform t = parts.Length > 1 ? root.Find(parts[1]) : root;
				if (t != null && t.gameObject.activeInHierarchy)
				{
					return t.gameObject;
				}
			}
			return null;
		}

		public static string PathOf(Transform t)
		{
			// Recurses up to the root, giving "UIRoot/Camera/Panel_Map", the same form that `Find`
			// accepts.
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		/// The active panels, in hierarchy order, with their label texts and buttons.
		public static string Screen()
		{
			StringBuilder sb = new StringBuilder();
			foreach (Transform root in Roots())
			{
				Describe(root, sb);
			}
			return sb.ToString();
		}

		static void Describe(Transform t, StringBuilder sb)
		{
			// An inactive object hides its whole subtree, so its children are never visited.
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			if (t.GetComponent<UIPanel>() != null)
			{
				sb.AppendLine("[panel] " + PathOf(t));
			}
			UILabel label = t.GetComponent<UILabel>();
			if (label != null && label.enabled && !string.IsNullOrEmpty(label.text))
			{
				// Line breaks become spaces so that each label prints as one output line.
				sb.AppendLine("  \"" + label.text.Replace("\n", " ") + "\"");
			}
			UIButton button = t.GetComponent<UIButton>();
			// A `UIButtonMessage` alone also counts as a button, but only a `UIButton` can mark it
			// "(disabled)".
			if (t.GetComponent<UIButtonMessage>() != null || button != null)
			{
				sb.AppendLine("  [button] " + PathOf(t) + (button != null && !button.isEnabled ? " (disabled)" : ""));
			}
			foreach (Transform child in t)
			{
				Describe(child, sb);
			}
		}
	}
}
