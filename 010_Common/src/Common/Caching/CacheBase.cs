using System;

namespace Common.Caching
{
    /// <summary>
    /// Base of every cache: owns no connection, but keeps the shared one and creates the tables
    /// its rows live in. Named values (SaveValue/LoadValue) are kept per cache type.
    /// </summary>
    public abstract class CacheBase
    {
        protected ExtendedSQLiteConnection Database { get; }

        protected CacheBase(ExtendedSQLiteConnection database)
        {
            Database = database;
            CreateTableLocked<CacheValueEntry>();
        }

        /// <summary>
        /// Creates (or widens) the table for T while holding the connection's lock.
        /// </summary>
        protected void CreateTableLocked<T>() where T : new()
        {
            Database?.Execute(db => { db.CreateTable<T>(); });
        }

        /// <summary>
        /// Removes everything this cache stored.
        /// </summary>
        public virtual void Clear()
        {
        }

        string ValueKey(string key) => GetType().FullName + "." + key;

        protected void SaveValueLocked(string key, object value)
        {
            var entry = new CacheValueEntry { Key = ValueKey(key), Value = value == null ? null : CacheSerializer.Serialize(value) };
            Database.Execute(db => { db.InsertOrReplace(entry); });
        }

        protected T LoadValueLocked<T>(string key)
        {
            var fullKey = ValueKey(key);
            var entry = Database.Execute(db => db.Find<CacheValueEntry>(fullKey));
            if (entry?.Value == null)
                return default(T);
            try
            {
                return CacheSerializer.Deserialize<T>(entry.Value);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
