/*
 * Something of the shop that can be locked by dependencies (a game item, a shop entry). It is
 * available when each of its dependencies is satisfied; gameplay dependencies (rank, shield
 * state...) can be left out of the check.
 */
using System.Collections.Generic;

namespace Valbezo
{
	public class DependentElement
	{
		private List<Dependency> _dependencies = new List<Dependency>();

		public IEnumerable<Dependency> Dependencies
		{
			get { return _dependencies; }
		}

		public void AddDependency(Dependency dependency)
		{
			_dependencies.Add(dependency);
		}

		public virtual bool DependenciesAreSatisfied(bool ignoreGameplayDependencies = false)
		{
			foreach (Dependency dependency in _dependencies)
			{
				if (!(ignoreGameplayDependencies && dependency.IsGameplayDependency) && !dependency.IsDependencySatisfied())
				{
					return false;
				}
			}
			return true;
		}

		public bool DependenciesAreVirtuallySatisfied(VirtualShopSave virtualSave, bool ignoreGameplayDependencies)
		{
			foreach (Dependency dependency in _dependencies)
			{
				if (!(ignoreGameplayDependencies && dependency.IsGameplayDependency) && !dependency.IsDependencyVirtuallySatisfied(virtualSave))
				{
					return false;
				}
			}
			return true;
		}
	}
}
