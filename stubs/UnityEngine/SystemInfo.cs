// Stand-in for UnityEngine's SystemInfo: the values of a plain desktop machine (engine not available here).
namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel { get { return "PC"; } }
		public static string graphicsDeviceName { get { return "Generic Desktop GPU"; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int processorCount { get { return System.Environment.ProcessorCount; } }
	}
}
