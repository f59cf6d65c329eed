using Newtonsoft.Json;

namespace Field.Service
{
    /// <summary>
    /// Defines the orientation of a page. Use to set protrait orientation on a ContentPage (default) and Landscape orientation on CompActionPage.
    /// </summary>

    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public enum OrientationEnum
    {
        /// <summary>
        /// Portrait is 0 and is therefore the default for an unset field.
        /// </summary>
        Portrait,
        Landscape
    }
}
