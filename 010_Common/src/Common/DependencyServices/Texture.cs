using System;
using System.IO;
using StbImageSharp;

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

        /// <summary>
        /// Decodes an image (png, jpeg, ...) in its own channels; source names it in the error
        /// when it can't be read.
        /// </summary>
        public static ImageResult DecodeImageStream(Stream stream, in string source)
        {
            var name = source;
            return DecodeImageStream(stream, ref name, ColorComponents.Default);
        }

        /// <summary>
        /// Decodes an image into the given channels; an unnamed source is named "stream".
        /// </summary>
        public static ImageResult DecodeImageStream(Stream stream, ref string source, ColorComponents components)
        {
            if (string.IsNullOrEmpty(source))
            {
                source = "stream";
            }
            if (stream == null)
            {
                throw new InvalidDataException($"No image data for {source}");
            }
            try
            {
                return ImageResult.FromStream(stream, components);
            }
            catch (Exception e) when (!(e is InvalidDataException))
            {
                throw new InvalidDataException($"The image {source} can't be read: {e.Message}", e);
            }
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
