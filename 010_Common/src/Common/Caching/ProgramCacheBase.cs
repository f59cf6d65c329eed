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
    public abstract class ProgramCacheBase : CacheBase, ICache, IDisposable
    {
        /// <summary>
        /// A remote load is not repeated within this time unless the caller overrides it.
        /// </summary>
        public static TimeSpan UpdateCooldown = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Poke only goes to the server when the data is older than this.
        /// </summary>
        public static TimeSpan PokeInterval = TimeSpan.FromMinutes(5);

        const string LastUpdatedKey = "LastUpdated";

        readonly object stateLock = new object();
        TaskCompletionSource<bool> remoteLoad;
        Task localLoad;
        bool localLoaded;

        public event EventHandler CacheChanged;
        public event EventHandler<bool> StatusChanged;
        public event EventHandler Failed;

        public bool Updating { get; protected set; }
        public bool LoadingLocalData { get; private set; }
        public bool UpdateFailed { get; private set; }
        public bool DataLoaded { get; private set; }
        public DateTime? LastUpdated { get; protected set; }
        public bool IsDisposed { get; private set; }

        protected ProgramCacheBase(ExtendedSQLiteConnection database) : base(database)
        {
        }

        protected abstract void LoadRemoteData();
        protected abstract void SaveToCache();
        protected abstract bool LoadFromCache();

        /// <summary>
        /// Loads the stored data (when loadFromCache), then fetches from the server (when remote).
        /// A fetch running already is joined; one that ran less than UpdateCooldown ago is not
        /// repeated unless overrideCooldown.
        /// </summary>
        public async Task Update(bool loadFromCache = true, bool remote = true, bool overrideCooldown = false)
        {
            if (IsDisposed)
                return;
            if (loadFromCache)
                await LoadLocal(true);
            if (remote)
                await LoadRemote(overrideCooldown);
        }

        /// <summary>
        /// Makes sure the stored data is loaded (again when forceCacheLoad), and when canUpdate
        /// fetches from the server if the data is older than PokeInterval.
        /// </summary>
        public async Task Poke(bool canUpdate = true, bool forceCacheLoad = false)
        {
            if (IsDisposed)
                return;
            await LoadLocal(forceCacheLoad);
            if (canUpdate && (LastUpdated == null || DateTime.Now - LastUpdated.Value > PokeInterval))
                await LoadRemote(false);
        }

        /// <summary>
        /// Waits for the stored data (and a fetch under way) and tells whether there is data.
        /// </summary>
        public async Task<bool> IsCacheDataReady()
        {
            if (!localLoaded)
                await Poke();
            Task running;
            lock (stateLock)
                running = remoteLoad?.Task;
            if (running != null)
                await running;
            return DataLoaded;
        }

        Task LoadLocal(bool force)
        {
            lock (stateLock)
            {
                if (localLoad != null && !localLoad.IsCompleted)
                    return localLoad;
                if (localLoaded && !force)
                    return Task.CompletedTask;
                LoadingLocalData = true;
                localLoad = Task.Run(() =>
                {
                    bool found = false;
                    try
                    {
                        found = LoadFromCache();
                        if (found && LastUpdated == null)
                            LastUpdated = LoadValue<DateTime?>(LastUpdatedKey);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Debug.WriteLine("Loading " + GetType().Name + " from the cache failed: " + e);
                    }
                    localLoaded = true;
                    LoadingLocalData = false;
                    if (found)
                    {
                        DataLoaded = true;
                        DispatchCacheChanged();
                    }
                });
                return localLoad;
            }
        }

        Task LoadRemote(bool overrideCooldown)
        {
            TaskCompletionSource<bool> load;
            lock (stateLock)
            {
                if (remoteLoad != null)
                    return remoteLoad.Task;
                if (!overrideCooldown && LastUpdated != null && DateTime.Now - LastUpdated.Value < UpdateCooldown)
                    return Task.CompletedTask;
                load = remoteLoad = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                Updating = true;
                UpdateFailed = false;
            }
            StatusChanged?.Invoke(this, false);
            try
            {
                LoadRemoteData();
            }
            catch (Exception e)
            {
                LoadRemoteFailed(e);
            }
            return load.Task;
        }

        /// <summary>
        /// Ends a remote load. With changed the new data is stored and listeners are told;
        /// without, only the time of the check is kept.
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
            if (changed)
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
            Failed?.Invoke(this, EventArgs.Empty);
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
                load = remoteLoad;
                remoteLoad = null;
                Updating = false;
            }
            StatusChanged?.Invoke(this, failed);
            load?.TrySetResult(!failed);
        }

        protected void DispatchCacheChanged()
        {
            if (IsDisposed)
                return;
            CacheChanged?.Invoke(this, EventArgs.Empty);
        }

        protected void SaveValue(string key, object value)
        {
            SaveValueLocked(key, value);
        }

        protected T LoadValue<T>(string key)
        {
            return LoadValueLocked<T>(key);
        }

        /// <summary>
        /// Forgets the data in memory, so the next Poke reads it again.
        /// </summary>
        public virtual void Reset()
        {
            lock (stateLock)
            {
                localLoaded = false;
                DataLoaded = false;
                LastUpdated = null;
                UpdateFailed = false;
            }
        }

        public virtual void Dispose()
        {
            IsDisposed = true;
            CacheChanged = null;
            StatusChanged = null;
            Failed = null;
        }
    }
}
