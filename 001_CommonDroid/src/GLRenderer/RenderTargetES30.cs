/*
 * Builds an offscreen OpenGL ES 3.0 render target whose color and depth attachments are both
 * textures, so either can be sampled after rendering through ColorTexture and DepthTexture. The
 * constructor attaches them to a new framebuffer, checks completeness and rebinds the default
 * framebuffer. Bind or BindAndClear then send drawing into it, and Dispose releases the
 * framebuffer and both textures once.
 */
using System;
using Common.DependencyServices;
using OpenTK.Graphics.ES30;
using TextureMinFilter = OpenTK.Graphics.ES20.TextureMinFilter;
using TextureMagFilter = OpenTK.Graphics.ES20.TextureMagFilter;

namespace Common.Droid.GLRenderer
{
	class RenderTargetES30 : RenderTarget, IDisposable
	{
		public Texture ColorTexture
		{
			get { return _ColorTexture; }
		}
		public Texture DepthTexture
		{
			get { return _DepthTexture; }
		}

		public int ColorTextureIndex
		{
			get { return _ColorTexture.Handle; }
		}
		public int DepthTextureIndex
		{
			get { return _DepthTexture.Handle; }
		}

		public int Width
		{
			get { return _Width; }
		}
		public int Height
		{
			get { return _Height; }
		}

		bool IsDisposed;

		int FramebufferIndex;

		GLTexture _ColorTexture, _DepthTexture;
		int _Width, _Height;

		/// <summary>
		/// Only the color texture takes the caller's filters, and the depth texture always uses
		/// nearest filtering. The filter types are the ES 2.0 enums brought in by the aliases
		/// above.
		/// </summary>
		public RenderTargetES30(int width, int height, TextureMinFilter minFilter = TextureMinFilter.Nearest, TextureMagFilter magFilter = TextureMagFilter.Nearest)
		{
			_Width = width;
			_Height = height;

			_ColorTexture = GLTexture.RGBTexture2D(width, height, minFilter, magFilter);
			_DepthTexture = GLTexture.DepthTexture2D(width, height, TextureMinFilter.Nearest, TextureMagFilter.Nearest);

			int framebufferIndex;
			GL.GenFramebuffers(1, out framebufferIndex);
			GLHelper.GLErrorCheck();

			GLHelper.GLErrorCheck(() => GL.BindFramebuffer(FramebufferTarget.Framebuffer, framebufferIndex));
			GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, ColorTextureIndex, 0));
			GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, TextureTarget.Texture2D, DepthTextureIndex, 0));

			// If the device rejects the attachment combination, for example an unsupported depth
			// texture format, this throws before FramebufferIndex is set.
			var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
			if (status != FramebufferErrorCode.FramebufferComplete)
			{
				throw new Exception("Framebuffer status: " + status);
			}

			GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

			FramebufferIndex = framebufferIndex;
		}

		public void Bind()
		{
			GL.BindFramebuffer(FramebufferTarget.Framebuffer, FramebufferIndex);
		}
		public void BindAndClear(float r, float g, float b, float a, float depth)
		{
			Bind();
			GL.ClearColor(r, g, b, a);
			// Both bits are cleared, so BindAndClear(0, 0, 0, 1, 1) leaves opaque black color and
			// a depth of 1 everywhere.
			GL.ClearDepth(depth);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
		}

		public void Dispose()
		{
			// The flag turns repeated Dispose calls into no-ops; afterwards Width and Height
			// report -1.
			if (!IsDisposed)
			{
				IsDisposed = true;

				_Width = -1;
				_Height = -1;

				// Binding first makes the detach calls apply to this framebuffer, and both
				// textures are detached before they are deleted.
				GLHelper.GLErrorCheck(() => GL.BindFramebuffer(FramebufferTarget.Framebuffer, FramebufferIndex));
				GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, 0, 0));
				GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, TextureTarget.Texture2D, 0, 0));

				GLHelper.GLErrorCheck(() => GL.DeleteTexture(ColorTextureIndex));
				GLHelper.GLErrorCheck(() => GL.DeleteTexture(DepthTextureIndex));
				GLHelper.GLErrorCheck(() => GL.DeleteFramebuffers(1, new int[] { FramebufferIndex }));
			}
		}
	}
}
