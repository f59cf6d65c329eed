using System.Collections.Generic;
using Common.Overlay;

namespace Common.DependencyServices
{
    /// <summary>
    /// The platform's OpenGL ES renderer, as the views that draw through it see it.
    /// </summary>
    public interface IOpenGlRenderer
    {
        void RequestRefresh();
        double PhysicalPixelScale();
        void SetStencilHandler(List<PolygonOverlayElement> zonePolygons);
        Texture BackbufferToTexture();
        byte[] BackbufferToJpeg();
        void EnableInstrumentation();
        void DisableInstrumentation();
        IInstrumentation GetInstrumentation();
    }
}
