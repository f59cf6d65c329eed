/*
 * Holds two optional chart settings, a division count and a normalization flag, both null when not
 * given.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class BarChartSettings
    {
        public int? DivisionCount { get; set; }

        public bool? IsNormalized { get; set; }
    }
}
