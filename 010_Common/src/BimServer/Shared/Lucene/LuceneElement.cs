using System.Collections.Generic;

namespace BimServer.Shared.Lucene
{
    /// <summary>
    /// A model element as the element index holds it. ElementID is the element's number in the
    /// model; the 3D view draws each element in a colour made from it, hence RenderColor. Centre,
    /// size and rotation (radians about the vertical axis) describe its bounding box in site space,
    /// Y up.
    /// </summary>
    public class LuceneElement
    {
        public int ElementID { get; set; }
        public int RenderColor => ElementID;
        public string UniqueID { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }

        /// <summary>
        /// Where the element sits in the model tree, e.g. "Level 1/Walls".
        /// </summary>
        public string Hierarchy { get; set; }

        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double CenterZ { get; set; }
        public double SizeX { get; set; }
        public double SizeY { get; set; }
        public double SizeZ { get; set; }
        public double Rotation { get; set; }

        public double MinY => CenterY - SizeY / 2;
        public double MaxY => CenterY + SizeY / 2;

        /// <summary>
        /// The element's parameters, by name.
        /// </summary>
        public Dictionary<string, string> Properties { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Built-in values such as category and type, by name.
        /// </summary>
        public Dictionary<string, string> NativeProperties { get; } = new Dictionary<string, string>();
    }
}
