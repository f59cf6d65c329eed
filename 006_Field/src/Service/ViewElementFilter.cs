/*
 * Describes a named element filter with an optional base building, a descriptor, raw icon bytes
 * and a Revision number; only Revision is flagged optional for data-contract serialization.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewElementFilter
    {
        public int ID { get; set; }
        public int? BaseBuildingID { get; set; }
        public string Name { get; set; }
        public string Descriptor { get; set; }
        public byte[] Icon { get; set; }
        [DataMember(IsRequired = false)]
        public int Revision { get; set; }
    }
}
