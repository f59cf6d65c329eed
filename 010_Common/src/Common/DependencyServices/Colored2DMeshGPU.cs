namespace Common.DependencyServices
{
    /// <summary>
    /// A 2D mesh uploaded by the platform renderer.
    /// </summary>
    public abstract class Colored2DMeshGPU : Colored2DMeshBase
    {
        public int VertexCount { get; set; }
    }
}
