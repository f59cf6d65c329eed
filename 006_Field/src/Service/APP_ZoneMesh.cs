/*
 * Holds a mesh as flat Indices and Positions lists plus contours, and nothing here checks their
 * lengths against each other.
 */
using System.Collections.Generic;
using System.Reflection;


namespace Field.Service
{
    [Obfuscation(Feature = "renaming", Exclude = true, ApplyToMembers = true)]
    public class APP_ZoneMesh
    {

        public List<int> Indices { get; set; }

        public List<double> Positions { get; set; }

        public List<APP_MeshContour> MeshContours { get; set; }
    }
}
