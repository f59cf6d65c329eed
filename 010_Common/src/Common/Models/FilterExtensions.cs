using System;

namespace Common.Models
{
    public static class FilterExtensions
    {
        /// <summary>
        /// A copy of the filter made by its own Clone (every item filter has one, typed for its
        /// items); null for null.
        /// </summary>
        public static IFilter Clone(this IFilter filter)
        {
            return filter?.GetType().GetMethod("Clone", Type.EmptyTypes)?.Invoke(filter, null) as IFilter;
        }
    }
}
