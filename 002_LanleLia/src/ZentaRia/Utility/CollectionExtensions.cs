using System.Collections.Generic;
using System.Linq;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Random picks from collections. The forms without a generator draw from UnityEngine.Random, so
	/// saving and restoring Random.state repeats their picks.
	/// </summary>
	public static class CollectionExtensions
	{
		/// <summary>
		/// Throws when the collection is empty.
		/// </summary>
		public static T Random<T>(this IEnumerable<T> source)
		{
			IList<T> list = source as IList<T> ?? source.ToList();
			return list[UnityEngine.Random.Range(0, list.Count)];
		}

		/// <summary>
		/// Draws from the given generator instead of UnityEngine.Random, e.g. one seeded per table.
		/// </summary>
		public static T Random<T>(this IEnumerable<T> source, System.Random random)
		{
			IList<T> list = source as IList<T> ?? source.ToList();
			return list[random.Next(list.Count)];
		}

		public static int RandomIndex<T>(this IList<T> list)
		{
			return UnityEngine.Random.Range(0, list.Count);
		}
	}
}
