using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace BIMProxy
{
    /// <summary>
    /// A node of the drawing tree: a site, building, level, folder or drawing, with its children.
    /// </summary>
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class DrawingHierarchyItem
    {
        public DrawingHierarchyTypeEnum Type { get; set; }
        public string Label { get; set; }
        public int BuildingBaseID { get; set; }
        public string LevelExternalID { get; set; }
        public double? Elevation { get; set; }
        public int DrawingID { get; set; }

        [DataMember(IsRequired = false)]
        public int? DefaultDrawingID { get; set; }

        [DataMember(IsRequired = false)]
        public ViewDrawing Drawing { get; set; }

        [DataMember(IsRequired = false)]
        public List<DrawingHierarchyItem> Children { get; set; }
    }
}
