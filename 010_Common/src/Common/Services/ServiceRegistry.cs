namespace Common.Services
{
    /// <summary>
    /// The app's shared services, imported with <c>using static</c> by the platform renderers; the
    /// first commit's files call no member of it.
    /// </summary>
    public static class ServiceRegistry
    {
    }
}
