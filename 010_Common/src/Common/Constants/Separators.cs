namespace Common.Constants
{
    /// <summary>
    /// Separators used in stored keys and IDs.
    /// </summary>
    public static class Separators
    {
        /// <summary>
        /// Between the parts of a compound ID or key, e.g. project ID and user hash.
        /// </summary>
        public const string ID = "_";

        /// <summary>
        /// Between a settings key's prefix and the setting's name.
        /// </summary>
        public const string Key = ".";
    }
}
