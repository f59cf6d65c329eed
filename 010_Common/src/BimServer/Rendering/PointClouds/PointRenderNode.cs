using System;
using RalsaRo.Geometry3D;

namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// One patch of points at one level of detail: where it is (PatchOffset within its group,
    /// BoundingBox in the world), its GPU buffer once loaded, how much it is worth drawing now
    /// (Score) and the last image it was drawn into (DrawTimestamp).
    /// </summary>
    public class PointRenderNode : IDisposable
    {
        public PointGroup PointGroup { get; set; }
        public int Level { get; set; }
        public Float3 PatchOffset { get; set; }
        public AABB BoundingBox { get; set; }
        public double Score { get; set; }
        public ulong DrawTimestamp { get; set; }
        public GPUBufferSlot GPUBuffer { get; } = new GPUBufferSlot();

        public void Dispose()
        {
            GPUBuffer.Dispose();
        }
    }
}
