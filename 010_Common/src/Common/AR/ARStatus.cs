namespace Common.AR
{
    /// <summary>
    /// Why augmented reality could not start.
    /// </summary>
    public enum ARStatus
    {
        NoCameraFound,
        InstallARError,
        InitError
    }
}
