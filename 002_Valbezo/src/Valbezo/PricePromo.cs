/*
 * A reduction of a shop entry's price, applied while its period lasts.
 */
namespace Valbezo
{
	public abstract class PricePromo
	{
		public PromoPeriod PromoPeriod { get; set; }

		public bool Activated
		{
			get { return PromoPeriod != null && PromoPeriod.IsActive; }
		}

		public abstract int ApplyPromo(int cost);
	}
}
