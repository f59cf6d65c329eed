namespace Common.DependencyServices
{
    /// <summary>
    /// Moves the device between the 360 camera's Wi-Fi and the regular network.
    /// </summary>
    public interface IOscNetworkClient
    {
        void SwitchToRegularNetwork();
        void GoToWifiActivity();
        void SwitchToThetaWifi(string thetaName);
    }
}
