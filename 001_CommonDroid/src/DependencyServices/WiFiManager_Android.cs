/*
 * Implements IWiFiManager on Android through the system WifiManager, ConnectivityManager and
 * TelephonyManager services. On Android 10 and later, ConnectToWifi requests a WPA2 network by
 * SSID and passphrase, waits for the NetworkCallback result and binds the whole process to the
 * granted network. When both Wi-Fi and usable cellular data are present, RequestsOnlyOnWiFi
 * returns a WiFiOnlyConnector token that binds the process to Wi-Fi until the token is disposed.
 * The remaining methods read the current SSID and IPv4 address and report band and connection
 * support.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Common.Droid.Utilities;
using Common.Utilities;
using Java.Net;
using Xamarin.Essentials;
using ConnectionProfile = Xamarin.Essentials.ConnectionProfile;
using Network = Android.Net.Network;
using Common.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(Common.Droid.DependencyServices.WiFiManager_Android))]
namespace Common.Droid.DependencyServices
{
    class WiFiManager_Android : IWiFiManager
    {
        public async Task ConnectToWifi(string wifiSSID, string wifiPassword)
        {
            var currentSsid = await GetCurrentWifiSsid();
            // The current SSID has its quotes removed, so a plain network name matches directly.
            if (currentSsid == wifiSSID) //already connected to wifi
                return;

            //in-app connection requires android 10 or later
            if ((int) Build.VERSION.SdkInt >= (int) BuildVersionCodes.Q)
            {
                WifiNetworkSpecifier.Builder builder = new WifiNetworkSpecifier.Builder();
                builder.SetSsid(wifiSSID);
                builder.SetWpa2Passphrase(wifiPassword);
                WifiNetworkSpecifier wifiNetworkSpecifier = builder.Build();
                NetworkRequest.Builder networkRequestBuilder = new NetworkRequest.Builder();
                networkRequestBuilder.AddTransportType(TransportType.Wifi);
                networkRequestBuilder.SetNetworkSpecifier(wifiNetworkSpecifier);
                NetworkRequest networkRequest = networkRequestBuilder.Build();
                ConnectivityManager? connectivityManager =
                    (ConnectivityManager?) Android.App.Application.Context.GetSystemService(Context.ConnectivityService);

                var networkCallBack = new NetworkCallback();

                var networkCallBackTCS = new TaskCompletionSource<bool>();
                // Runs when the callback reports a result: it ends the wait with the success flag
                // and binds the process to the granted network. On failure the network is null,
                // and binding to null clears any earlier binding.
                EventHandler<(bool Success, Network? Network)> onConnectionResult = (sender, connection) =>
                {
                    networkCallBackTCS.SetResult(connection.Item1);
                    connectivityManager?.BindProcessToNetwork(connection.Item2);
                };
                networkCallBack.ConnectionResult += onConnectionResult;

                // The request will time out after 10 seconds
                connectivityManager?.RequestNetwork(networkRequest, networkCallBack, 10000);

                // When the 10000 ms request times out, the system calls OnUnavailable, which ends
                // this await with false.
                bool result = await networkCallBackTCS.Task;

                networkCallBack.ConnectionResult -= onConnectionResult;

                // A failed connection surfaces as an exception; below Android 10 the method
                // returns without trying to connect.
                if (!result)
                    throw new Exception($"Could not connect to wifi");
            }
        }


        public Task<string> GetCurrentWifiSsid()
        {
            WifiManager? wifiManager = (WifiManager?)Android.App.Application.Context.GetSystemService(Context.WifiService);
            var ssid = string.Empty;
            if (wifiManager != null)
            {
                if (wifiManager.ConnectionInfo?.SSID != null)
                    ssid = wifiManager.ConnectionInfo.SSID.Replace("\"", "");
            }
            return Task.FromResult(ssid);
        }

        public string GetIpAddressOfCurrentWiFiNetwork()
        {
            WifiManager wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            int ip = wifiManager!.ConnectionInfo!.IpAddress;
            return new System.Net.IPAddress((uint)ip).ToString();
        }

        private NetworkRequest? CreateNetworkRequest(string ssid, string password)
        {
            return new NetworkRequest.Builder()
                .AddTransportType(TransportType.Wifi)
                ?.SetNetworkSpecifier(
                    new WifiNetworkSpecifier.Builder().SetSsid(ssid).SetWpa2Passphrase(password).Build()
                )
                ?.Build();
        }

        public bool Is5GHzAvailableForDevice()
        {
            var wifiManager = (WifiManager?)Application.Context.GetSystemService(Context.WifiService);
            if (wifiManager == null)
                return false;

            return wifiManager.Is5GHzBandSupported();
        }


        public bool SupportsInAppWifiConnection()
        {
            //not supported on android 13
            if (Build.VERSION.SdkInt == BuildVersionCodes.Tiramisu)
                return false;

            // Apart from the Android 13 case, in-app connection needs Android 10 (Q) or later, the
            // same version check ConnectToWifi uses.
            return (int)Build.VERSION.SdkInt >= (int)BuildVersionCodes.Q;
        }

        public async Task<IDisposable?> RequestsOnlyOnWiFi()
        {
            // Wi-Fi must be connected and cellular data usable; otherwise null is returned and the
            // caller has nothing to dispose.
            var connections = Connectivity.ConnectionProfiles.ToList();

            var wifiConnected = connections.Contains(Xamarin.Essentials.ConnectionProfile.WiFi);
            if (!wifiConnected)
                return null;

            var mobileConnected = connections.Contains(ConnectionProfile.Cellular) && CellularDataEnabled();
            if (!mobileConnected)
                return null;

            IDisposable? token = await WiFiOnlyConnector.AcquireWiFiOnlyConnector();

            return token;

        }

        bool CellularDataEnabled()
        {
            var service = (TelephonyManager?)Application.Context.GetSystemService(Context.TelephonyService);
            // Cellular data counts as usable only with a ready SIM and a data state other than
            // Disconnected.
            return service is {SimState: Android.Telephony.SimState.Ready} &&
                   service.DataState != Android.Telephony.DataState.Disconnected;
        }

        /// <summary>
        /// Folds OnAvailable and OnUnavailable into one ConnectionResult event that carries the
        /// success flag and the network, which is null on failure.
        /// </summary>
        public class NetworkCallback : ConnectivityManager.NetworkCallback
        {
            public event EventHandler<(bool Success, Network? Network)> ConnectionResult;

            public override void OnAvailable(Network network)
            {
                base.OnAvailable(network);
                ConnectionResult?.Invoke(this, (true, network));
            }

            public override void OnUnavailable()
            {
                base.OnUnavailable();
                ConnectionResult?.Invoke(this, (false, null));
            }
        }

        /// <summary>
        /// Disposable token that requests a Wi-Fi network and binds the process to it, so the
        /// process's connections use Wi-Fi until the token is disposed or the network is lost.
        /// Listening and WIFILocked record which steps must be undone.
        /// </summary>
        private class WiFiOnlyConnector : ConnectivityManager.NetworkCallback
        {
            private readonly TaskCompletionSource<bool> TCS = new TaskCompletionSource<bool>();
            private ConnectivityManager? ConnectionManager;
            /// <summary>
            /// How long CanEnforceWiFi waits for a Wi-Fi network to be offered, in milliseconds.
            /// </summary>
            private const int TimeoutMS = 1000;
            bool Disposed = false;
            bool Listening = false;
            bool WIFILocked = false;

            public static async Task<IDisposable?> AcquireWiFiOnlyConnector()
            {
                var wifiOnly = new WiFiOnlyConnector();
                // The token is returned even when binding timed out or failed; its flags are then
                // already clear, so disposing it only releases the callback.
                await wifiOnly.CanEnforceWiFi();

                return wifiOnly;
            }

            private async Task CanEnforceWiFi()
            {
                ConnectionManager = (ConnectivityManager?)Application.Context.GetSystemService(Context.ConnectivityService);

                NetworkRequest.Builder builder = new NetworkRequest.Builder();
                builder.AddTransportType(TransportType.Wifi);

                try
                {
                    ConnectionManager?.RequestNetwork(builder.Build(), this);
                    Listening = true;

                    // If no network is offered within 1000 ms, the request is withdrawn and the
                    // process stays unbound.
                    if (await Task.WhenAny(TCS.Task, Task.Delay(TimeoutMS)) != TCS.Task)
                    {
                        UnregisterCallbackAndFreeNetworkBinding();
                    }
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex);
                    UnregisterCallbackAndFreeNetworkBinding();
                }
            }

            public override void OnUnavailable()
            {
                TCS.TrySetResult(false);
                UnregisterCallbackAndFreeNetworkBinding();
            }

            /// <summary>
            /// Losing the network withdraws the request and clears the binding, so the process goes
            /// back to its default network.
            /// </summary>
            public override void OnLost(Network network)
            {
                UnregisterCallbackAndFreeNetworkBinding();
            }

            public override void OnAvailable(Network? network)
            {
                try
                {
                    // TCS completes with whether the binding succeeded, which ends the wait in
                    // CanEnforceWiFi.
                    TCS.TrySetResult(ConnectionManager?.BindProcessToNetwork(network) ?? false);
                    WIFILocked = true;
                }
                catch (Exception ex)
                {
                    CrashReporting.ReportError(ex);
                    TCS.TrySetException(ex);
                    UnregisterCallbackAndFreeNetworkBinding();
                }
            }

            /// <summary>
            /// Each flag guards its own undo step, so the timeout, error paths, OnUnavailable,
            /// OnLost and Dispose can all call this, in any order and more than once.
            /// </summary>
            void UnregisterCallbackAndFreeNetworkBinding()
            {
                if (Listening)
                {
                    ConnectionManager?.UnregisterNetworkCallback(this);
                    Listening = false;
                }

                if (WIFILocked)
                {
                    ConnectionManager?.BindProcessToNetwork(null);
                    WIFILocked = false;
                }
            }

            /// <summary>
            /// Repeat calls return early, and cancelling TCS releases a wait that is still pending.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                if (Disposed)
                    return;

                UnregisterCallbackAndFreeNetworkBinding();
                TCS.TrySetCanceled();
                base.Dispose(disposing);
                Disposed = true;
            }


        }

       
    }
}
