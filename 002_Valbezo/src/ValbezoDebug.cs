/*
 * The framework's log: messages go to Unity's console, warnings and errors with their level.
 */
using UnityEngine;

public static class ValbezoDebug
{
	public static void Log(object message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		Debug.LogError(message);
	}
}
