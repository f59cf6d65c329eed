namespace Common.DependencyServices
{
    /// <summary>
    /// The platform's renderer of the 3D model (its SlimNodes), as the OpenGL renderer creates it.
    /// </summary>
    public interface ISlimRenderer
    {
    }
}
