namespace Field.Service
{
    /// <summary>
    /// Texts shared with the server's forms.
    /// </summary>
    public static class APP_Constants
    {
        /// <summary>
        /// The separator between the parts of a location on one line (building, level, room).
        /// </summary>
        public const string DalahastSquareAsString = " \u25A0 ";
    }
}
