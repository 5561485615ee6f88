// Stand-in for UnityEngine's Time: simulated clock advanced by Engine.Frame (engine not available here).
namespace UnityEngine
{
	public static class Time
	{
		static float _timeScale = 1f;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		/// <summary>
		/// Advance raises this by the simulated step only, not by wall-clock time as Unity does, so
		/// it always equals unscaledTime.
		/// </summary>
		public static float realtimeSinceStartup { get; private set; }
		public static int frameCount { get; private set; }
		public static float timeScale { get { return _timeScale; } set { _timeScale = value < 0f ? 0f : value; } }

		internal static void Advance(float seconds)
		{
			frameCount++;
			unscaledDeltaTime = seconds;
			deltaTime = seconds * _timeScale;
			time += deltaTime;
			unscaledTime += seconds;
			realtimeSinceStartup += seconds;
		}

		internal static void Reset()
		{
			time = deltaTime = unscaledTime = unscaledDeltaTime = realtimeSinceStartup = 0f;
			frameCount = 0;
			_timeScale = 1f;
		}
	}
}
