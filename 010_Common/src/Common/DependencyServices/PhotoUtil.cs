namespace Common.DependencyServices
{
    /// <summary>
    /// Photo settings of the app.
    /// </summary>
    public static class PhotoUtil
    {
        const string AutoSaveToAlbumKey = "AutoSaveToAlbumEnabled";

        /// <summary>
        /// When on, photos taken in the app are saved to the device's album as well.
        /// </summary>
        public static bool AutoSaveToAlbumEnabled
        {
            get => AppSettings.GetBoolean(AutoSaveToAlbumKey);
            set => AppSettings.SetBoolean(AutoSaveToAlbumKey, value);
        }
    }
}
