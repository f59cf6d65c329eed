namespace Common.Models
{
    /// <summary>
    /// What code outside the platform layer may ask about the device's state.
    /// </summary>
    public interface IPlatformInfo
    {
        bool IsInternetAvailable();
    }
}
