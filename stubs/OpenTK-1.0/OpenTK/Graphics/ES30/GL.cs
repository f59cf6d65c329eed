// Stands in for OpenTK.Graphics.ES30.GL of OpenTK-1.0, the OpenTK build Xamarin.Android ships: only the entry points the
// project calls. They answer from the thread's current context (GLContext: a GLSurfaceView's GL thread has one), which
// names the objects created in it, compiles every shader and links every program, has complete framebuffers, finds
// uniform locations and reports no error; nothing is drawn and read pixels stay blank. Where no context is current
// they answer as a context that cannot be made current would.
using System;
using System.Text;

namespace OpenTK.Graphics.ES30
{
	/// <summary>
	/// The OpenGL ES entry points. Nothing is drawn. In the thread's current context objects get names; with no
	/// context current names come back 0, uniform locations -1, shaders do not compile and framebuffers report
	/// FramebufferUnsupported.
	/// </summary>
	public static partial class GL
	{
		public static void ActiveTexture(TextureUnit textureUnit)
		{
		}

		public static void AttachShader(int p0, int p1)
		{
		}

		public static void BeginQuery(QueryTarget queryTarget, int p1)
		{
		}

		public static void BindAttribLocation(int p0, int p1, string p2)
		{
		}

		public static void BindBuffer(BufferTarget bufferTarget, int p1)
		{
		}

		public static void BindFramebuffer(FramebufferTarget framebufferTarget, int p1)
		{
		}

		public static void BindFramebuffer(FramebufferTarget framebufferTarget, uint p1)
		{
		}

		public static void BindRenderbuffer(RenderbufferTarget renderbufferTarget, int p1)
		{
		}

		public static void BindRenderbuffer(RenderbufferTarget renderbufferTarget, uint p1)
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

