namespace Common.Utilities
{
    /// <summary>
    /// The names of the app's icon images, for code that picks an icon by name (toolbar items,
    /// action sheets, button groups). Strings, so they serve both <c>string</c> and <c>ImageSource</c>.
    /// </summary>
    public static class IconSet
    {
        public const string Download = "Download.png";
        public const string Duplicate = "Duplicate.png";
        public const string FilterSmall = "FilterSmall.png";
        public const string Plus = "Plus.png";
    }
}
