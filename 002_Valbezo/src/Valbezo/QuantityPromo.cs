/*
 * More items for the same price while its period lasts: a percentage added to each quantity
 * given (20 gives 120 for 100).
 */
using UnityEngine;

namespace Valbezo
{
	public class QuantityPromo
	{
		private float _percentage;

		public PromoPeriod PromoPeriod { get; set; }

		public QuantityPromo(float percentage)
		{
			_percentage = percentage;
		}

		public bool Activated
		{
			get { return PromoPeriod != null && PromoPeriod.IsActive; }
		}

		public int ApplyPromo(int quantity)
		{
			return Mathf.RoundToInt(quantity * (100f + _percentage) / 100f);
		}
	}
}
