/*
 * Creates a GL 2D texture either from an encoded image stream or from streamed numeric data,
 * recording its handle, size and texture unit. The image path decodes with BitmapFactory, rejects
 * images above DC2Render.GetStaticLimit(), uploads RGBA on unit 1 with linear filtering and
 * unbinds. The data path lays elements in rows of up to 1024 texels with nearest filtering.
 * Dispose only queues the handle on GLDisposeQueue, so it can be called off the GL thread.
 */
using System;
using System.Drawing;
using System.IO;
using Android.Graphics;
using Bitmap = Android.Graphics.Bitmap;
using Rect = Android.Graphics.Rect;
using PixelFormat = OpenTK.Graphics.ES30.PixelFormat;
using Java.Nio;
using OpenTK.Graphics.ES30;
using TileEngine.Core;
using BimServer.Rendering.DC2;

namespace Common.Droid.GLRenderer
{
    internal class TextureWrapper
    {
        public int Handle;
        private readonly TextureUnit TexUnit;

        public int Width;
        public int Height;

        public TextureWrapper(Stream stream)
        {
            // Premultiplication is off, so color channels reach the texture without being scaled
            // by alpha.
            BitmapFactory.Options decodeOptions = new BitmapFactory.Options()
            {
                InPremultiplied = false
            };

            try
            {
                // Reading Length only probes the stream, so a null or disposed stream fails as
                // ObjectDisposedException before decoding.
                var streamLength = stream.Length;
            }
            catch (NullReferenceException) { throw new ObjectDisposedException("TextureWrapper stream has been disposed."); }
            catch (ObjectDisposedException) { throw new ObjectDisposedException("TextureWrapper stream has been disposed."); }

            var image = BitmapFactory.DecodeStream(stream, null, decodeOptions);

            if (image == null)
            {
                throw new Exception("Could not decode image");
            }

            int imageSize = image.ByteCount;

            // The check uses the decoded byte count, so a small compressed file that expands past
            // the limit is still refused.
            if (imageSize > DC2Render.GetStaticLimit()) //image is too big for memory, just fallback to tile rendering.
            {
                image.Dispose();
                throw new InsufficientMemoryException($"Image is too large for DC2 rendering: {imageSize} bytes (defaulting to tiles)");
            }

            Width = image.Width;
            Height = image.Height;

            ByteBuffer buffer = ByteBuffer.Allocate(image.ByteCount);

            image.CopyPixelsToBuffer(buffer);

            // CopyPixelsToBuffer leaves the position at the end, so Rewind is needed for Get to
            // start at the first byte.
            buffer.Rewind();

            byte[] imageData = new byte[image.ByteCount];
            buffer.Get(imageData);

            buffer.Dispose();
            image.Dispose();

            GL.GenTextures(1, out Handle);

            GL.ActiveTexture(TexUnit = TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, Handle);

            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, Width, Height, 0, PixelFormat.Rgba, PixelType.UnsignedByte, imageData);

            //Set filtering for scaling up and clamping coordinates
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            // Unbinding keeps later texture calls on unit 1 from altering this texture.
            GL.BindTexture(TextureTarget.Texture2D, 0);
        }


        public void Dispose()
        {
            GLDisposeQueue.DeleteTextures(Handle);
        }

        public TextureWrapper(StreamedDataSet dataSet, TextureUnit unit, OpenTK.Graphics.ES30.All internalFormat, OpenTK.Graphics.ES30.All pixelFormat, OpenTK.Graphics.ES30.All pixelType)
        {
            var dimensions = ComputeTextureDimensions(dataSet.Count, (PixelFormat)pixelFormat);

            Width = dimensions.Width;
            Height = dimensions.Height;

            GL.GenTextures(1, out Handle);

            // Unlike the image path, the texture stays bound on its unit after construction.
            GL.ActiveTexture(TexUnit = unit);
            GL.BindTexture(TextureTarget.Texture2D, Handle);

            // Requests Width*Height*Stride bytes: 2500 elements of stride 16 fill 1024x3 texels,
            // giving 49152 bytes, while GetBuffer reads only the data's own Size bytes and leaves
            // the rest zero.
            GL.TexImage2D(TextureTarget.Texture2D, 0, (PixelInternalFormat)internalFormat, Width, Height, 0, (PixelFormat)pixelFormat, (PixelType)pixelType, dataSet.GetBuffer(Width * Height * dataSet.Stride));

            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
        }
        public void Bind()
        {
            GL.ActiveTexture(TexUnit);
            GL.BindTexture(TextureTarget.Texture2D, Handle);
        }

        /// <summary>
        /// Row-major layout with 1024 per row: 2500 points give (1024, 3), while 1024 or fewer give
        /// one row, as 500 gives (500, 1).
        /// </summary>
        private (int Width, int Height) ComputeTextureDimensions(int dataPoints, PixelFormat format)
        {
            int maxTextureWidth = 1024;

            if (maxTextureWidth < dataPoints)
            {
                return ((int)Math.Ceiling((double)maxTextureWidth), (int)Math.Ceiling((double)dataPoints / (double)maxTextureWidth));
            }
            else
            {
                return ((int)dataPoints, 1);
            }
        }

    }
}
