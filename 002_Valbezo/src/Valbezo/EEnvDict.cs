using Valbezo.Game;

namespace Valbezo
{
	namespace Game
	{
	}

	/// <summary>
	/// The save store's three dictionaries. The other names the scripts use are aliases, so that
	/// a key is written and read in the same dictionary: settings go to Options, everything the
	/// player earns or has seen to Player.
	/// </summary>
	public enum EEnvDict
	{
		Player,
		Shop,
		Options,

		_CONFIG = Options,
		Storage = Options,
		E_GLOBAL = Options,
		DICT_Game = Options,

		Main = Player,
		_GENERAL_SCORE = Player,
		E_MISSION = Player,
		E_SCOPE_CURRENT_ENV = Player,
		E_ENV_DICT_LOCAL_SHARED_SETTINGS = Player,
		Global = Player,
		Local = Player,
		Static = Player,
		SAVE = Player,
		DEFAULT = Player,
		E_ACCOUNT = Player,
		E_DICT_USER = Player,
		E_ENV_DICT_DEFAULT = Player,
		CURRENT_ENV = Player,
		GLOBAL_INTERNAL = Player,
		Optimized = Player
	}
}
