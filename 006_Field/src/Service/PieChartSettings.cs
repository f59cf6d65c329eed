/*
 * Pie chart settings with an optional division count; null means no count was given.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class PieChartSettings
    {
        public int? DivisionCount { get; set; }
    }
}
