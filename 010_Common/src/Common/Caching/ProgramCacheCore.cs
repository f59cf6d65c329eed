using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Common.Caching
{
    /// <summary>
    /// What ProgramCacheBase and AsyncProgramCacheBase share: the state and events of a cache,
    /// Update, Poke and IsCacheDataReady, the load of the stored data and when a remote load may
    /// start. The two differ in how their subclasses read, fetch and store (callbacks or tasks).
    /// </summary>
    public abstract class ProgramCacheCore : CacheBase, ICache, IDisposable
    {
        /// <summary>
        /// A remote load is not repeated within this time unless the caller overrides it.
        /// </summary>
        public static TimeSpan UpdateCooldown = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Poke only goes to the server when the data is older than this.
        /// </summary>
        public static TimeSpan PokeInterval = TimeSpan.FromMinutes(5);

        private protected const string LastUpdatedKey = "LastUpdated";

        private protected readonly object stateLock = new object();
        // The remote load under way, which callers join; null when there is none.
        private protected Task remoteLoad;
        Task localLoad;
        bool localLoaded;

        public event EventHandler CacheChanged;
        public event EventHandler<bool> StatusChanged;
        public event EventHandler Failed;

        public bool Updating { get; protected set; }
        public bool LoadingLocalData { get; private set; }
        public bool UpdateFailed { get; private protected set; }
        public bool DataLoaded { get; private protected set; }
        public DateTime? LastUpdated { get; protected set; }
        public bool IsDisposed { get; private set; }

        private protected ProgramCacheCore(ExtendedSQLiteConnection database) : base(database)
        {
        }

        /// <summary>
        /// Reads the stored data (and, when it is there, the time of the last fetch); true when
        /// there was any.
        /// </summary>
        private protected abstract Task<bool> ReadStoredData();

        /// <summary>
        /// Starts a remote load, under stateLock; returns what callers wait on.
        /// </summary>
        private protected abstract Task BeginRemoteLoad();

        /// <summary>
        /// Runs once stateLock is left after BeginRemoteLoad.
        /// </summary>
        private protected virtual void RemoteLoadBegun()
        {
        }

        /// <summary>
        /// Loads the stored data (when loadFromCache), then fetches from the server (when remote).
        /// A fetch running already is joined; one that ran less than UpdateCooldown ago is not
        /// repeated unless overrideCooldown, or the update skips the stored data (a refresh, whose
        /// callers wait for its end).
        /// </summary>
        public async Task Update(bool loadFromCache = true, bool overrideCooldown = false, bool remote = true)
        {
            if (IsDisposed)
                return;
            if (loadFromCache)
                await LoadLocal(true);
            if (remote)
                await LoadRemote(overrideCooldown || !loadFromCache);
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
        /// Waits for the stored data (unless a fetch brought it) and a fetch under way, and tells
        /// whether there is data.
        /// </summary>
        public async Task<bool> IsCacheDataReady()
        {
            if (!localLoaded && !DataLoaded)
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
                // A fetch under way sets the data and then stores it: a store read in between
                // would put the old rows back. Data never read is read once the fetch failed.
                if (remoteLoad != null)
                    return localLoaded ? Task.CompletedTask : remoteLoad.ContinueWith(_ => UpdateFailed ? LoadLocal(force) : Task.CompletedTask).Unwrap();
                if (localLoaded && !force)
                    return Task.CompletedTask;
                LoadingLocalData = true;
                localLoad = Task.Run(async () =>
                {
                    bool found = false;
                    try
                    {
                        found = await ReadStoredData();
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
            Task load;
            lock (stateLock)
            {
                if (remoteLoad != null)
                    return remoteLoad;
                if (!overrideCooldown && LastUpdated != null && DateTime.Now - LastUpdated.Value < UpdateCooldown)
                    return Task.CompletedTask;
                Updating = true;
                UpdateFailed = false;
                load = remoteLoad = BeginRemoteLoad();
            }
            RemoteLoadBegun();
            return load;
        }

        // Listeners (pages, their view models) are told on the main thread; a fetch ends on a pool thread.
        private protected void RaiseStatusChanged(bool failed)
        {
            MainThread.BeginInvokeOnMainThread(() => StatusChanged?.Invoke(this, failed));
        }

        private protected void RaiseFailed()
        {
            MainThread.BeginInvokeOnMainThread(() => Failed?.Invoke(this, EventArgs.Empty));
        }

        protected void DispatchCacheChanged()
        {
            if (IsDisposed)
                return;
            MainThread.BeginInvokeOnMainThread(() => CacheChanged?.Invoke(this, EventArgs.Empty));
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
