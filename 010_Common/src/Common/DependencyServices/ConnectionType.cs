namespace Common.DependencyServices
{
    /// <summary>
    /// The kind of network the device is connected through; any connected network that is not
    /// Wi-Fi counts as Cellular.
    /// </summary>
    public enum ConnectionType
    {
        None,
        WiFi,
        Cellular
    }
}
