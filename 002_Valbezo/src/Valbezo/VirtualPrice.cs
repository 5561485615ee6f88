/*
 * A price in game items (in-game money): how many of each item a purchase costs, e.g.
 * {"Dollars": 300}.
 */
using System.Collections.Generic;

namespace Valbezo
{
	public class VirtualPrice
	{
		private Dictionary<string, int> _costs;

		public VirtualPrice(Dictionary<string, int> costs)
		{
			_costs = costs;
		}

		public IEnumerable<string> Items
		{
			get { return _costs.Keys; }
		}

		// cost before any promo; 0 for an item the price does not ask for
		public int GetCostForItem(string itemName)
		{
			int cost;
			_costs.TryGetValue(itemName, out cost);
			return cost;
		}
	}
}
