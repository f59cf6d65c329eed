namespace BimServer.Rendering.PointClouds
{
    /// <summary>
    /// A point cloud image drawn over several frames: Progress counts the frames so far, Budget
    /// is the number of points this frame may still draw, and Done is set once a frame has used
    /// up its budget.
    /// </summary>
    public class ProgressiveState
    {
        public int Progress { get; set; }
        public int Budget { get; set; }
        public bool Done { get; set; }
    }
}
