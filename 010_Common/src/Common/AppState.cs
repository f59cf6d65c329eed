namespace Common
{
    /// <summary>
    /// Where the app is in its life cycle; raised by <see cref="ExtendedApplication.StateChanged"/>.
    /// </summary>
    public enum AppState
    {
        Start,
        Sleep,
        Background,
        Resume,
    }
}
