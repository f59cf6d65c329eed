namespace Common
{
    /// <summary>
    /// The tile pyramid of a drawing as its manifest gives it: the full image size in pixels and
    /// the tile size.
    /// </summary>
    public class TilemapMetaData
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public int TileSize { get; set; } = 256;
    }
}
