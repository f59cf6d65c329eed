/*
 * Builds an offscreen OpenGL ES 2.0 render target: a color texture and a 16-bit depth renderbuffer
 * attached to one framebuffer object. The constructor binds the framebuffer only long enough to
 * attach both and check completeness, then restores the default framebuffer. Bind or BindAndClear
 * send later drawing into it, and Dispose detaches and deletes the GL objects once.
 */
using System;
using Common.DependencyServices;
using OpenTK.Graphics.ES20;

namespace Common.Droid.GLRenderer
{
	class RenderTargetES20 : RenderTarget, IDisposable
	{
		public Texture ColorTexture
		{
			get { return _ColorTexture; }
		}

		/// <summary>
		/// Depth lives in a renderbuffer rather than a texture, so only its handle is exposed and
		/// it cannot be sampled later.
		/// </summary>
		public int DepthBufferIndex { get; private set; }
		public int ColorTextureIndex
		{
			get { return _ColorTexture.Handle; }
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

		GLTexture _ColorTexture;
		int _Width, _Height;

		public RenderTargetES20(int width, int height)
		{
			_Width = width;
			_Height = height;

			_ColorTexture = GLTexture.RGBTexture2D(width, height, TextureMinFilter.Nearest, TextureMagFilter.Nearest);

			int depthBufferIndex;
			GL.GenRenderbuffers(1, out depthBufferIndex);
			GLHelper.GLErrorCheck();
			// Storage is allocated on whichever renderbuffer is bound, so the bind must come
			// before RenderbufferStorage; the unbind afterwards keeps later renderbuffer calls
			// from changing this one.
			GLHelper.GLErrorCheck(() => GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, depthBufferIndex));
			GLHelper.GLErrorCheck(() => GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, width, height));
			GLHelper.GLErrorCheck(() => GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0));

			int framebufferIndex;
			GL.GenFramebuffers(1, out framebufferIndex);
			GLHelper.GLErrorCheck();

			GLHelper.GLErrorCheck(() => GL.BindFramebuffer(FramebufferTarget.Framebuffer, framebufferIndex));
			GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, ColorTextureIndex, 0));
			GLHelper.GLErrorCheck(() => GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, depthBufferIndex));

			// If the device rejects the attachment set, this throws before the handles are stored
			// in the fields.
			var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
			if (status != FramebufferErrorCode.FramebufferComplete)
			{
				throw new Exception("Framebuffer status: " + status);
			}

			GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);

			FramebufferIndex = framebufferIndex;
			DepthBufferIndex = depthBufferIndex;
		}
		
		public void Bind()
		{
			GL.BindFramebuffer(FramebufferTarget.Framebuffer, FramebufferIndex);
		}
		/// <summary>
		/// Example: BindAndClear(0, 0, 0, 1, 1) fills the color texture with opaque black and sets
		/// every depth value to 1.
		/// </summary>
		public void BindAndClear(float r, float g, float b, float a, float depth)
		{
			Bind();
			GL.ClearColor(r, g, b, a);
			GL.ClearDepth(depth);
			GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
		}

		public void Dispose()
		{
			// The flag turns repeated Dispose calls into no-ops, so each GL name is deleted once;
			// afterwards Width and Height report -1.
			if (!IsDisposed)
			{
				IsDisposed = true;

				_Width = -1;
				_Height = -1;

				// The framebuffer must be bound for the detach calls to apply to it, and the
				// attachments are detached before their objects are deleted.
				GLHelper.GLErrorCheck(() => GL.BindFramebuffer(FramebufferTarget.Framebuffer, FramebufferIndex));
				GLHelper.GLErrorCheck(() => GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, 0, 0));
				GLHelper.GLErrorCheck(() => GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, 0));

				GLHelper.GLErrorCheck(() => GL.DeleteRenderbuffers(1, new int[] { DepthBufferIndex }));
				GLHelper.GLErrorCheck(() => GL.DeleteTexture(ColorTextureIndex));
				GLHelper.GLErrorCheck(() => GL.DeleteFramebuffers(1, new int[] { FramebufferIndex }));
			}
		}
	}
}
