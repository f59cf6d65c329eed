using System;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Common.Caching
{
    /// <summary>
    /// A cache whose remote load reports back through callbacks: LoadRemoteData starts the
    /// request, and the request ends in FinishedUpdating (success) or LoadRemoteFailed (error).
    /// Local data is read with LoadFromCache and written with SaveToCache after each successful
    /// remote load.
    /// </summary>
    public abstract class ProgramCacheBase : ProgramCacheCore
    {
        TaskCompletionSource<bool> remoteLoadSource;

        protected ProgramCacheBase(ExtendedSQLiteConnection database) : base(database)
        {
        }

        protected abstract void LoadRemoteData();
        protected abstract void SaveToCache();
        protected abstract bool LoadFromCache();

        private protected override Task<bool> ReadStoredData()
        {
            bool found = LoadFromCache();
            if (found && LastUpdated == null)
                LastUpdated = LoadValue<DateTime?>(LastUpdatedKey);
            return Task.FromResult(found);
        }

        private protected override Task BeginRemoteLoad()
        {
            remoteLoadSource = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            return remoteLoadSource.Task;
        }

        private protected override void RemoteLoadBegun()
        {
            RaiseStatusChanged(false);
            try
            {
                LoadRemoteData();
            }
            catch (Exception e)
            {
                LoadRemoteFailed(e);
            }
        }

        /// <summary>
        /// Ends a remote load. With changed the new data is stored; without, only the time of the
        /// check is kept. Either way listeners are told that the update ended.
        /// </summary>
        protected void FinishedUpdating(bool changed = true)
        {
            if (IsDisposed)
            {
                EndRemoteLoad(false);
                return;
            }
            try
            {
                if (changed)
                    SaveToCache();
                LastUpdated = DateTime.Now;
                SaveValue(LastUpdatedKey, LastUpdated);
            }
            catch (Exception e)
            {
                LoadRemoteFailed(e);
                return;
            }
            DataLoaded = true;
            EndRemoteLoad(false);
            DispatchCacheChanged();
        }

        /// <summary>
        /// Ends a remote load that failed; the data in memory stays as it was.
        /// </summary>
        protected void LoadRemoteFailed(Exception exception, XElement response = null)
        {
            if (exception != null)
                System.Diagnostics.Debug.WriteLine("Updating " + GetType().Name + " failed: " + exception);
            UpdateFailed = true;
            EndRemoteLoad(true);
            RaiseFailed();
        }

        protected void LoadRemoteFailed(Exception exception)
        {
            LoadRemoteFailed(exception, null);
        }

        void EndRemoteLoad(bool failed)
        {
            TaskCompletionSource<bool> load;
            lock (stateLock)
            {
                load = remoteLoadSource;
                remoteLoadSource = null;
                remoteLoad = null;
                Updating = false;
            }
            RaiseStatusChanged(failed);
            load?.TrySetResult(!failed);
        }

        protected void SaveValue(string key, object value)
        {
            SaveValueLocked(key, value);
        }

        protected T LoadValue<T>(string key)
        {
            return LoadValueLocked<T>(key);
        }
    }
}
