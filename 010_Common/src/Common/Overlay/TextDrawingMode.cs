namespace Common.Overlay
{
    /// <summary>
    /// How text signs are drawn: not at all, as a dot at the sign's position, as full text on a
    /// plate, or as bare text along its line (markup labels).
    /// </summary>
    public enum TextDrawingMode
    {
        None,
        Dot,
        Full,
        Line
    }
}
