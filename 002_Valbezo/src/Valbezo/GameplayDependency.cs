/*
 * A dependency on the player's progress: an int the game saves in the Player dictionary (e.g.
 * "playerLevelIndex", the rank) compared with a value. A key never saved reads 0.
 */
namespace Valbezo
{
	/// <summary>
	/// Compares an int from the Player save dictionary with IntCompareValue using the chosen
	/// operation. The real check reads the current save. The virtual check reads a VirtualShopSave
	/// and falls back to the real check when the key has no entry there. CheckIntegrity only asks
	/// for a non-empty key.
	/// </summary>
	public class GameplayDependency : Dependency
	{
		public enum EOperation
		{
			E_OPERATION_INT_GREATER,
			E_OPERATION_INT_GREATER_OR_EQUAL,
			E_OPERATION_INT_EQUAL,
			E_OPERATION_INT_LESS,
			E_OPERATION_INT_LESS_OR_EQUAL
		}

		public string SaveKey { get; private set; }
		public EOperation Operation { get; private set; }
		public int IntCompareValue { get; private set; }

		public GameplayDependency(string saveKey, EOperation operation, int intCompareValue)
		{
			SaveKey = saveKey;
			Operation = operation;
			IntCompareValue = intCompareValue;
		}

		public override bool IsDependencySatisfied()
		{
			int value;
			UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, SaveKey, out value);
			return Compare(value);
		}

		public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave)
		{
			int value;
			// A virtual save overrides only the keys it holds; any other key is answered from the
			// current save.
			if (!virtualSave.GetEntry(EEnvDict.Player, SaveKey, out value))
			{
				return IsDependencySatisfied();
			}
			return Compare(value);
		}

		public override bool CheckIntegrity()
		{
			return !string.IsNullOrEmpty(SaveKey);
		}

		public override bool IsGameplayDependency
		{
			get { return true; }
		}

		private bool Compare(int value)
		{
			switch (Operation)
			{
			case EOperation.E_OPERATION_INT_GREATER:
				return value > IntCompareValue;
			case EOperation.E_OPERATION_INT_GREATER_OR_EQUAL:
				return value >= IntCompareValue;
			case EOperation.E_OPERATION_INT_EQUAL:
				return value == IntCompareValue;
			case EOperation.E_OPERATION_INT_LESS:
				return value < IntCompareValue;
			// The default covers E_OPERATION_INT_LESS_OR_EQUAL and any value outside the enum. For
			// example, value 3 against IntCompareValue 5 gives true here, but false under
			// E_OPERATION_INT_GREATER.
			default:
				return value <= IntCompareValue;
			}
		}
	}
}
