namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// How a point group's points were stored: ColorMode 0 has no colours, 1 one intensity byte
    /// per point, 3 three RGB bytes per point.
    /// </summary>
    public class PointProcessingData
    {
        public int ColorMode { get; set; }
    }
}
