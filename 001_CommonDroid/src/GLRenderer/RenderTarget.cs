/*
 * Disposable render target: bind it, optionally clearing color and depth, and read its size and
 * color texture.
 */
using System;

namespace Common.Droid.GLRenderer
{
    interface RenderTarget : IDisposable
    {
        void Bind();
        void BindAndClear(float r, float g, float b, float a, float depth);
        int Width { get; }
        int Height { get; }
        Common.DependencyServices.Texture ColorTexture { get; }
    }
}
