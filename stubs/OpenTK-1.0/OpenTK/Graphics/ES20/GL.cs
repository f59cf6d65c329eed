// Stands in for OpenTK.Graphics.ES20.GL of OpenTK-1.0, the OpenTK build Xamarin.Android ships: only the entry points the
// project calls. They answer from the thread's current context (GLContext: a GLSurfaceView's GL thread has one), which
// names the objects created in it, has complete framebuffers and finds uniform locations; nothing is drawn, the strings
// name a renderer with no extensions, and read pixels stay blank (zero). Where no context is current they answer as a
// context that cannot be made current would.
using System;
using System.Text;

namespace OpenTK.Graphics.ES20
{
	/// <summary>
	/// The OpenGL ES entry points. Nothing is drawn. In the thread's current context objects get names; with no
	/// context current names come back 0, uniform locations -1 and framebuffers report FramebufferUnsupported.
	/// </summary>
	public static partial class GL
	{
		public static void ActiveTexture(TextureUnit textureUnit)
		{
		}

		public static void BindBuffer(BufferTarget bufferTarget, int p1)
		{
		}

		public static void BindBuffer(BufferTarget bufferTarget, uint p1)
		{
		}

		public static void BindFramebuffer(FramebufferTarget framebufferTarget, int p1)
		{
		}

		public static void BindRenderbuffer(RenderbufferTarget renderbufferTarget, int p1)
		{
		}

		public static void BindTexture(TextureTarget textureTarget, int p1)
		{
		}

		public static void BlendEquation(BlendEquationMode blendEquationMode)
		{
		}

		public static void BlendFunc(BlendingFactorSrc blendingFactorSrc, BlendingFactorDest blendingFactorDest)
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, float[] p2, BufferUsage bufferUsage)
		{
		}

