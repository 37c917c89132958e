using System.Collections.Generic;

namespace Evtalor.Common
{
	public static class CollectionExtensions
	{
		public static IEnumerable<IEnumerable<TSource>> Batch<TSource>(this IEnumerable<TSource> source, int size)
		{
			var bucket = new List<TSource>(size);

			// Cycle through the source enumeration...
			foreach (var item in source)
			{
				// Accumulate in the bucket...
				bucket.Add(item);

				if (bucket.Count == size)
				{
					// when we reach the specified batch size, yield the bucket...
					yield return new List<TSource>(bucket);

					// and clear it before moving on.
					bucket.Clear();
				}
			}

			// (Yield the remaining items, if any.)
			if (bucket.Count > 0)
			{
				// Yield the bucket...
				yield return new List<TSource>(bucket);

				// and clear it down again.
				bucket.Clear();
			}
		}
	}
}
