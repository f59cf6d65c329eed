using RalsaRo.Geometry2D;

namespace Common.DependencyServices
{
    /// <summary>
    /// What a 2D frame shows, handed to the renderer's passes: the map area in view, the zoom
    /// level and device pixels per layout unit, and which swapchain image and frame slot the
    /// frame is recorded for.
    /// </summary>
    public class Drawing2DInfo
    {
        public AABS MapSpaceBBox { get; set; }
        public double ZoomLevel { get; set; }
        public double PixelScale { get; set; }
        public uint SwapchainImageIndex { get; set; }
        public uint FrameInFlightIndex { get; set; }
    }
}
