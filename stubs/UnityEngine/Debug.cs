// Stand-in for UnityEngine's Debug: log lines on stdout (warnings and errors on stderr); nothing is drawn (engine not available here).
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.Out.WriteLine(Text(message)); }
		/// <summary>
		/// The context is ignored here; Unity uses it to highlight that object when the console
		/// entry is selected.
		/// </summary>
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Console.Error.WriteLine(Text(message)); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Engine.ErrorCount++; Console.Error.WriteLine(Text(message)); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { Engine.ErrorCount++; Console.Error.WriteLine(exception); }
		public static void LogException(Exception exception, Object context) { LogException(exception); }

		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
		public static void DrawRay(Vector3 start, Vector3 dir) { }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0f, bool depthTest = true) { }

		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
	}
}
