using System;
using System.Threading.Tasks;

namespace Common.Caching
{
    /// <summary>
    /// A cache whose remote load, save and local load are awaitable. Update runs LoadFromCache,
    /// then LoadRemoteData followed by SaveToCache; a failure keeps the data in memory as it was.
    /// </summary>
    public abstract class AsyncProgramCacheBase : ProgramCacheCore
    {
        protected AsyncProgramCacheBase(ExtendedSQLiteConnection database) : base(database)
        {
        }

        protected abstract Task LoadRemoteData();
        protected abstract Task SaveToCache();
        protected abstract Task<bool> LoadFromCache();

        private protected override async Task<bool> ReadStoredData()
        {
            bool found = await LoadFromCache();
            if (found && LastUpdated == null)
                LastUpdated = await LoadValue<DateTime?>(LastUpdatedKey);
            return found;
        }

        private protected override Task BeginRemoteLoad()
        {
            return Task.Run(RunRemoteLoad);
        }

        async Task RunRemoteLoad()
        {
            bool failed = false;
            RaiseStatusChanged(false);
            try
            {
                await LoadRemoteData();
                if (!IsDisposed)
                {
                    await SaveToCache();
                    LastUpdated = DateTime.Now;
                    await SaveValue(LastUpdatedKey, LastUpdated);
                    DataLoaded = true;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Debug.WriteLine("Updating " + GetType().Name + " failed: " + e);
                failed = true;
                UpdateFailed = true;
            }
            lock (stateLock)
            {
                remoteLoad = null;
                Updating = false;
            }
            // New data reaches listeners before the status does: a dashboard card sums its badge
            // when its busy state changes.
            if (!failed)
                DispatchCacheChanged();
            RaiseStatusChanged(failed);
            if (failed)
                RaiseFailed();
        }

        protected Task SaveValue(string key, object value)
        {
            return Task.Run(() => SaveValueLocked(key, value));
        }

        protected Task<T> LoadValue<T>(string key)
        {
            return Task.Run(() => LoadValueLocked<T>(key));
        }
    }
}
