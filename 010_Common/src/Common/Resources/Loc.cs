namespace Common.Resources
{
    /// <summary>
    /// Keys of texts that code names by member (<c>L.T(nameof(Loc.Back))</c>), so a key is written
    /// once. Each key is the English text.
    /// </summary>
    public static class Loc
    {
        public const string Back = "Back";
    }
}
