/*
 * Holds a list of draft types; the list is null until a caller assigns one.
 */
using System.Collections.Generic;

namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class Drafts
    {
        public List<DraftTypeEnum> DraftTypes { get; set; }
    }
}
