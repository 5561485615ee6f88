/*
 * A dependency on owning another game item: e.g. a weapon's upgrade needs the weapon.
 */
namespace Valbezo
{
	/// <summary>
	/// Looks the item up by name in the Shop on each check. An unknown name makes both checks false
	/// and fails CheckIntegrity. The virtual check asks the item whether it is owned within a
	/// VirtualShopSave. The dependency is never counted as a gameplay dependency.
	/// </summary>
	public class OwnedItemDependency : Dependency
	{
		private string _itemName;

		public OwnedItemDependency(string itemName)
		{
			_itemName = itemName;
		}

		public override bool IsDependencySatisfied()
		{
			GameItem item = Shop.Instance.GetGameItem(_itemName);
			return item != null && item.IsOwned;
		}

		public override bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave)
		{
			GameItem item = Shop.Instance.GetGameItem(_itemName);
			return item != null && item.IsVirtuallyOwned(virtualSave);
		}

		public override bool CheckIntegrity()
		{
			return Shop.Instance.GetGameItem(_itemName) != null;
		}

		public override bool IsGameplayDependency
		{
			get { return false; }
		}
	}
}
