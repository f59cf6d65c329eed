namespace Common.Utilities
{
    /// <summary>
    /// Helpers for pages, imported with <c>using static</c> by platform renderers; the first
    /// commit's files call no member of it.
    /// </summary>
    public static class PageHelper
    {
    }
}
