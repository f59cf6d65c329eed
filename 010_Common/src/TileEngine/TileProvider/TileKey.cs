namespace TileEngine.TileProvider
{
    /// <summary>
    /// One tile of a provider: column X and row Y at zoom Level.
    /// </summary>
    public struct TileKey
    {
        public int X;
        public int Y;
        public int Level;

        public TileKey(int x, int y, int level)
        {
            X = x;
            Y = y;
            Level = level;
        }

        public override string ToString() => $"{Level}-{X}-{Y}";
    }
}
