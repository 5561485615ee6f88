/*
 * When a promo applies: from Start (included) to End (excluded), local time.
 */
using System;

namespace Valbezo
{
	public class PromoPeriod
	{
		public DateTime Start { get; private set; }
		public DateTime End { get; private set; }

		public PromoPeriod(DateTime start, DateTime end)
		{
			Start = start;
			End = end;
		}

		public static PromoPeriod CreateAlwaysPromoPeriod()
		{
			return new PromoPeriod(DateTime.MinValue, DateTime.MaxValue);
		}

		public bool IsActive
		{
			get
			{
				DateTime now = DateTime.Now;
				return now >= Start && now < End;
			}
		}
	}
}
