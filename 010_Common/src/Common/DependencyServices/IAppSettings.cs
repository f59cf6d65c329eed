namespace Common.DependencyServices
{
    /// <summary>
    /// Small key/value settings kept by the platform (Android: the "UserSettings" preferences).
    /// </summary>
    public interface IAppSettings
    {
        string GetString(string key, string defaultValue = "");
        void SetString(string key, string value);
        bool GetBool(string key, bool defaultValue = false);
        void SetBool(string key, bool value);
        int GetInteger(string key, int defaultValue = 0);
        void SetInteger(string key, int value);
    }
}
