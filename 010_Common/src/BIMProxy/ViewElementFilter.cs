/*
 * Carries one element filter record from the BIM proxy, with its name, icon bytes and revision.
 */
using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    /// <summary>
    /// A saved 3D-viewer filter; Descriptor is the filter's XML.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewElementFilter
    {
        public int ID { get; set; }
        public int? BaseBuildingID { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// GetBaseFilter passes this string to its success callback with the filter, and passes
        /// null for both when no filter comes back.
        /// </summary>
        public string Descriptor { get; set; }
        public byte[] Icon { get; set; }

        [DataMember(IsRequired = false)]
        public int Revision { get; set; }
    }
}
