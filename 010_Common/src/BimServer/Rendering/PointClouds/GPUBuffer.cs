namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// One packet of points on the GPU: the renderer's buffers and how many points they hold.
    /// </summary>
    public class GPUBuffer
    {
        public GPUBufferInterface Buffer { get; set; }
        public int PointCount { get; set; }
    }
}
