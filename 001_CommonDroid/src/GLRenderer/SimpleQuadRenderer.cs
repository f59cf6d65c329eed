/*
 * Draws a texture over the whole viewport as two triangles. The constructor compiles the quad
 * program and uploads the six 2D vertex positions once into a static buffer. Render then turns off
 * depth, blending, culling and stencil, binds the texture on unit 0 and the buffer on attribute 0,
 * and draws. Both calls need a current GL context.
 */
using System;
using System.Linq;
using OpenTK.Graphics.ES20;

using Common;
using Common.DependencyServices;
using Common.Droid;

namespace Common.Droid.GLRenderer
{
    class SimpleQuadRenderer
    {
        readonly int ShaderProgramHandle;
        readonly int BufferHandle;

        public SimpleQuadRenderer()
        {
            ShaderProgramHandle = GLHelper.CreateProgram("quad.vert", null, "quad.frag", true, new[] { "aPosition" });

            // Six corner pairs for two triangles in 0..1 space. Each becomes a clip-space position
            // by x*2-1, so (0,1) maps to (-1,1).
            float[] texCoords = new[] { 0f, 0f,    0f, 1f,    1f, 1f,     0f, 0f,    1f, 0f,       1f, 1f };
            float[] vertices = new float[12];
            // 12 floats at 4 bytes each fill the 48 bytes.
            byte[] vBytes = new byte[48];
            Enumerable.Range(0, texCoords.Length).ToList().ForEach(i =>
            {
                vertices[i] = texCoords[i] * 2f - 1f;
            });

            GL.GenBuffers(1, out BufferHandle);
            Buffer.BlockCopy(vertices, 0, vBytes, 0, 48);
            GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
            unsafe
            {
                fixed (byte* h = vBytes)
                {
                    GL.BufferData(BufferTarget.ArrayBuffer, (IntPtr)(vBytes.Length), (IntPtr)h, BufferUsage.StaticDraw);
                }
            }
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        public void Render(GLTexture texture)
        {
            GL.DepthMask(false);
            GL.ColorMask(true, true, true, true);
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Blend);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.StencilTest);

            GL.UseProgram(ShaderProgramHandle);
            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, texture.Handle);
            GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
            GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, System.IntPtr.Zero);
            GL.EnableVertexAttribArray(0);
            // The program, the texture and the buffer stay bound and depth writes stay off after
            // drawing.
            GL.DrawArrays(BeginMode.Triangles, 0, 6);
        }
    }
}
