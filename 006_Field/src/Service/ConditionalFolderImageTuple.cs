/*
 * Pairs an element unique ID with a flag for whether it contains files; the empty constructor
 * leaves both at defaults.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ConditionalFolderImageTuple
    {
        public ConditionalFolderImageTuple()
        {
        }

        public string ElementUniqueID { get; set; }

        public bool ContainsFiles { get; set; }
    }
}
