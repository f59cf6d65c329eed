/*
 * Base for the user and project caches, which own one SQLite connection and close and dispose it
 * while holding a lock on that connection.
 */
using Common.Caching;

namespace Field.Caching
{
    internal class CacheDatabase
    {
        protected ExtendedSQLiteConnection database;
        protected void Dispose()
        {
            if (database == null)
                return;
            lock (database)
            {
                database.CloseConnection();
                database.Dispose();
            }
        }
    }
}
