namespace Common.Overlay
{
    /// <summary>
    /// How text signs are drawn: as a dot at the sign's position without its text (None, Dot and
    /// NoText are one mode: the renderer skips the text, a tap is measured to the point), as full
    /// text on a plate on a stem (Full is Lollipop: a tap anywhere along the plate hits it) or as
    /// bare text along its line (markup labels).
    /// </summary>
    public enum TextDrawingMode
    {
        None,
        Dot = None,
        NoText = None,
        Full,
        Lollipop = Full,
        Line
    }
}
