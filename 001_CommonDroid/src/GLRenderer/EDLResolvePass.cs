/*
 * Draws one full-screen pass that combines a color texture with a depth texture using the edl
 * shaders. The constructor builds the shader program and a static vertex buffer holding two
 * triangles that cover clip space, so it needs a current GL context. Render turns off depth
 * writes, depth test, blending, culling and stencil. It then binds color to unit 0 and depth to
 * unit 1 and draws the 6 vertices, leaving the program, textures and buffer bound afterwards.
 */
using System;
using System.Linq;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using GL = OpenTK.Graphics.ES20.GL;

namespace Common.Droid.GLRenderer
{
    class EDLResolvePass
    : ResolvePassRenderProgram
    {
        int ShaderProgramHandle;
        int BufferHandle;

        public unsafe EDLResolvePass()
            : base()
        {
            {//init shader program
                ShaderProgramHandle = GLHelper.CreateProgram("edl.vert", null, "edl.frag", true,
                    new string[] { "aPosition" });

                // The pairs (0,0),(0,1),(1,1) and (0,0),(1,0),(1,1) form two triangles covering
                // the unit square.
                var texCoords = new float[] { 0, 0, 0, 1, 1, 1, 0, 0, 1, 0, 1, 1, };
                var vertices = new float[texCoords.Length];
                var dataBytes = new byte[4 * 2 * 6]; //4 bytes per float * 2 floats per vertex * 6 vertices
   
                Enumerable.Range(0, texCoords.Length).ToList().ForEach(i =>
                {
                    // Maps each coordinate from [0,1] to [-1,1] (0 becomes -1, 1 becomes 1), so
                    // the quad spans the whole clip-space viewport.
                    vertices[i] = texCoords[i] * 2.0f - 1.0f;
                });

                GL.GenBuffers(1, out BufferHandle);
                // Copies all 48 bytes, which is the 12 floats of the vertex array.
                Buffer.BlockCopy(vertices, 0, dataBytes, 0, dataBytes.Length);
                GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
                fixed (void* pDataBytes = dataBytes)
                {
                    GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(dataBytes.Length), new IntPtr(pDataBytes), BufferUsage.StaticDraw);
                }
            }
            // Unbinds the buffer so that later client-side or buffer-based draws do not read from
            // it.
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        public void Render(GLTexture colorTexture, GLTexture depthTexture)
        {
            GL.DepthMask(false);
            GL.ColorMask(true, true, true, true);
            GL.Disable(EnableCap.DepthTest);
            GL.Disable(EnableCap.Blend);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.StencilTest);

            GL.UseProgram(ShaderProgramHandle);

            GL.ActiveTexture(TextureUnit.Texture0);
            GL.BindTexture(TextureTarget.Texture2D, colorTexture.Handle);
            GL.Uniform1(GL.GetUniformLocation(ShaderProgramHandle, "uColorTexture"), 0);
            
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, depthTexture.Handle);
            GL.Uniform1(GL.GetUniformLocation(ShaderProgramHandle, "uDepthTexture"), 1);
            
            // The viewport size uniform comes from the depth texture's dimensions, not the color
            // texture's.
            GL.Uniform2(GL.GetUniformLocation(ShaderProgramHandle, "uViewPort"), new Vector2(depthTexture.Width, depthTexture.Height));
            GL.BindBuffer(BufferTarget.ArrayBuffer, BufferHandle);
            // Positions go in attribute 0 as two tightly packed floats per vertex, read from the
            // start of the bound buffer.
            GL.VertexAttribPointer(0, 2, VertexAttribPointerType.Float, false, 0, IntPtr.Zero);
            GL.EnableVertexAttribArray(0);
            GL.DrawArrays(BeginMode.Triangles, 0, 6);
        }
    }
}
