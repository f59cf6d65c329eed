/*
 * Contract for a pass that renders from a color texture and a depth texture.
 */
namespace Common.Droid.GLRenderer
{
    interface ResolvePassRenderProgram
    {
        void Render(GLTexture colorTexture, GLTexture depthTexture);
    }
}
