using System.Collections.Generic;
using System.IO;
using Common.Overlay;
using RalsaRo.Geometry3D;

namespace Common.DependencyServices
{
    /// <summary>
    /// The platform's OpenGL ES renderer, as the views that draw through it see it.
    /// </summary>
    public interface IOpenGlRenderer
    {
        /// <summary>
        /// Makes the view the renderer draws into; onDisplay draws each frame.
        /// </summary>
        MR.Gestures.ContentView Init(System.Action<Xamarin.Forms.Rectangle> onDisplay, bool depthBuffer, System.Action onPostRender = null);
        void RequestRefresh();
        void Clear(float r, float g, float b, bool depthstencil);
        Texture CreateTexture(Stream data, string source);
        void Render3DDisks(Double4x4 viewProjection, List<Double3> positions, double scale, Xamarin.Forms.Color color);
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
