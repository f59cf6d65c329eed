namespace Common.Models
{
    /// <summary>
    /// The kind of mark drawn on a photo.
    /// </summary>
    public enum EditMode
    {
        Freehand,
        Arrow,
        Box,
        Ellipse,
        Text,
        ArrowDraw = Arrow
    }
}
