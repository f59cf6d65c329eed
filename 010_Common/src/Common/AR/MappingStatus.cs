namespace Common.AR
{
    /// <summary>
    /// Where matching the phone's surroundings to the model stands: collecting data, matching it
    /// (no new data is taken meanwhile), or done.
    /// </summary>
    public enum MappingStatus
    {
        Collecting,
        Mapping,
        Mapped
    }
}
