/*
 * The link between shared views and the platform's Vulkan renderer. It covers drawing a frame into
 * a rectangle, pausing and resuming the render loop, reading the back buffer as a texture or JPEG,
 * instrumentation, and drawing and uploading colored 2D meshes.
 */
using System.Collections.Generic;
using BimServer.Rendering.DC2;
using Common.Overlay;
using Xamarin.Forms;

namespace Common.DependencyServices
{
    /// <summary>
    /// The platform's Vulkan renderer, as the views that draw through it see it.
    /// </summary>
    public interface IVulkanRenderer
    {
        void OnInstanceReady();
        /// <summary>
        /// Each display call receives the rectangle to draw into, along with the application
        /// renderer and the render graph to draw with.
        /// </summary>
        void OnDisplay(Rectangle rect, IApplicationRendererInterface applicationRenderer, IRenderGraph renderGraph);
        void RequestRefresh();
        double PhysicalPixelScale();
        void PauseRenderLoop();
        void ResumeRenderLoop();
        void SetStencilHandler(List<PolygonOverlayElement> zonePolygons);
        void SetIsMeasuring(bool isMeasuring);
        bool HasRecreatedSwapChain();
        bool IsUsingRenderGraph();
        Texture BackBufferToTexture();
        byte[] BackBufferToJpeg();
        void EnableInstrumentation();
        void DisableInstrumentation();
        IInstrumentation GetInstrumentation();
        void Render2DMeshes(Colored2DMeshBase[] meshes, object commandBuffer, bool doDepthTest, bool doBlending);
        Colored2DMeshGPU UploadGpuMesh(Colored2DMesh mesh);
    }
}
