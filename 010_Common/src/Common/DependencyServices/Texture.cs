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

        /// <summary>
        /// Set by the platform renderer: makes a GPU texture of width x height from an image
        /// resource.
        /// </summary>
        public static Func<int, int, string, Texture> PlaceHolderFactory { get; set; }

        /// <summary>
        /// A texture to show until the real one exists; without a renderer it holds only its size.
        /// </summary>
        public static Texture CreatePlaceHolderTexture(int width, int height, string resource)
        {
            return PlaceHolderFactory?.Invoke(width, height, resource) ?? new PlaceHolderTexture(width, height, resource);
        }

        sealed class PlaceHolderTexture : Texture
        {
            public PlaceHolderTexture(int width, int height, string source) : base(width, height, source)
            {
            }

            public override void Dispose()
            {
            }
        }
    }
}
