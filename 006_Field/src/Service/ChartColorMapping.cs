/*
 * Maps one string Key to a Color string, and no color format is checked here.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ChartColorMapping
    {
        public string Color { get; set; }

        public string Key { get; set; }
    }
}
