/*
 * Wraps an OpenGL texture handle. A texture is made in one of two ways. The factory methods create
 * GL storage at once and wrap the new handle. Create instead decodes images into CPU-side
 * BitmapData and leaves Handle at -1 until the first Bind. That Bind generates the handle, uploads
 * one 2D image or six cube faces, sets linear filtering and clamping, and frees the CPU copies;
 * later Binds only bind. The static supportsNPOTCubemaps flag is set by Bind from
 * Renderer.Extensions and read by Create, so six-face sets are scaled to powers of two until some
 * texture has been bound on a device reporting the extension.
 */
using Android.Graphics;
using Android.Opengl;
using OpenTK.Graphics.ES20;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using Vulkan;
using Al = OpenTK.Graphics.ES30.All;
using Java.Nio;
using StbImageSharp;
using Common;
using Common.DependencyServices;
using PixelFormat = OpenTK.Graphics.ES20.PixelFormat;

namespace Common.Droid.GLRenderer
{
    public class GLTexture : Texture
    {
        public TextureTarget Target;
        /// <summary>
        /// True only when Create received exactly six images; Bind then uploads each entry as a
        /// cube face.
        /// </summary>
        protected bool cubemap;
        /// <summary>
        /// Set by Dispose; after that, Bind returns without touching GL.
        /// </summary>
        private bool disposed;
        private static bool FallbackToStbImage;
        /// <summary>
        /// Static and shared by all instances; Bind can set it to true, and nothing shown clears
        /// it.
        /// </summary>
        private static bool supportsNPOTCubemaps;

        /// <summary>
        /// -1 means no GL texture exists yet; Bind treats that as the signal to create and upload
        /// one.
        /// </summary>
        public int Handle = -1;
        /// <summary>
        /// Pixel data waiting for the first Bind; it is emptied after upload and is null for
        /// textures that wrap an existing handle.
        /// </summary>
        protected List<BitmapData> bitmaps = new List<BitmapData>();

        /// <summary>
        /// One image waiting for upload, held either as an Android Bitmap or as raw bytes in Format
        /// with Width and Height.
        /// </summary>
        protected class BitmapData
        {
            public int Width;
            public int Height;
            public byte[] Data;
            public Bitmap Bitmap;
            public PixelFormat Format;
            /// <summary>
            /// Rows of Data are taken to be padded to this many bytes when uploaded; Create lowers
            /// it to 1 for RGB data.
            /// </summary>
            public int UnpackAlignment = 4;

            // gl requires textures to be power of two
            public void ScaleToPOT()
			{
                // An Android Bitmap is first turned into raw bytes labelled RGBA, so the resize
                // below only has to handle byte arrays.
                if(Bitmap != null){
                    var buffer = Java.Nio.ByteBuffer.Allocate(Bitmap.ByteCount);
                    Bitmap.CopyPixelsToBuffer(buffer);
                    buffer.Rewind();
                    Data = new byte[Bitmap.ByteCount];
                    buffer.Get(Data);
                    buffer.Dispose();
                    Bitmap.Dispose();
                    Bitmap = null;
                    Format = PixelFormat.Rgba;
				}
                if (Data != null)
                {
                    int sourceWidth = Width;
                    int sourceHeight = Height;

                    // Bytes per pixel: 4 for Rgba, 3 for Rgb, and 1 for any other format.
                    int componentCount = 1;
                    if (Format == PixelFormat.Rgba) { componentCount = 4; }
                    else if (Format == PixelFormat.Rgb) { componentCount = 3; }

                    // Target size is the largest power of two not above the source size, with a
                    // minimum of 2. For example, 300x200 becomes 256x128, while 256x256 is left as
                    // it is and skips the copy.
                    int width = 2;
                    int height = 2;
                    while (width * 2 <= sourceWidth) width *= 2;
                    while (height * 2 <= sourceHeight) height *= 2;

                    if (width != sourceWidth || height != sourceHeight)
                    {
                        var data = new byte[width * height * componentCount];
                        // perform image resizing
                        int last_row = -1;
                        for (int y = 0; y < height; y++)
                        {
                            // Nearest-neighbour sampling through integer division. dy is the byte
                            // offset of the source row and dy2 is the byte offset of the
                            // destination row.
                            int dy = (y * sourceHeight / height) * sourceWidth * componentCount;
                            int dy2 = y * width * componentCount;
                            //as an optimization, instead of copying a lot of rows repeatedly, only copy it the first time it comes up
                            if (dy == last_row)
                            {
                                //copy it from above rather than from the original source
                                System.Buffer.BlockCopy(data, dy2 - width * componentCount, data, dy2, width * componentCount);
                            }
                            else
                            {
                                last_row = dy;
                                for (int x = 0; x < width; x++)
                                {
                                    // Source column is x * sourceWidth / width; with 300 scaled to
                                    // 256, x = 255 reads column 298.
                                    int ax = ((x * sourceWidth / width) * componentCount) + dy;
                                    int ax2 = (x * componentCount) + dy2;
                                    for (int c = componentCount; c > 0; c--)
                                    {
                                        data[ax2++] = Data[ax++];
                                    }
                                }
                            }
                        }

                        Width = width;
                        Height = height;
                        Data = data;
                    }
                }
            }

