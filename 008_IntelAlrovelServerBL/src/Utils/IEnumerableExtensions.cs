/*
 * Splits a sequence into consecutive fixed-size chunks, each keyed by its chunk index.
 */
namespace Intel.Alrovel.Server.BL.Utils
{
	using System.Collections.Generic;
	using System.Linq;

	public static class IEnumerableExtensions
	{
		public static IEnumerable<IGrouping<int, T>> GroupBy<T>(this IEnumerable<T> sourceEnumerable, int quantityPerGroup)
		{
			var groupedEnumerable = sourceEnumerable
				.Zip(Enumerable.Range(0, sourceEnumerable.Count()),
					(source, result) => new {quotient = result / quantityPerGroup, Value = source})
				.GroupBy(count => count.quotient, group => group.Value);

			return groupedEnumerable.ToList();
		}
	}
}
