/*
 * Small sequence helpers: an empty sequence, and callbacks run on each element, either lazily as
 * the sequence is enumerated or at once.
 */
using System;
using System.Collections.Generic;

namespace RSG.Promises
{
	public static class EnumerableExt
	{
		public static IEnumerable<T> Empty<T>()
		{
			return new T[0];
		}

		/// <summary>
		/// fn runs only as the result is enumerated, again on each enumeration.
		/// </summary>
		public static IEnumerable<T> LazyEach<T>(this IEnumerable<T> source, Action<T> fn)
		{
			foreach (var e in source)
			{
				fn(e);
				yield return e;
			}
		}

		public static void Each<T>(this IEnumerable<T> source, Action<T> fn)
		{
			foreach (var e in source)
			{
				fn(e);
			}
		}

		public static void Each<T>(this IEnumerable<T> source, Action<T, int> fn)
		{
			var i = 0;
			foreach (var e in source)
			{
				fn(e, i);
				i++;
			}
		}
	}
}
