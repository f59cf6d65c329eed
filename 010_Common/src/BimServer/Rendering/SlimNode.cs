using RalsaRo.Geometry3D;

namespace BimServer.Rendering
{
    /// <summary>
    /// One part of a building's 3D model as the viewer loads it: the model file holding its
    /// geometry and the box it occupies in site space. The platform renderer uploads the geometry
    /// and keeps its GPU state with the node.
    /// </summary>
    public class SlimNode
    {
        public string FilePath { get; set; }

        public AABB WorldBoundingBox { get; set; }

        /// <summary>
        /// Size of the node's file, so the renderer can budget memory before loading it.
        /// </summary>
        public long MemoryUsageKb { get; set; }

        /// <summary>
        /// Set by the renderer when the node was hidden behind others in the last frame.
        /// </summary>
        public bool OccludedLastFrame { get; set; }

        /// <summary>
        /// GPU buffers of the node, owned by the platform renderer.
        /// </summary>
        public object GPUBuffers { get; set; }
    }
}
