using System;
using System.Threading.Tasks;
using SQLite;

namespace Common.Caching
{
    /// <summary>
    /// A SQLite connection that the caches and outboxes share. Execute runs a piece of work while
    /// holding the connection's lock, so work from several threads never interleaves;
    /// ExecuteAsync runs the same on a worker thread.
    /// </summary>
    public class ExtendedSQLiteConnection : SQLiteConnection
    {
        public string Path { get; }

        public bool IsClosed { get; private set; }

        public ExtendedSQLiteConnection(string databasePath, bool storeDateTimeAsTicks = true)
            : base(new SQLiteConnectionString(databasePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks))
        {
            Path = databasePath;
        }

        public void Execute(Action<ExtendedSQLiteConnection> action)
        {
            lock (this)
            {
                action(this);
            }
        }

        public T Execute<T>(Func<ExtendedSQLiteConnection, T> func)
        {
            lock (this)
            {
                return func(this);
            }
        }

        public Task ExecuteAsync(Action<ExtendedSQLiteConnection> action)
        {
            return Task.Run(() => Execute(action));
        }

        public Task<T> ExecuteAsync<T>(Func<ExtendedSQLiteConnection, T> func)
        {
            return Task.Run(() => Execute(func));
        }

        /// <summary>
        /// Closes the connection; later work on it throws. Safe to call more than once.
        /// </summary>
        public void CloseConnection()
        {
            lock (this)
            {
                if (IsClosed)
                    return;
                IsClosed = true;
                Close();
            }
        }
    }
}
