// Stand-in for UnityEngine's Application: a desktop player; levels come from the scenes registered with Engine (engine not available here).
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static class Application
	{
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				return RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
			}
		}
		/// The operating system's language, as a desktop player reports it: the UI culture (on Linux LANG/LC_ALL),
		/// English where the culture names no SystemLanguage (the invariant culture of LANG=C).
		public static SystemLanguage systemLanguage
		{
			get
			{
				SystemLanguage language;
				return Enum.TryParse(CultureInfo.CurrentUICulture.EnglishName.Split(' ', '(')[0], out language) ? language : SystemLanguage.English;
			}
		}

		/// The folder named by VALBEZO_DATA, else ~/.valbezo (created when missing).
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("VALBEZO_DATA");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".valbezo");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		public static int loadedLevel { get { return Engine._levelIndex; } }
		public static string loadedLevelName { get { return Engine._levelName; } }
		public static bool isLoadingLevel { get { return Engine.IsLoading; } }
		/// The level is loaded at the end of the current frame.
		public static void LoadLevel(string name) { Engine.QueueLoad(Engine.SceneIndex(name), false); }
		public static void LoadLevel(int index) { Engine.QueueLoad(index, false); }
		/// Loaded at the end of the current frame; the operation reports done on the next frame.
		public static AsyncOperation LoadLevelAsync(string levelName) { return Engine.QueueLoad(Engine.SceneIndex(levelName), true); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.QueueLoad(index, true); }

		/// Ends the player: OnApplicationQuit is sent at the end of the frame and Engine.QuitRequested is set.
		public static void Quit() { Engine.QuitRequested = true; }
		/// No browser here: the URL is logged.
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5,
		WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11, NaCl = 12, LinuxPlayer = 13,
		FlashPlayer = 15, MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21,
		BB10Player = 22, TizenPlayer = 23, PSP2 = 24, PS4 = 25, PSMPlayer = 26, XboxOne = 27
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
