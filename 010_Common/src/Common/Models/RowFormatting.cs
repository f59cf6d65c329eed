namespace Common.Models
{
    /// <summary>
    /// How report lines are laid out: key and value in one row, or the value under the key
    /// (Wide). Automatic picks by the screen width; Header and Normal are the formats of the
    /// task report's column groups.
    /// </summary>
    public enum RowFormatting
    {
        Automatic,
        SingleRow,
        Wide,
        Header,
        Normal
    }
}
