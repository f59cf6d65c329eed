// Stands in for Xamarin.Essentials' ConnectivityChangedEventArgs: the network access and connections after a change.
using System;
using System.Collections.Generic;

namespace Xamarin.Essentials
{
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access, IEnumerable<ConnectionProfile> connectionProfiles)
        {
            NetworkAccess = access;
            ConnectionProfiles = connectionProfiles;
        }

        public NetworkAccess NetworkAccess { get; }
        public IEnumerable<ConnectionProfile> ConnectionProfiles { get; }

        public override string ToString()
        {
            return $"{nameof(NetworkAccess)}: {NetworkAccess}, {nameof(ConnectionProfiles)}: [{string.Join(", ", ConnectionProfiles)}]";
        }
    }
}
