namespace Common.Constants
{
    /// <summary>
    /// Fixed values the server uses.
    /// </summary>
    public static class WebBimServerData
    {
        /// <summary>
        /// The responsible role ID that means "no responsible".
        /// </summary>
        public const int Responsible_Role_None = 0;
    }
}
