// Stands in for Xamarin.Essentials' Connectivity: reads this machine's network interfaces. Any working
// interface other than loopback counts as Internet, loopback alone as Local; in the phone's airplane mode (the
// Android stand-in's) there is none. ConnectivityChanged is raised when the system reports an address or
// availability change, or airplane mode is switched, that alters the access or the connections.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

// The Android stand-in switches airplane mode (Connectivity.AirplaneMode).
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Mono.Android")]

namespace Xamarin.Essentials
{
    public static class Connectivity
    {
        private static readonly object s_lock = new object();
        private static EventHandler<ConnectivityChangedEventArgs> s_connectivityChanged;
        private static NetworkAccess s_lastAccess;
        private static List<ConnectionProfile> s_lastProfiles;
        private static bool s_airplaneMode;

        /// <summary>
        /// The phone's airplane mode, switched by the Android stand-in (ConnectivityManager.AirplaneMode).
        /// </summary>
        internal static bool AirplaneMode
        {
            get => s_airplaneMode;
            // This property is not in Xamarin.Essentials. Setting it re-checks the network at
            // once, so subscribers hear of a switch only when the access or the connection
            // profiles change.
            set
            {
                s_airplaneMode = value;
                OnNetworkChanged(null, EventArgs.Empty);
            }
        }

        public static NetworkAccess NetworkAccess
        {
            get
            {
                if (s_airplaneMode)
                    return NetworkAccess.None;
                var interfaces = OperationalInterfaces();
                if (interfaces.Any(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                    return NetworkAccess.Internet;
                if (interfaces.Any(i => i.NetworkInterfaceType == NetworkInterfaceType.Loopback))
                    return NetworkAccess.Local;
                return NetworkAccess.None;
            }
        }

        /// <summary>
        /// The profiles come from the host's interface types rather than from the platform's
        /// connection manager. Loopback is left out, each profile appears once, and any type the
        /// switch in ProfileOf does not know gives Unknown.
        /// </summary>
        public static IEnumerable<ConnectionProfile> ConnectionProfiles =>
            OperationalInterfaces()
                .Where(i => !s_airplaneMode)
                .Where(i => i.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(i => ProfileOf(i.NetworkInterfaceType))
                .Distinct()
                .ToList();

        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                lock (s_lock)
                {
                    if (s_connectivityChanged == null)
                    {
                        s_lastAccess = NetworkAccess;
                        s_lastProfiles = ConnectionProfiles.ToList();
                        NetworkChange.NetworkAddressChanged += OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged += OnNetworkChanged;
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
                    {
                        NetworkChange.NetworkAddressChanged -= OnNetworkChanged;
                        NetworkChange.NetworkAvailabilityChanged -= OnNetworkChanged;
                    }
                }
            }
        }

        private static void OnNetworkChanged(object sender, EventArgs e)
        {
            EventHandler<ConnectivityChangedEventArgs> handler;
            ConnectivityChangedEventArgs args;
            lock (s_lock)
            {
                var access = NetworkAccess;
                var profiles = ConnectionProfiles.ToList();
                if (access == s_lastAccess && profiles.SequenceEqual(s_lastProfiles ?? new List<ConnectionProfile>()))
                    return;
                s_lastAccess = access;
                s_lastProfiles = profiles;
                handler = s_connectivityChanged;
                args = new ConnectivityChangedEventArgs(access, profiles);
            }
            if (handler != null)
                MainThread.BeginInvokeOnMainThread(() => handler(null, args));
        }

        /// <summary>
        /// A failed interface query reads as no interfaces, so NetworkAccess becomes None and no
        /// exception reaches the caller.
        /// </summary>
        private static List<NetworkInterface> OperationalInterfaces()
        {
            try
            {
                return NetworkInterface.GetAllNetworkInterfaces()
                    .Where(i => i.OperationalStatus == OperationalStatus.Up || i.OperationalStatus == OperationalStatus.Unknown && i.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    .ToList();
            }
            catch (NetworkInformationException)
            {
                return new List<NetworkInterface>();
            }
        }

        private static ConnectionProfile ProfileOf(NetworkInterfaceType type)
        {
            switch (type)
            {
                case NetworkInterfaceType.Wireless80211:
                    return ConnectionProfile.WiFi;
                case NetworkInterfaceType.Ethernet:
                case NetworkInterfaceType.Ethernet3Megabit:
                case NetworkInterfaceType.FastEthernetFx:
                case NetworkInterfaceType.FastEthernetT:
                case NetworkInterfaceType.GigabitEthernet:
                    return ConnectionProfile.Ethernet;
                case NetworkInterfaceType.Ppp:
                case NetworkInterfaceType.Wwanpp:
                case NetworkInterfaceType.Wwanpp2:
                    return ConnectionProfile.Cellular;
                default:
                    return ConnectionProfile.Unknown;
            }
        }
    }
}
