/*
 * The in-game debug console: on when the build configuration sets
 * com.valbezo.game.debug.displayConsole (never in a release build). The start-up creates one console
 * from its prefab, kept across scene loads.
 */
using System;

namespace Valbezo
{
	public class DebugConsoleSystem
	{
		private const string ENABLE_VARIABLE = "com.valbezo.game.debug.displayConsole";

		private static DebugConsoleSystem _instance;

		private DebugConsole _debugConsole;

		public static DebugConsoleSystem Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new DebugConsoleSystem();
				}
				return _instance;
			}
		}

		private DebugConsoleSystem()
		{
		}

		public bool IsEnable
		{
			get { return BuildConfigVariables.Instance.GetVariableAsBool(ENABLE_VARIABLE); }
		}

		public void Initialize(Action callback)
		{
			ValbezoDebug.Log("[DebugConsoleSystem] Debug console " + (IsEnable ? "enabled" : "disabled") + " by " + ENABLE_VARIABLE);

			if (callback != null)
			{
				callback();
			}
		}

		public void InstantiateDebugConsole(DebugConsole debugConsolePrefab)
		{
			if (_debugConsole != null)
			{
				ValbezoDebug.LogWarning("[DebugConsoleSystem] The debug console already exists.");
				return;
			}

			_debugConsole = (DebugConsole)UnityEngine.Object.Instantiate(debugConsolePrefab);
			UnityEngine.Object.DontDestroyOnLoad(_debugConsole.gameObject);
			ValbezoDebug.Log("[DebugConsoleSystem] Debug console created.");
		}
	}
}
