/*
 * Disposable host contract exposing a native window handle plus width and height.
 */
using System;

namespace Common.Droid.VKRenderer.DVkCore
{
    public interface IVulkanAppHost : IDisposable
    {
        IntPtr WindowHandle { get; }
        int Width { get; }
        int Height { get; }
    }
}
