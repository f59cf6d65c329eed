namespace Common.Overlay
{
    /// <summary>
    /// What an overlay element shows, so elements of one kind can be found again among the
    /// drawing's overlays.
    /// </summary>
    public enum OverlayElementType
    {
        None,
        Room,
        Zone,
        Wall,
        Door,
        KeyFramed
    }
}
