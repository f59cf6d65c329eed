/*
 * A plain pair of key and value strings; nothing here checks for null or duplicate keys.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class KeyValue
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
