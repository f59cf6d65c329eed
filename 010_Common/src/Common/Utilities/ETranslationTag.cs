namespace Common.Utilities
{
    /// <summary>
    /// Texts named by a tag instead of by their English text: <c>L.T(ETranslationTag.No_connection)</c>.
    /// The English text is the tag's name with each '_' read as a space.
    /// </summary>
    public enum ETranslationTag
    {
        Cancel,
        Checklists,
        Download_failed,
        Downloading,
        Error,
        No_checklists,
        No_connection,
        Preparing_properties,
        Retry,
    }
}
