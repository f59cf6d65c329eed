using System;
using System.Threading.Tasks;

namespace Common.Caching
{
    /// <summary>
    /// A cache whose remote load, save and local load are awaitable. Update runs LoadFromCache,
    /// then LoadRemoteData followed by SaveToCache; a failure keeps the data in memory as it was.
    /// </summary>
    public abstract class AsyncProgramCacheBase : CacheBase, ICache, IDisposable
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
        Task remoteLoad;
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

        protected AsyncProgramCacheBase(ExtendedSQLiteConnection database) : base(database)
        {
        }

        protected abstract Task LoadRemoteData();
        protected abstract Task SaveToCache();
        protected abstract Task<bool> LoadFromCache();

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
                running = remoteLoad;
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
                localLoad = Task.Run(async () =>
                {
                    bool found = false;
                    try
                    {
                        found = await LoadFromCache();
                        if (found && LastUpdated == null)
                            LastUpdated = await LoadValue<DateTime?>(LastUpdatedKey);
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
            lock (stateLock)
            {
                if (remoteLoad != null)
                    return remoteLoad;
                if (!overrideCooldown && LastUpdated != null && DateTime.Now - LastUpdated.Value < UpdateCooldown)
                    return Task.CompletedTask;
                Updating = true;
                UpdateFailed = false;
                remoteLoad = Task.Run(RunRemoteLoad);
                return remoteLoad;
            }
        }

        async Task RunRemoteLoad()
        {
            bool failed = false;
            StatusChanged?.Invoke(this, false);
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
            StatusChanged?.Invoke(this, failed);
            if (failed)
                Failed?.Invoke(this, EventArgs.Empty);
            else
                DispatchCacheChanged();
        }

        protected void DispatchCacheChanged()
        {
            if (IsDisposed)
                return;
            CacheChanged?.Invoke(this, EventArgs.Empty);
        }

        protected Task SaveValue(string key, object value)
        {
            return Task.Run(() => SaveValueLocked(key, value));
        }

        protected Task<T> LoadValue<T>(string key)
        {
            return Task.Run(() => LoadValueLocked<T>(key));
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
