namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// The capture (scan) that point groups came from.
    /// </summary>
    public class CaptureGroup
    {
        public int ID { get; set; }
    }
}
