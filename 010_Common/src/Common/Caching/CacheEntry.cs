using SQLite;

namespace Common.Caching
{
    /// <summary>
    /// One cached row. Data is stored as text in SerializedData; subclasses add the columns they
    /// query on (IDs, folder, location ...).
    /// </summary>
    public class CacheEntry<T>
    {
        [PrimaryKey, AutoIncrement]
        public int CacheEntryID { get; set; }

        public string SerializedData { get; set; }

        T _data;
        bool _dataRead;

        /// <summary>
        /// Not a column. Read once from SerializedData; assigning it serializes at once, so later
        /// changes to the object are stored only when it is assigned again.
        /// </summary>
        [Ignore]
        public T Data
        {
            get
            {
                if (!_dataRead)
                {
                    _data = CacheSerializer.Deserialize<T>(SerializedData);
                    _dataRead = true;
                }
                return _data;
            }
            set
            {
                _data = value;
                _dataRead = true;
                SerializedData = CacheSerializer.Serialize(value);
            }
        }
    }
}
