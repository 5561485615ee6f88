// Stand-in for UnityEngine's Random, backed by System.Random (engine not available here).
namespace UnityEngine
{
	public static class Random
	{
		static int _seed = System.Environment.TickCount;
		static System.Random _rng = new System.Random(_seed);

		public static int seed { get { return _seed; } set { _seed = value; _rng = new System.Random(value); } }
		public static float value { get { return (float)_rng.NextDouble(); } }
		/// Between min and max, both included.
		public static float Range(float min, float max) { return min + (max - min) * value; }
		/// From min included to max excluded (min when max is not above it).
		public static int Range(int min, int max) { return max <= min ? min : _rng.Next(min, max); }
	}
}
