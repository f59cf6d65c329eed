using System;
using System.Threading.Tasks;

namespace Common.DependencyServices
{
    public interface IWiFiManager
    {
        Task ConnectToWifi(string wifiSSID, string wifiPassword);
        Task<string> GetCurrentWifiSsid();
        string GetIpAddressOfCurrentWiFiNetwork();
        bool Is5GHzAvailableForDevice();
        bool SupportsInAppWifiConnection();

        /// <summary>
        /// Binds the app's requests to the Wi-Fi network until the returned object is disposed;
        /// null when that is not possible.
        /// </summary>
        Task<IDisposable> RequestsOnlyOnWiFi();
    }
}
