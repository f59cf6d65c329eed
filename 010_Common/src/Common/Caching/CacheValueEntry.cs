using SQLite;

namespace Common.Caching
{
    /// <summary>
    /// A single named value a cache keeps beside its rows (a tag, a count, the last update time).
    /// </summary>
    public class CacheValueEntry
    {
        [PrimaryKey]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
