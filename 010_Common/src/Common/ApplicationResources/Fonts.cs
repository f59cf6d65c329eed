namespace Common.ApplicationResources
{
    /// <summary>
    /// The font families the app's texts use (FontFamily of labels and spans): the platform's
    /// regular and medium weights of its sans-serif face.
    /// </summary>
    public static class Fonts
    {
        public const string RegularFamilyName = "sans-serif";
        public const string MediumFamilyName = "sans-serif-medium";
    }
}
