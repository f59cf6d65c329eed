using RalsaRo.Geometry3D;

namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// The points of one capture placed in the world: WorldTransform takes them to world space,
    /// and Scales[level] turns a level's 16-bit positions into metres.
    /// </summary>
    public class PointGroup
    {
        public CaptureGroup CaptureGroup { get; set; }
        public PointProcessingData ProcessingData { get; set; } = new PointProcessingData();
        public Double4x4 WorldTransform { get; set; } = Double4x4.Identity;
        public double[] Scales { get; set; } = new double[0];
    }
}
