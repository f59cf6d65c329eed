using System;
using System.Linq;
using Xamarin.Essentials;

namespace Common.Utilities
{
    /// <summary>
    /// Tells the app when the device goes on or off line. <see cref="ConnectivityChanged"/> is
    /// raised only when the network access changes (not for every change of connection), and
    /// <see cref="ForceCheckConnectivity"/> checks at once, e.g. after the app slept.
    /// </summary>
    public static class ConnectivityUtilities
    {
        private static readonly object s_lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> s_connectivityChanged;
        private static NetworkAccess? s_lastAccess;

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (s_lock)
                {
                    if (s_connectivityChanged == null)
                    {
                        s_lastAccess = Connectivity.NetworkAccess;
                        Connectivity.ConnectivityChanged += OnConnectivityChanged;
                    }
                    s_connectivityChanged += value;
                }
            }
            remove
            {
                lock (s_lock)
                {
                    s_connectivityChanged -= value;
                    if (s_connectivityChanged == null)
                        Connectivity.ConnectivityChanged -= OnConnectivityChanged;
                }
            }
        }

        private static void OnConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            Raise(e);
        }

        /// <summary>
        /// Reads the network access now and raises <see cref="ConnectivityChanged"/> if it differs
        /// from the last one told.
        /// </summary>
        public static void ForceCheckConnectivity()
        {
            Raise(new ConnectivityChangedEventArgs(Connectivity.NetworkAccess, Connectivity.ConnectionProfiles.ToList()));
        }

        private static void Raise(ConnectivityChangedEventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handler;
            lock (s_lock)
            {
                if (s_lastAccess == e.NetworkAccess)
                    return;
                s_lastAccess = e.NetworkAccess;
                handler = s_connectivityChanged;
            }
            handler?.Invoke(null, e);
        }
    }
}
