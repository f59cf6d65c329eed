/*
 * Holds a domain name with an optional realm ID, where null means no realm is given.
 */
namespace Field.Service
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DomainManagement
    {
        public int? RealmID { get; set; }

        public string DomainName { get; set; }
    }
}
