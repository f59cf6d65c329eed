using System.Collections.Generic;

namespace BimServer.Shared.Lucene.Model
{
    /// <summary>
    /// A room of the building model as the room index holds it, found by its unique ID. Triangles
    /// is the floor in room space as XML: space-separated x y pairs in "coords" and triangle
    /// corner "indices". Elevations are in site units.
    /// </summary>
    public class LuceneRoom
    {
        public string UniqueID { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public string Triangles { get; set; }
        public double MinElevation { get; set; }
        public double MaxElevation { get; set; }

        /// <summary>
        /// The room's parameters, by name.
        /// </summary>
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>();
    }
}
