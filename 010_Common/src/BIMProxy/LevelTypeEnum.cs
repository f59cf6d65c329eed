namespace BIMProxy
{
    /// <summary>
    /// A real level comes from the model; placed and planning levels are set up on the site.
    /// </summary>
    public enum LevelTypeEnum
    {
        REAL = 0,
        Placed = 1,
        Planning = 2
    }
}
