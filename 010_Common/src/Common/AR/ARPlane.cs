using System.Collections.Generic;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;

namespace Common.AR
{
    /// <summary>
    /// A flat surface the AR tracking found (floor or wall), in world space: its centre, its
    /// extent along its own axes, its normal, and its outline as a fan of triangles.
    /// </summary>
    public class ARPlane
    {
        public Double3 Center { get; set; }
        public Double2 Extents { get; set; }
        public Double3 Normal { get; set; }
        public List<Float3> BoundaryTriangles { get; set; } = new List<Float3>();
    }
}
