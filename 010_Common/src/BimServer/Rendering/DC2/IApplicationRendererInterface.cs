using Common.DependencyServices;
using Xamarin.Forms;

namespace BimServer.Rendering.DC2
{
    /// <summary>
    /// What the Vulkan renderer calls on the view it draws for, around each frame.
    /// </summary>
    public interface IApplicationRendererInterface
    {
        void OnPreRender(IVulkanRenderer renderer, object commandBuffer, Rectangle rect);
        void OnDisplay(Rectangle rect, object commandBuffer);
        void OnPostRender();
    }
}
