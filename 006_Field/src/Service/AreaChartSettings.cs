/*
 * Holds one optional flag, IsNormalized, which is null when not given.
 */
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class AreaChartSettings
    {
        public bool? IsNormalized { get; set; }
    }
}
