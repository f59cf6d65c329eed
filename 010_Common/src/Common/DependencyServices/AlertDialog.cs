namespace Common.DependencyServices
{
    /// <summary>
    /// The shared native alert, as distinct from Android's own AlertDialog (platform code names it
    /// through an alias). Alerts are shown through <see cref="IAppUtils.DisplayAlert"/> with
    /// <see cref="AlertButton"/>s; the first commit's files call no member of this type.
    /// </summary>
    public static class AlertDialog
    {
    }
}
