/*
 * A price reduction by a percentage: 50 halves the price (rounded to the nearest unit).
 */
using UnityEngine;

namespace Valbezo
{
	public class PercentagePricePromo : PricePromo
	{
		private float _percentage;

		public PercentagePricePromo(float percentage)
		{
			_percentage = percentage;
		}

		public override int ApplyPromo(int cost)
		{
			return Mathf.RoundToInt(cost * (100f - _percentage) / 100f);
		}
	}
}