		public static void BufferData<T>(BufferTarget bufferTarget, IntPtr p1, T[] p2, BufferUsage bufferUsage) where T : struct
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, uint[] p2, BufferUsage bufferUsage)
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, IntPtr p2, BufferUsage bufferUsage)
		{
		}

		public static FramebufferErrorCode CheckFramebufferStatus(FramebufferTarget framebufferTarget)
		{
			return GLContext.Current != null ? FramebufferErrorCode.FramebufferComplete : FramebufferErrorCode.FramebufferUnsupported;
		}

		public static void Clear(ClearBufferMask clearBufferMask)
		{
		}

		public static void ClearColor(float p0, float p1, float p2, float p3)
		{
		}

		public static void ClearDepth(float p0)
		{
		}

		public static void ColorMask(bool p0, bool p1, bool p2, bool p3)
		{
		}

		public static void CopyTexImage2D(TextureTarget textureTarget, int p1, PixelInternalFormat pixelInternalFormat, int p3, int p4, int p5, int p6, int p7)
		{
		}

		public static void CullFace(CullFaceMode cullFaceMode)
		{
		}

		public static void DeleteBuffers(int p0, uint[] p1)
		{
		}

		public static void DeleteBuffers(int p0, int[] p1)
		{
		}

		public static void DeleteFramebuffers(int p0, int[] p1)
		{
		}

		public static void DeleteProgram(int p0)
		{
		}

		public static void DeleteRenderbuffers(int p0, int[] p1)
		{
		}

		public static void DeleteTexture(int p0)
		{
			GLContext.Current?.DeleteTexture(p0);
		}

		public static void DeleteTextures(int p0, int[] p1)
		{
			for (int i = 0; i < p0; i++)
				GLContext.Current?.DeleteTexture(p1[i]);
		}

		public static void DepthFunc(DepthFunction depthFunction)
		{
		}

		public static void DepthMask(bool p0)
		{
		}

		public static void Disable(EnableCap enableCap)
		{
		}

		public static void DisableVertexAttribArray(int p0)
		{
		}

		public static void DisableVertexAttribArray(uint p0)
		{
		}

		public static void DrawArrays(BeginMode beginMode, int p1, int p2)
		{
		}

		public static void Enable(EnableCap enableCap)
		{
		}

		public static void EnableVertexAttribArray(int p0)
		{
		}

		public static void EnableVertexAttribArray(uint p0)
		{
		}

		public static void Finish()
		{
		}

		public static void Flush()
		{
		}

		public static void FramebufferRenderbuffer(FramebufferTarget framebufferTarget, FramebufferSlot framebufferSlot, RenderbufferTarget renderbufferTarget, int p3)
		{
		}

		public static void FramebufferTexture2D(FramebufferTarget framebufferTarget, FramebufferSlot framebufferSlot, TextureTarget textureTarget, int p3, int p4)
		{
		}

		public static void GenBuffers(int p0, out uint p1)
		{
			p1 = (uint)(GLContext.Current?.NewName(GLContext.Kind.Buffer) ?? 0);
		}

		public static void GenBuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Buffer) ?? 0;
		}

		public static void GenFramebuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Framebuffer) ?? 0;
		}

		public static void GenRenderbuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Renderbuffer) ?? 0;
		}

		public static int GenTexture()
		{
			return GLContext.Current?.NewName(GLContext.Kind.Texture) ?? 0;
		}

		public static void GenTextures(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Texture) ?? 0;
		}

		/// <summary>
		/// Both the out value and the return are 0 for every GetPName, whereas a real context
		/// writes the state asked for, such as the bound framebuffer or the largest texture size. A
		/// caller that sizes textures from this gets 0.
		/// </summary>
		public static int GetInteger(GetPName getPName, out int p1)
		{
			p1 = default;
			return default;
		}

		/// <summary>
		/// The array is left as passed rather than filled with the queried state.
		/// </summary>
		public static int GetInteger(GetPName getPName, int[] p1)
		{
			return default;
		}

		/// <summary>
		/// The frames a GLSurfaceView draws run in a context that draws nothing: a renderer of that name, no extensions.
		/// </summary>
		public static string GetString(StringName stringName)
		{
			// Version, Vendor and ShadingLanguageVersion come back empty as well, not only
			// Extensions, so code that parses a version from them has nothing to parse.
			return stringName == StringName.Renderer ? "No GPU (stand-in)" : string.Empty;
		}

		public static int GetUniformLocation(int p0, string p1)
		{
			return GLContext.Current?.UniformLocation(p0, p1) ?? -1;
		}

		public static bool IsEnabled(EnableCap enableCap)
		{
			// This is false even after Enable, since Enable records nothing here; a real context
			// reports whether the capability is on.
			return false;
		}

		public static void LineWidth(float p0)
		{
		}

		public static void PixelStore(PixelStoreParameter pixelStoreParameter, int p1)
		{
		}

		/// <summary>
		/// p6 is left as passed. A fresh array reads as zeros, but a reused one keeps its old
		/// bytes, whereas a real context overwrites the region read.
		/// </summary>
		public static void ReadPixels(int p0, int p1, int p2, int p3, PixelFormat pixelFormat, PixelType pixelType, byte[] p6)
		{
		}

		/// <summary>
		/// p6 keeps its value rather than receiving the pixel read.
		/// </summary>
		public static void ReadPixels(int p0, int p1, int p2, int p3, PixelFormat pixelFormat, PixelType pixelType, ref uint p6)
		{
		}

		public static void RenderbufferStorage(RenderbufferTarget renderbufferTarget, RenderbufferInternalFormat renderbufferInternalFormat, int p2, int p3)
		{
		}

		public static void StencilFunc(StencilFunction stencilFunction, int p1, int p2)
		{
		}

		public static void StencilMask(int p0)
		{
		}

		public static void StencilOp(StencilOp stencilOp, StencilOp stencilOp1, StencilOp stencilOp2)
		{
		}

		public static void TexImage2D(All all, int p1, int p2, int p3, int p4, int p5, All all6, All all7, IntPtr p8)
		{
		}

		public static void TexImage2D(TextureTarget textureTarget, int p1, PixelInternalFormat pixelInternalFormat, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, byte[] p8)
		{
		}

		public static void TexImage2D(TextureTarget textureTarget, int p1, PixelInternalFormat pixelInternalFormat, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, IntPtr p8)
		{
		}

		public static void TexParameter(TextureTarget textureTarget, TextureParameterName textureParameterName, int p2)
		{
		}

		public static void Uniform1(int p0, float p1)
		{
		}

		public static void Uniform2(int p0, float p1, float p2)
		{
		}

		public static void Uniform2(int p0, OpenTK.Vector2 p1)
		{
		}

		public static void Uniform3(int p0, OpenTK.Vector3 p1)
		{
		}

		public static void Uniform4(int p0, OpenTK.Vector4 p1)
		{
		}

		public static void UniformMatrix3(int p0, bool p1, ref OpenTK.Matrix3 p2)
		{
		}

		public static void UniformMatrix3(int p0, int p1, bool p2, float[] p3)
		{
		}

		public static void UniformMatrix4(int p0, bool p1, ref OpenTK.Matrix4 p2)
		{
		}

		public static void UseProgram(int p0)
		{
		}

		public static void VertexAttribPointer(int p0, int p1, VertexAttribPointerType vertexAttribPointerType, bool p3, int p4, int p5)
		{
		}

		public static void VertexAttribPointer(uint p0, int p1, VertexAttribPointerType vertexAttribPointerType, bool p3, int p4, IntPtr p5)
		{
		}

		public static void VertexAttribPointer(int p0, int p1, VertexAttribPointerType vertexAttribPointerType, bool p3, int p4, IntPtr p5)
		{
		}

		public static void Viewport(int p0, int p1, int p2, int p3)
		{
		}

		/// <summary>The EXT extension entry points (occlusion queries).</summary>
		public static class Ext
		{
			public static void BeginQuery(All all, int p1)
			{
			}

			public static void DeleteQueries(int p0, ref int p1)
			{
			}

			public static void EndQuery(All all)
			{
			}

			public static void GenQueries(int p0, out int p1)
			{
				p1 = GLContext.Current?.NewName(GLContext.Kind.Query) ?? 0;
			}

			/// <summary>In a context a query's result is ready at once: no samples passed, as nothing is drawn.</summary>
			public static void GetQueryObject(int p0, All all, out int p2)
			{
				p2 = GLContext.Current != null && all == All.QueryResultAvailableExt ? 1 : 0;
			}
		}
	}
}
