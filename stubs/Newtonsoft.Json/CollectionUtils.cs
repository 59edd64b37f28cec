// Stands in for Json.NET's collection helper, which the Newtonsoft.Json package keeps internal.
using System;
using System.Collections.Generic;

namespace Newtonsoft.Json.Utilities
{
    /// <summary>
    /// Collection helpers.
    /// </summary>
    public static class CollectionUtils
    {
        /// <summary>
        /// Index of the first item that matches predicate, or -1.
        /// </summary>
        public static int IndexOf<T>(this IEnumerable<T> collection, Func<T, bool> predicate)
        {
            var index = 0;
            foreach (var item in collection)
            {
                if (predicate(item))
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
    }
}
