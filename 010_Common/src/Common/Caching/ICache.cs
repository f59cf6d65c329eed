using System;

namespace Common.Caching
{
    public interface ICache
    {
        /// <summary>
        /// True while data is being fetched from the server.
        /// </summary>
        bool Updating { get; }

        /// <summary>
        /// True when the last fetch from the server failed.
        /// </summary>
        bool UpdateFailed { get; }

        bool LoadingLocalData { get; }

        bool DataLoaded { get; }

        DateTime? LastUpdated { get; }

        event EventHandler CacheChanged;

        event EventHandler<bool> StatusChanged;
    }
}
