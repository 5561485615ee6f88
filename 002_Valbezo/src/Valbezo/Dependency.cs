/*
 * A condition a shop element needs to be available. Virtually: checked against a preview of the
 * save (VirtualShopSave) instead of the save itself.
 */
namespace Valbezo
{
	public abstract class Dependency
	{
		public abstract bool IsDependencySatisfied();

		public abstract bool IsDependencyVirtuallySatisfied(VirtualShopSave virtualSave);

		// false when the dependency refers to something that does not exist
		public abstract bool CheckIntegrity();

		public abstract bool IsGameplayDependency { get; }
	}
}
