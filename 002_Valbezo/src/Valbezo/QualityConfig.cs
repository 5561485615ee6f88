/*
 * Six quality levels with explicit values 0 to 5, so they compare numerically.
 */
using NativeDialogModes;
using Valbezo.Game;

namespace Valbezo
{
	public enum QualityConfig
	{
		UltraLowConfig = 0,
		LowConfig = 1,
		NormalConfig = 2,
		NormalPlusConfig = 3,
		HighConfig = 4,
		UltraHighConfig = 5,
	}
	
}
