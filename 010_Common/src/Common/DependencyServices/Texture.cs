using System;

namespace Common.DependencyServices
{
    /// <summary>
    /// An image the renderer has (or will have) on the GPU. Source names where it came from.
    /// </summary>
    public abstract class Texture : IDisposable
    {
        protected Texture(int width, int height, string source)
        {
            Width = width;
            Height = height;
            Source = source;
        }

        public int Width { get; protected set; }
        public int Height { get; protected set; }
        public string Source { get; protected set; }

        public abstract void Dispose();
    }
}
