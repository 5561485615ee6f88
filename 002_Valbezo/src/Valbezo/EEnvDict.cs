using Valbezo.Game;

namespace Valbezo
{
	namespace Game
	{
		public enum EEnvDict
		{
			Player,
			Shop,
			Options
		}

	}
}
