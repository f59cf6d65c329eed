namespace Common.DependencyServices
{
    /// <summary>
    /// Device services whose on/off state can be checked.
    /// </summary>
    public enum Service
    {
        Location
    }
}
