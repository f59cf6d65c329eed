using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    /// <summary>
    /// A building revision. BaseID stays the same across revisions; ID is this revision's.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewBuilding
    {
        public int ID { get; set; }
        public int BaseID { get; set; }
        public string Name { get; set; }
        public int Revision { get; set; }
        public BuildingConstructionTypeEnum ConstructionType { get; set; }
        public bool Contains3D { get; set; }
        public string CachePath { get; set; }

        [DataMember(IsRequired = false)]
        public int? BuildingTransformID { get; set; }
    }
}
