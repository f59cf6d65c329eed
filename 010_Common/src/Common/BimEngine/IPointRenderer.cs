namespace Common.BimEngine
{
    /// <summary>
    /// The platform's point cloud renderer, as the renderer hands it out.
    /// </summary>
    public interface IPointRenderer
    {
    }
}
