/*
 * Same shape as KeyValue, a key and value string pair; the upload types use lists of it for their
 * metadata.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class KeyValueShared
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
