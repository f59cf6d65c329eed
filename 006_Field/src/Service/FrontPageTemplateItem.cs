/*
 * Names a front page template by its integer ID and display name, both plain settable properties.
 */
using System.Diagnostics.CodeAnalysis;

namespace Field.Service
{
    [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
    [System.Reflection.Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class FrontPageTemplateItem
    {
        public int ID { get; set; }

        public string Name { get; set; }
    }
}
