using System.Collections.Generic;
using Common.Overlay;
using RalsaRo.Geometry3D;

namespace Common.DependencyServices
{
    /// <summary>
    /// The platform's OpenGL ES renderer, as the views that draw through it see it.
    /// </summary>
    public interface IOpenGlRenderer
    {
        void RequestRefresh();
        void RunInContext(System.Action action);
        double PhysicalPixelScale();
        void SetStencilHandler(List<PolygonOverlayElement> zonePolygons);
        Texture BackbufferToTexture();
        byte[] BackbufferToJpeg();
        void EnableInstrumentation();
        void DisableInstrumentation();
        IInstrumentation GetInstrumentation();
        void RenderEquirectangularTexture(Double4x4 viewProjection, Texture texture, Double4 rotation, double scale = 1, double alpha = 1);
    }
}
