using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    /// <summary>
    /// A room of a level. Triangles is the floor in room space as XML: space-separated x y pairs in
    /// "coords" and triangle corner "indices".
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class ViewRoom
    {
        public string UniqueID { get; set; }
        public string Name { get; set; }
        public string RoomNumber { get; set; }
        public double MinElevation { get; set; }
        public double MaxElevation { get; set; }

        [DataMember(IsRequired = false)]
        public string Triangles { get; set; }

        [DataMember(IsRequired = false)]
        public List<ViewElementParameter> Parameters { get; set; }
    }
}
