// Stand-in for UnityEngine's Screen and SleepTimeout: a 1280x720 desktop window (engine not available here).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get { return 96f; } }
		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}
}
