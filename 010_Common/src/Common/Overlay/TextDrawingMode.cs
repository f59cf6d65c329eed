namespace Common.Overlay
{
    /// <summary>
    /// How text signs are drawn: not at all, as a dot at the sign's position, as full text on a
    /// plate, as bare text along its line (markup labels), as a dot on a stem (lollipop) or as a
    /// plate without its text.
    /// </summary>
    public enum TextDrawingMode
    {
        None,
        Dot,
        Full,
        Line,
        Lollipop,
        NoText
    }
}
