namespace Common.Extensions
{
    public enum ScreenOrientation
    {
        Unknown,
        Portrait,
        Landscape,
    }
}
