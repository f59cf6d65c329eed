using System.Collections.Generic;

namespace System
{
    public static class YieldExtension
    {
        /// <summary>
        /// A sequence holding just the item.
        /// </summary>
        public static IEnumerable<T> Yield<T>(this T item)
        {
            yield return item;
        }

        /// <summary>
        /// A new list holding just the item.
        /// </summary>
        public static List<T> LYield<T>(this T item)
        {
            return new List<T> { item };
        }
    }
}