            /// <summary>
            /// Drops the byte array and releases any Android Bitmap still held.
            /// </summary>
            public void Dispose()
            {
                Data = null;
                Bitmap?.Dispose();
            }
        }

        /// <summary>
        /// Used only by Create; Handle stays -1 so the upload waits until the first Bind.
        /// </summary>
        private GLTexture(int w, int h, string src) : base(w, h, src)
        {
        }

        /// <summary>
        /// Wraps a handle that already has GL storage; bitmaps is null, so Bind only binds it.
        /// </summary>
        public GLTexture(int handle, int width, int height, string src, TextureTarget target = TextureTarget.Texture2D) : base(width, height, src)
        {
            Handle = handle;
            Target = target;
            bitmaps = null;
        }

        public override void Dispose()
        {
            try
            {
                // Set before cleanup so that Bind stops working even if the steps below throw; any
                // exception in this block is caught and ignored.
                disposed = true;
                if (Handle != -1)
                {
                    // The handle is passed to GLDisposeQueue rather than deleted here directly.
                    GLDisposeQueue.DeleteTextures(Handle);
                    Handle = -1;
                }
                if (bitmaps != null)
                {
                    foreach (var bmp in bitmaps)
                    {
                        bmp.Dispose();
                    }
                    bitmaps.Clear();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Allocates RGB storage with no initial pixels, sets the filters and edge clamping, and
        /// unbinds again so the caller's binding point is left at 0.
        /// </summary>
        public static GLTexture RGBTexture2D(int width, int height, TextureMinFilter minFilter, TextureMagFilter magFilter)
        {
            GL.GenTextures(1, out int handle);

            GL.BindTexture(TextureTarget.Texture2D, handle);
            GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgb, width, height, 0, PixelFormat.Rgb, PixelType.UnsignedByte, System.IntPtr.Zero);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            GL.BindTexture(TextureTarget.Texture2D, 0);

            return new GLTexture(handle, width, height, "", TextureTarget.Texture2D);
        }




        public static GLTexture DepthTexture2D(int width, int height, TextureMinFilter minFilter, TextureMagFilter magFilter)
        {
            // A GLES3 context is checked before any GL call, so no handle is created when the
            // check fails.
            if (!Renderer.GLES3)
            {
                throw new InvalidOperationException("OpenGL ES 3.0 or higher is required for depth textures");
            }

            GL.GenTextures(1, out int handle);

            GL.BindTexture(TextureTarget.Texture2D, handle);
            // Allocates 24-bit depth storage with no initial data.
            GL.TexImage2D(All.Texture2D, 0, (int)Al.DepthComponent24, width, height, 0, All.DepthComponent, All.UnsignedInt, System.IntPtr.Zero);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)minFilter);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)magFilter);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

            GL.BindTexture(TextureTarget.Texture2D, 0);

