/*
 * Owns an offscreen multisample framebuffer with color and depth-stencil renderbuffers, plus a
 * single-sample resolve framebuffer of the same size. Callers bind the multisample target with
 * BindMultisampleFrameBuffer, draw, then call ResolveMultisampleFramebuffer. That call copies the
 * color in two blits to the draw framebuffer that was bound at bind time, then restores the
 * earlier bindings. UpdateViewport reallocates the three renderbuffers when the size changes, and
 * Dispose deletes every object; all of it issues GL calls directly, so the GL context must be
 * current.
 */
using System;
using OpenTK.Graphics.ES30;
using TileEngine;

namespace Common.Droid.GLRenderer
{
    class MSAAHelper
    {
        uint FrameBuffer = 0;
        uint MSAARenderBuffer = 0;
        uint MSAADepthBuffer = 0; 
        uint ResolveHandle = 0;
        uint ResolveRenderBuffer = 0;        
        int Width;
        int Height;
        int Samples;
        readonly RenderbufferInternalFormat ColorFormat;
        readonly RenderbufferInternalFormat DepthFormat;

        /// <summary>
        /// Framebuffer bindings captured before this helper rebinds anything, so the caller's
        /// target can be restored and used as the final blit destination.
        /// </summary>
        int DefaultReadBuffer;
        int DefaultDrawBuffer;

        private void RememberDefaultFrameBuffer()
        {
            GL.GetInteger(GetPName.ReadFramebufferBinding, out DefaultReadBuffer);
            GL.GetInteger(GetPName.DrawFramebufferBinding, out DefaultDrawBuffer);
        }

        private void BindDefaultFrameBuffer()
        {
            GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, DefaultReadBuffer);
            GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, DefaultDrawBuffer);
        }

        internal MSAAHelper(int samples, int width, int height, RenderbufferInternalFormat colorFormat, RenderbufferInternalFormat depthFormat)
        {
            Width = width;
            Height = height;
            ColorFormat = colorFormat;
            DepthFormat = depthFormat;
            Samples = samples;

            //Setup handles
            GL.GenFramebuffers(1, out ResolveHandle);
            GL.GenFramebuffers(1, out FrameBuffer);
            GL.GenRenderbuffers(1, ref MSAARenderBuffer);
            GL.GenRenderbuffers(1, ref ResolveRenderBuffer);
            GL.GenRenderbuffers(1, ref MSAADepthBuffer);

            //Since GL.GenRenderbuffers and GL.GenFramebuffers doesn't set active buffers, we need to remember those so we don't mess up the current frame buffer while setting up
            RememberDefaultFrameBuffer();

            //Setup MSAA
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, MSAARenderBuffer);
            // The sample count comes from the caller, and MeshDC2Renderer clamps it to 0..4; a
            // count of 0 allocates ordinary single-sample storage.
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, samples, colorFormat, Width, Height);

            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, MSAADepthBuffer);
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, samples, depthFormat, Width, Height);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, FrameBuffer);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, MSAARenderBuffer);
            // The depth renderbuffer goes into the depth-stencil slot, so depthFormat is expected
            // to be a combined format such as the Depth24Stencil8 that MeshDC2Renderer passes.
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthStencilAttachment, RenderbufferTarget.Renderbuffer, MSAADepthBuffer);

            var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            bool valid = status == FramebufferErrorCode.FramebufferComplete;

            // Only the multisample framebuffer is checked; throwing here happens before the
            // resolve target is built and before the earlier bindings are restored.
            if (!valid) throw new Exception("MSAA RenderBuffer status: " + status);

            //Setup resolve buffer
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, ResolveRenderBuffer);
            // Zero samples makes the resolve target single-sample, so the first blit in
            // ResolveMultisampleFramebuffer turns samples into plain pixels.
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, 0, colorFormat, Width, Height);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, ResolveHandle);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, ResolveRenderBuffer);

            // Restores the bindings captured above, so construction does not change what the
            // caller renders into.
            BindDefaultFrameBuffer();
        }

        internal void BindMultisampleFrameBuffer()
        {
            // remember default frame buffer in case OpenTk implementation decides to change active frame buffer
            // and people forget to bind it to their default VAO.
            RememberDefaultFrameBuffer();

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, FrameBuffer);
            // Clears color, depth and stencil on each bind, since nothing else resets the
            // offscreen image between frames.
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit | ClearBufferMask.StencilBufferBit);
        }

        internal void ResolveMultisampleFramebuffer()
        {
            // Always do a multistep resolve, because the full blit can cause a lot of artifacts.
            GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, FrameBuffer);
            GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, ResolveHandle);
            // First blit resolves the samples into the resolve buffer at identical size; only
            // color is copied, so depth and stencil stay behind.
            GL.BlitFramebuffer(0, 0, Width, Height, 0, 0, Width, Height, ClearBufferMask.ColorBufferBit, BlitFramebufferFilter.Nearest);

            GL.BindFramebuffer(FramebufferTarget.ReadFramebuffer, ResolveHandle);
            GL.BindFramebuffer(FramebufferTarget.DrawFramebuffer, DefaultDrawBuffer);
            // Second blit targets the draw framebuffer remembered by the last
            // BindMultisampleFrameBuffer, so that call must come first in each frame.
            GL.BlitFramebuffer(0, 0, Width, Height, 0, 0, Width, Height, ClearBufferMask.ColorBufferBit, BlitFramebufferFilter.Nearest);

            BindDefaultFrameBuffer();
        }

        /// <summary>
        /// Reallocates storage for the existing renderbuffer objects instead of creating new ones,
        /// so the framebuffer attachments stay in place; the renderbuffer binding ends on
        /// ResolveRenderBuffer.
        /// </summary>
        internal void UpdateViewport(int width, int height)
        {
            Width = width;
            Height = height;

            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, MSAARenderBuffer);
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, Samples, ColorFormat, width, height);

            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, MSAADepthBuffer);
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, Samples, DepthFormat, width, height);

            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, ResolveRenderBuffer);
            GL.RenderbufferStorageMultisample(RenderbufferTarget.Renderbuffer, 0, ColorFormat, width, height);
        }

        /// <summary>
        /// Deletes through GL immediately, not through GLDisposeQueue, so it must run on the GL
        /// thread.
        /// </summary>
        public void Dispose()
        {
            GL.DeleteFramebuffers(1, ref FrameBuffer);

            GL.DeleteRenderbuffers(1, ref MSAARenderBuffer);
            GL.DeleteRenderbuffers(1, ref ResolveRenderBuffer);
            GL.DeleteRenderbuffers(1, ref MSAADepthBuffer);

            GL.DeleteFramebuffers(1, ref ResolveHandle);
        }
    }
}
