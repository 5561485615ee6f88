using System;
using System.Collections.Generic;

namespace Valbezo.Extensions
{
	public static class ValbezoExtensions
	{
   		public static bool IsDerivedFromType<T>( this Type self)
		{
			return typeof(T).IsAssignableFrom(self);
		}

   		public static bool IsDerivedFromType(this Type self, Type otherType)
		{
			return otherType.IsAssignableFrom(self);
		}

		/// <summary>
		/// Execute action for each items of the IEnumerable object
		/// </summary>
		/// <remarks>
		///	Can be used in LINQ
		/// </remarks>
		public static void ForEach<T>(this IEnumerable<T> ie, Action<T> action)
		{
			foreach (var i in ie)
			{
				action(i);
			}
		}
	}
}
