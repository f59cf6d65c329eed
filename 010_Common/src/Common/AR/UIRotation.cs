namespace Common.AR
{
    /// <summary>
    /// How far the user interface is turned clockwise from the camera image's natural orientation.
    /// </summary>
    public enum UIRotation
    {
        None = 0,
        CW90 = 90,
        CW180 = 180,
        CW270 = 270
    }
}
