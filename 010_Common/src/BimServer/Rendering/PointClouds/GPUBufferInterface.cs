namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// The platform renderer's GPU copy of one packet of points.
    /// </summary>
    public interface GPUBufferInterface
    {
    }
}
