namespace Common.DependencyServices
{
    /// <summary>
    /// The passes a Vulkan frame is recorded into; built by the platform renderer.
    /// </summary>
    public interface IRenderGraph
    {
    }
}