		public static void BlitFramebuffer(int p0, int p1, int p2, int p3, int p4, int p5, int p6, int p7, ClearBufferMask clearBufferMask, BlitFramebufferFilter blitFramebufferFilter)
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, IntPtr p2, BufferUsage bufferUsage)
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, byte[] p2, BufferUsage bufferUsage)
		{
		}

		public static void BufferData(BufferTarget bufferTarget, IntPtr p1, uint[] p2, BufferUsage bufferUsage)
		{
		}

		public static void BufferData<T>(BufferTarget bufferTarget, IntPtr p1, T[] p2, BufferUsage bufferUsage) where T : struct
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

		public static void CompileShader(int p0)
		{
		}

		public static int CreateProgram()
		{
			return GLContext.Current?.NewName(GLContext.Kind.ShaderOrProgram) ?? 0;
		}

		public static int CreateShader(ShaderType shaderType)
		{
			return GLContext.Current?.NewName(GLContext.Kind.ShaderOrProgram) ?? 0;
		}

		public static void CullFace(CullFaceMode cullFaceMode)
		{
		}

		public static void DeleteBuffers(int p0, int[] p1)
		{
		}

		public static void DeleteFramebuffers(int p0, ref uint p1)
		{
		}

		public static void DeleteFramebuffers(int p0, int[] p1)
		{
		}

		public static void DeleteProgram(int p0)
		{
		}

		public static void DeleteQueries(int p0, ref int p1)
		{
		}

		public static void DeleteRenderbuffers(int p0, ref uint p1)
		{
		}

		public static void DeleteRenderbuffers(int p0, int[] p1)
		{
		}

		public static void DeleteShader(int p0)
		{
		}

		public static void DeleteTexture(int p0)
		{
			GLContext.Current?.DeleteTexture(p0);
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

		public static void DrawArrays(BeginMode beginMode, int p1, int p2)
		{
		}

		public static void DrawElements(BeginMode beginMode, int p1, DrawElementsType drawElementsType, IntPtr p3)
		{
		}

		public static void DrawElementsInstanced(PrimitiveType primitiveType, int p1, DrawElementsType drawElementsType, IntPtr p3, int p4)
		{
		}

		public static void Enable(EnableCap enableCap)
		{
		}

		public static void EnableVertexAttribArray(int p0)
		{
		}

		public static void EndQuery(QueryTarget queryTarget)
		{
		}

		public static void FramebufferRenderbuffer(FramebufferTarget framebufferTarget, FramebufferSlot framebufferSlot, RenderbufferTarget renderbufferTarget, uint p3)
		{
		}

		public static void FramebufferRenderbuffer(FramebufferTarget framebufferTarget, FramebufferSlot framebufferSlot, RenderbufferTarget renderbufferTarget, int p3)
		{
		}

		public static void FramebufferTexture2D(FramebufferTarget framebufferTarget, FramebufferSlot framebufferSlot, TextureTarget textureTarget, int p3, int p4)
		{
		}

		public static void GenBuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Buffer) ?? 0;
		}

		public static void GenBuffers(int p0, int[] p1)
		{
			GLContext.Current?.NewNames(GLContext.Kind.Buffer, p0, p1);
		}

		public static void GenFramebuffers(int p0, out uint p1)
		{
			p1 = (uint)(GLContext.Current?.NewName(GLContext.Kind.Framebuffer) ?? 0);
		}

		public static void GenFramebuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Framebuffer) ?? 0;
		}

		public static void GenFramebuffers(int p0, int[] p1)
		{
			GLContext.Current?.NewNames(GLContext.Kind.Framebuffer, p0, p1);
		}

		public static void GenQueries(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Query) ?? 0;
		}

		public static void GenRenderbuffers(int p0, ref uint p1)
		{
			if (GLContext.Current != null)
				p1 = (uint)GLContext.Current.NewName(GLContext.Kind.Renderbuffer);
		}

		public static void GenRenderbuffers(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Renderbuffer) ?? 0;
		}

		public static void GenRenderbuffers(int p0, int[] p1)
		{
			GLContext.Current?.NewNames(GLContext.Kind.Renderbuffer, p0, p1);
		}

		public static int GenTexture()
		{
			return GLContext.Current?.NewName(GLContext.Kind.Texture) ?? 0;
		}

		public static void GenTextures(int p0, out int p1)
		{
			p1 = GLContext.Current?.NewName(GLContext.Kind.Texture) ?? 0;
		}

		public static ErrorCode GetErrorCode()
		{
			return GLContext.Current != null ? ErrorCode.NoError : ErrorCode.InvalidOperation;
		}

		/// <summary>
		/// The array is left as passed rather than filled with the queried state.
		/// </summary>
		public static void GetInteger(GetPName getPName, int[] p1)
		{
		}

		public static void GetInteger(GetPName getPName, out int p1)
		{
			// This is 0 for every GetPName, where a real context writes the state asked for, such
			// as the bound framebuffer or the largest texture size.
			p1 = default;
		}

		public static void GetProgram(int p0, ProgramParameter programParameter, out int p2)
		{
			// Every parameter but LinkStatus gives 0, so ActiveUniforms, ActiveAttributes and
			// InfoLogLength read as none, unlike a real linked program.
			p2 = GLContext.Current != null && programParameter == ProgramParameter.LinkStatus ? 1 : 0;
		}

		public static string GetProgramInfoLog(int p0, int p1, out int p2, System.Text.StringBuilder p3)
		{
			p2 = default;
			return GLContext.Current != null ? string.Empty : default;
		}

		/// <summary>In a context a query's result is ready at once: no samples passed, as nothing is drawn.</summary>
		public static void GetQueryObject(int p0, GetQueryObjectParam getQueryObjectParam, out int p2)
		{
			p2 = GLContext.Current != null && getQueryObjectParam == GetQueryObjectParam.QueryResultAvailable ? 1 : 0;
		}

		public static void GetShader(int p0, ShaderParameter shaderParameter, out int p2)
		{
			// Compile status is 1 whatever source ShaderSource was given, even GLSL a real driver
			// rejects. Other parameters, such as InfoLogLength, give 0.
			p2 = GLContext.Current != null && shaderParameter == ShaderParameter.CompileStatus ? 1 : 0;
		}

		public static string GetShaderInfoLog(int p0, int p1, out int p2, System.Text.StringBuilder p3)
		{
			p2 = default;
			return GLContext.Current != null ? string.Empty : default;
		}

		public static int GetUniformLocation(int p0, string p1)
		{
			return GLContext.Current?.UniformLocation(p0, p1) ?? -1;
		}

		public static bool IsTexture(int p0)
		{
			return GLContext.Current?.IsTexture(p0) ?? false;
		}

		public static void LineWidth(float p0)
		{
		}

		public static void LinkProgram(int p0)
		{
		}

		/// <summary>
		/// p6 is left as passed. A fresh array reads as zeros, but a reused one keeps its old
		/// bytes, whereas a real context overwrites the region read.
		/// </summary>
		public static void ReadPixels(int p0, int p1, int p2, int p3, PixelFormat pixelFormat, PixelType pixelType, byte[] p6)
		{
		}

		public static void RenderbufferStorage(RenderbufferTarget renderbufferTarget, RenderbufferInternalFormat renderbufferInternalFormat, int p2, int p3)
		{
		}

		public static void RenderbufferStorageMultisample(RenderbufferTarget renderbufferTarget, int p1, RenderbufferInternalFormat renderbufferInternalFormat, int p3, int p4)
		{
		}

		public static void ShaderSource(int p0, int p1, string[] p2, int[] p3)
		{
		}

		public static void TexImage2D(TextureTarget textureTarget, int p1, PixelInternalFormat pixelInternalFormat, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, byte[] p8)
		{
		}

		public static void TexImage2D(TextureTarget textureTarget, int p1, PixelInternalFormat pixelInternalFormat, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, IntPtr p8)
		{
		}

		public static void TexImage3D(TextureTarget3D textureTarget3D, int p1, TextureComponentCount textureComponentCount, int p3, int p4, int p5, int p6, PixelFormat pixelFormat, PixelType pixelType, byte[] p9)
		{
		}

		public static void TexImage3D(TextureTarget3D textureTarget3D, int p1, TextureComponentCount textureComponentCount, int p3, int p4, int p5, int p6, PixelFormat pixelFormat, PixelType pixelType, IntPtr p9)
		{
		}

		public static void TexParameter(TextureTarget textureTarget, TextureParameterName textureParameterName, int p2)
		{
		}

		public static void TexStorage2D(TextureTarget2D textureTarget2D, int p1, SizedInternalFormat sizedInternalFormat, int p3, int p4)
		{
		}

		public static void TexSubImage2D(TextureTarget textureTarget, int p1, int p2, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, uint[] p8)
		{
		}

		public static void TexSubImage2D(TextureTarget textureTarget, int p1, int p2, int p3, int p4, int p5, PixelFormat pixelFormat, PixelType pixelType, IntPtr p8)
		{
		}

		public static void Uniform1(int p0, float p1)
		{
		}

		public static void Uniform1(int p0, uint p1)
		{
		}

		public static void Uniform2(int p0, OpenTK.Vector2 p1)
		{
		}

		public static void Uniform4(int p0, float p1, float p2, float p3, float p4)
		{
		}

		public static void Uniform4(int p0, OpenTK.Vector4 p1)
		{
		}

		public static void UniformMatrix4(int p0, bool p1, ref OpenTK.Matrix4 p2)
		{
		}

		public static void UseProgram(int p0)
		{
		}

		public static void VertexAttribDivisor(int p0, int p1)
		{
		}

		public static void VertexAttribIPointer(int p0, int p1, VertexAttribIntegerType vertexAttribIntegerType, int p3, IntPtr p4)
		{
		}

		public static void VertexAttribPointer(int p0, int p1, VertexAttribPointerType vertexAttribPointerType, bool p3, int p4, int p5)
		{
		}

		public static void VertexAttribPointer(int p0, int p1, VertexAttribPointerType vertexAttribPointerType, bool p3, int p4, IntPtr p5)
		{
		}

		public static void Viewport(int p0, int p1, int p2, int p3)
		{
		}
	}
}
