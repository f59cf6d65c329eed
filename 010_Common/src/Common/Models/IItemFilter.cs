namespace Common.Models
{
    /// <summary>
    /// A filter that tells, item by item, which items of type T to show.
    /// </summary>
    public interface IItemFilter<T> : IFilter
    {
        bool IncludeItem(T item);

        /// <summary>
        /// True when the filter leaves anything out; with excludeFolder a folder's own
        /// restriction does not count.
        /// </summary>
        bool IsFiltering(bool excludeFolder = false);

        IItemFilter<T> Clone();

        void RemoveLocationFiltering(bool removeZoneAndRoom = true);

        void UpdateRoomsFromLevel();
    }
}
