using System.Collections.Generic;
using System.Linq;
using RalsaRo.Geometry3D;

namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// The point cloud as the renderer walks it: its nodes, best score first, the box around
    /// all of them, the point size and whether points far away are scaled along a sigmoid.
    /// </summary>
    public class PointCloudAccelerationStructure
    {
        public List<PointRenderNode> Nodes { get; set; } = new List<PointRenderNode>();
        public AABB BoundingBox { get; set; }
        public double PointSize { get; set; } = 1;
        public bool UseSigmoidPrioritization { get; set; }

        public IEnumerable<PointRenderNode> RenderNodesByScore => Nodes.OrderByDescending(n => n.Score);
    }
}
