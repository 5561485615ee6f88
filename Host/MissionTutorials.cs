// The battlefield's tutorials: what the scripted missions read (TutoInstantiator and the tutorials' objects).
using UnityEngine;
using static ValbezoHost.SceneKit;

namespace ValbezoHost
{
	public static class MissionTutorials
	{
		/// Adds the tutorial objects to the battlefield of mapName (built just before, not yet awake).
		public static void Build(string mapName)
		{
		}
	}
}