            return new GLTexture(handle, width, height, "", TextureTarget.Texture2D);
        }

        /// <summary>
        /// Packs the list into rows of 512 texels, two 32-bit floats each. For example, 1000 items
        /// give height 2, fullRows 1 and remainder 488; the remainder goes into row 1, starting 512
        /// * 8 bytes into data.Data. A count that divides by 512, such as 1024, still adds one more
        /// row, which is left unwritten.
        /// </summary>
        public static GLTexture CreateGl32BitFloat2Texture(NativeList<Vector2> data)
        {
            int height = (int)Math.Max(data.Count / 512 + 1, 1);

            OpenTK.Graphics.ES30.GL.GenTextures(1, out int handle);
            OpenTK.Graphics.ES30.GL.BindTexture(OpenTK.Graphics.ES30.TextureTarget.Texture2D, handle);
            // TexStorage2D makes immutable storage, which is why the ES30 bindings are used here.
            OpenTK.Graphics.ES30.GL.TexStorage2D(OpenTK.Graphics.ES30.TextureTarget2D.Texture2D, 1, OpenTK.Graphics.ES30.SizedInternalFormat.Rg32f, 512, height);
            int fullRows = (int)(data.Count / 512);
            int remainder = (int)(data.Count % 512);
            if (fullRows > 0)
                OpenTK.Graphics.ES30.GL.TexSubImage2D(OpenTK.Graphics.ES30.TextureTarget.Texture2D, 0, 0, 0, 512, fullRows, OpenTK.Graphics.ES30.PixelFormat.Rg, OpenTK.Graphics.ES30.PixelType.Float, data.Data);
            if (remainder > 0)
                OpenTK.Graphics.ES30.GL.TexSubImage2D(OpenTK.Graphics.ES30.TextureTarget.Texture2D, 0, 0, fullRows, remainder, 1, OpenTK.Graphics.ES30.PixelFormat.Rg, OpenTK.Graphics.ES30.PixelType.Float, IntPtr.Add(data.Data, fullRows * 512 * Marshal.SizeOf<Vector2>()));
            // Nearest filtering so each lookup returns one stored value, not a blend of
            // neighbouring values.
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureMinFilter, (int)OpenTK.Graphics.ES30.TextureMinFilter.Nearest);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureMagFilter, (int)OpenTK.Graphics.ES30.TextureMagFilter.Nearest);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureWrapS, (int)OpenTK.Graphics.ES30.TextureWrapMode.ClampToEdge);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureWrapT, (int)OpenTK.Graphics.ES30.TextureWrapMode.ClampToEdge);

            return new GLTexture(handle, 512, height, "", TextureTarget.Texture2D);
        }

        /// <summary>
        /// Same layout as the two-float version, with RGBA32F texels; the remainder starts 512 * 16
        /// bytes into data.Data.
        /// </summary>
        public static GLTexture CreateGl32BitFloat4Texture(NativeList<Vector4> data)
        {
            int height = (int)Math.Max(data.Count / 512 + 1, 1);

            OpenTK.Graphics.ES30.GL.GenTextures(1, out int handle);
            OpenTK.Graphics.ES30.GL.BindTexture(OpenTK.Graphics.ES30.TextureTarget.Texture2D, handle);
            OpenTK.Graphics.ES30.GL.TexStorage2D(OpenTK.Graphics.ES30.TextureTarget2D.Texture2D, 1, OpenTK.Graphics.ES30.SizedInternalFormat.Rgba32f, 512, height);
            int fullRows = (int)(data.Count / 512);
            int remainder = (int)(data.Count % 512);
            if (fullRows > 0)
                OpenTK.Graphics.ES30.GL.TexSubImage2D(OpenTK.Graphics.ES30.TextureTarget.Texture2D, 0, 0, 0, 512, fullRows, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.Float, data.Data);
            if (remainder > 0)
                OpenTK.Graphics.ES30.GL.TexSubImage2D(OpenTK.Graphics.ES30.TextureTarget.Texture2D, 0, 0, fullRows, remainder, 1, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.Float, IntPtr.Add(data.Data, fullRows * 512 * Marshal.SizeOf<Vector4>()));
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureMinFilter, (int)OpenTK.Graphics.ES30.TextureMinFilter.Nearest);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureMagFilter, (int)OpenTK.Graphics.ES30.TextureMagFilter.Nearest);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureWrapS, (int)OpenTK.Graphics.ES30.TextureWrapMode.ClampToEdge);
            OpenTK.Graphics.ES30.GL.TexParameter(OpenTK.Graphics.ES30.TextureTarget.Texture2D, OpenTK.Graphics.ES30.TextureParameterName.TextureWrapT, (int)OpenTK.Graphics.ES30.TextureWrapMode.ClampToEdge);

            return new GLTexture(handle, 512, height, "");
        }

        /// <summary>
        /// Decodes each stream in order. Exactly six images make a cube map, with the faces taken
        /// in order from positive X. Any other count makes a 2D texture, and only the first image
        /// is uploaded. An empty array throws when textures[0] is read.
        /// </summary>
        public static GLTexture Create(Stream[] datas, in string src)
        {
            List<BitmapData> textures = new List<BitmapData>();

            foreach (var data in datas)
            {
                var img = Texture.DecodeImageStream(data, in src);
                var format = img.SourceComp.ToPixelFormat();
                // RGB rows are 3 bytes per pixel and need not end on a 4-byte boundary; for
                // example, a row 5 pixels wide is 15 bytes, so the unpack alignment is set to 1.
                var unpackAlignment = format == PixelFormat.Rgb ? 1 : 4;

                textures.Add(new BitmapData
                {
                    Width = img.Width, Height = img.Height, Data = img.Data, Format = format,
                    UnpackAlignment = unpackAlignment
                });
            }

            // Depends on supportsNPOTCubemaps, which only a previous Bind can set.
            if (!supportsNPOTCubemaps && textures.Count == 6)
			{
                foreach(var bmp in textures){
                    bmp.ScaleToPOT();
                }
			}

            return new GLTexture(textures[0].Width, textures[0].Height, src)
            {
                bitmaps = textures,
                cubemap = textures.Count == 6,
                Target = textures.Count == 6 ? TextureTarget.TextureCubeMap : TextureTarget.Texture2D
            };
        }

        /// <summary>
        /// pixels are read in the byte layout of an ARGB_8888 bitmap, 4 bytes per pixel, row by
        /// row; the image is encoded as JPEG at quality 88.
        /// </summary>
        public static byte[] SaveAsJpeg(byte[] pixels, int width, int height)
        {
            var bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
            bitmap.CopyPixelsFromBuffer(ByteBuffer.Wrap(pixels));
            using var stream = new MemoryStream();
            bitmap.Compress(Bitmap.CompressFormat.Jpeg, 88, stream);
            var bytes = stream.ToArray();
            return bytes;
        }

        public void Bind()
        {
            if (disposed)
                return;

            // The first Bind of a deferred texture creates and fills it; every later call takes
            // the else branch and only binds.
            if (Handle == -1)
            {
                Handle = GL.GenTexture();
                if (!supportsNPOTCubemaps)
                {
                    // Support is detected from either extension name, and the static flag then
                    // affects every later Create.
                    if (Renderer.Extensions.Contains("GL_OES_texture_npot") || Renderer.Extensions.Contains("GL_ARB_texture_non_power_of_two"))
                    {
                        supportsNPOTCubemaps = true;
                    }
                }

                GL.BindTexture(Target, Handle);
                if (cubemap)
                {
                    // Face i goes to TextureCubeMapPositiveX + i, which follows GL's order: +X,
                    // -X, +Y, -Y, +Z, -Z.
                    for (int i = 0; i < bitmaps.Count; i++)
                    {
                        GL.PixelStore(PixelStoreParameter.UnpackAlignment, bitmaps[i].UnpackAlignment);
                        if (bitmaps[i].Bitmap != null)
                        {
                            // GLUtils reads the size and format from the Bitmap itself, so Width,
                            // Height and Format are not used on this path.
                            GLUtils.TexImage2D((int)TextureTarget.TextureCubeMapPositiveX + i, 0, bitmaps[i].Bitmap, 0);
                        }
                        else
                        {
                            // The internal format is the same enum value as the pixel format, as
                            // unsized ES uploads require.
                            GL.TexImage2D((TextureTarget)((int)TextureTarget.TextureCubeMapPositiveX + i), 0, (PixelInternalFormat)bitmaps[i].Format, bitmaps[i].Width, bitmaps[i].Height, 0, bitmaps[i].Format, PixelType.UnsignedByte, bitmaps[i].Data);
                        }
                    }
                }
                else if (bitmaps != null)
                {
                    GL.PixelStore(PixelStoreParameter.UnpackAlignment, bitmaps[0].UnpackAlignment);
                    if (bitmaps[0].Bitmap != null)
                    {
                        GLUtils.TexImage2D((int)TextureTarget.Texture2D, 0, bitmaps[0].Bitmap, 0);
                    }
                    else
                    {
                        GL.TexImage2D(TextureTarget.Texture2D, 0, (PixelInternalFormat)bitmaps[0].Format, bitmaps[0].Width, bitmaps[0].Height, 0, bitmaps[0].Format, PixelType.UnsignedByte, bitmaps[0].Data);
                    }
                }

                // Without mipmaps, the default mipmapping minification filter would leave the
                // texture incomplete, so Linear is set here.
                GL.TexParameter(Target, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                GL.TexParameter(Target, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                GL.TexParameter(Target, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
                GL.TexParameter(Target, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);

                // The CPU copies are freed once uploaded; the data now exists only in GL.
                if (bitmaps != null)
                {
                    foreach (var bmp in bitmaps)
                    {
                        bmp.Dispose();
                    }
                    bitmaps.Clear();
                }
            }
            else
            {
                GL.BindTexture(Target, Handle);
            }
        }

        /// <summary>
        /// Acts on whatever texture is currently bound to Target, so call it after Bind. The one
        /// value is applied to both the minification and the magnification filter.
        /// </summary>
        public void SetFilteringOnlyOnBound(TextureMinFilter filter)
        {
            GL.TexParameter(Target, TextureParameterName.TextureMinFilter, (int)filter);
            GL.TexParameter(Target, TextureParameterName.TextureMagFilter, (int)filter);
        }

        /// <summary>
        /// Like the filter setter, this changes the texture currently bound to Target and sets S
        /// and T alike.
        /// </summary>
        public void SetWrapMode(TextureWrapMode wrapMode)
        {
            GL.TexParameter(Target, TextureParameterName.TextureWrapS, (int)wrapMode);
            GL.TexParameter(Target, TextureParameterName.TextureWrapT, (int)wrapMode);
        }
    }
}
