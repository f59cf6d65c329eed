/*
 * Overrides a filter by naming the field to filter and the FieldSetting to apply to it, plus an
 * integer ID.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class OverrideFilterSettings
    {
        public string FilterField { get; set; }

        public FieldSetting Filter { get; set; }

        public int ID { get; set; }
    }
}
