/*
 * Draws arrays of Mesh3D using two embedded GLSL ES programs: one for flat color and one where a
 * texture is multiplied by the color. The constructor compiles both programs; if that fails, it
 * deletes them, reports the error and rethrows. Render splits the meshes into textured and
 * untextured groups and draws each group with its own program. Vertices come from client-side
 * arrays, not GL buffers. Within a group, line width, color, topology and the bound texture are
 * changed only when they differ from the previous mesh. Afterwards the program is unbound and the
 * position attribute is disabled.
 */
using System;
using System.Linq;
using Common.DependencyServices;
using Common.Droid.Utilities;
using Common.Utilities;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Graphics.ES20;
using GL = OpenTK.Graphics.ES20.GL;

namespace Common.Droid.GLRenderer
{
    public class Mesh3DRenderer : IDisposable
    {
        public Mesh3DRenderer()
        {
            // The shader multiplies the position as a row vector on the left side of the matrix,
            // and point sprites are drawn 5 pixels wide.
            var vertexShader = @"uniform highp mat4 WorldViewProjection;
attribute highp vec3 vPosition;
void main()
{
gl_Position = vec4(vPosition,1.0)*WorldViewProjection;
gl_PointSize = 5.0;
}
";
            var simpleFragmentShader = @"uniform lowp vec4 color;
void main()
{
gl_FragColor =  color;
}
";

            var texturedVertexShader = @"uniform highp mat4 WorldViewProjection;
attribute highp vec3 vPosition;
attribute highp vec2 vTexCoords;
varying mediump vec2 tc;
void main()
{
gl_Position = vec4(vPosition,1.0)*WorldViewProjection;
tc = vTexCoords;
}
";
            var texturedFragmentShader = @"uniform sampler2D tex;
uniform lowp vec4 color;
varying mediump vec2 tc;
void main()
{
gl_FragColor =  color*texture2D(tex,tc);
}
";

            try
            {
                program = GLHelper.CreateProgram(vertexShader, simpleFragmentShader);
                programTex = GLHelper.CreateProgram(texturedVertexShader,texturedFragmentShader);
            }
            catch (Exception ex)
            {
                // Deletes whichever program was already created before the error is reported and
                // rethrown.
                Dispose();
                CrashReporting.ReportError("Mesh3DRenderer: Failed to create the programs due to: " + ex, ex.StackTrace);
                throw;
            }
        }


        public void Dispose()
        {
            // Exceptions are swallowed so Dispose can be called from the constructor's failure
            // path without masking the original error.
            try
            {
                GLHelper.DeleteProgram(program);
                GLHelper.DeleteProgram(programTex);
            }
            catch (Exception)
            {
            }
        }



        public void Render(Mesh3D[] meshes, RalsaRo.Geometry3D.Float4x4 worldviewprojection)
        {
            // Converts the matrix to OpenTK form and transposes it before passing it to the
            // internal overload, which uploads it without further transposition.
            var wvp = Matrix4.Transpose(worldviewprojection.ToMatrix());
            Render(meshes, wvp);
        }


        internal void Render(Mesh3D[] meshes, OpenTK.Matrix4 worldviewprojection)
        {
            //bind
            GL.EnableVertexAttribArray(AttributePosition);
            // This only chooses which faces are culled; it does not enable culling itself.
            GL.CullFace(CullFaceMode.FrontAndBack);

            // Textured meshes are drawn first, then untextured ones, each group sharing one
            // program and one matrix upload.
            var textureMeshes = meshes.Where(x => x.Texture != null).ToArray();
            var simpleMeshes = meshes.Where(x => x.Texture == null).ToArray();

            if (textureMeshes.Length > 0)
                RenderMeshes(textureMeshes, worldviewprojection,true);

            if (simpleMeshes.Length > 0)
                RenderMeshes(simpleMeshes, worldviewprojection,false);

            OpenTK.Graphics.ES20.GL.UseProgram(0);
            OpenTK.Graphics.ES20.GL.DisableVertexAttribArray(AttributePosition);
        }





        unsafe void RenderMeshes(Mesh3D[] meshes, Matrix4 wvp, bool renderTextures)
        {
            var usedprogram = renderTextures ? this.programTex : this.program;
            BeginMode topologyGL = BeginMode.Triangles;
            // The -1 sentinels for topology and line width make the first mesh always set both
            // states.
            var topology = (Mesh3D.PrimitiveTopology)(-1);
            float lineWidth = -1;
            uint color = 0;

            GL.UseProgram(usedprogram);

            var colorUniformIndex = GL.GetUniformLocation(usedprogram, "color");
            var wvpUniformIndex = GL.GetUniformLocation(usedprogram, "WorldViewProjection");
            GL.UniformMatrix4(wvpUniformIndex, false, ref wvp);
            Texture boundTexture = null;

            foreach (var m in meshes)
            {
                if (renderTextures)
                {
                    GL.ActiveTexture(TextureUnit.Texture0);
                    // A location of -1 means the uniform is absent from the program, so the
                    // sampler is set only when it exists; it always uses unit 0.
                    var texUniformIndex = GL.GetUniformLocation(usedprogram, "tex");
                    if(texUniformIndex >= 0)
                        GL.Uniform1(texUniformIndex, 0);
                    
                    GL.EnableVertexAttribArray(AttributeTextureCoords);
                }
                else
                {
                    // Turning off the texture coordinate attribute for flat meshes stops it from
                    // reading a pointer left over from an earlier textured draw.
                    GL.DisableVertexAttribArray(AttributeTextureCoords);
                }

                if (m.LineWidth != lineWidth)
                {
                    lineWidth = m.LineWidth;
                    // The line width is scaled by the display's pixel density.
                    GL.LineWidth(Utils.PixelDensity* lineWidth);
                }

                if (m.Color != color)
                {
                    // Color is packed as ARGB: bits 16-23 are red, 8-15 green, 0-7 blue and 24-31
                    // alpha. For example, 0xFF00FF00 becomes (0, 1, 0, 1).
                    GL.Uniform4(colorUniformIndex, new Vector4((float)((m.Color >>16) & 0x000000FF) / 255, (float)((m.Color >> 8) & 0x000000FF) / 255, (float)(m.Color & 0x000000FF) / 255, (float)((m.Color >> 24) & 0x000000FF) / 255));
                    color = m.Color;
                }

                if (m.Topology != topology)
                {
                    topology = m.Topology;
                    // For any other topology value, the previous GL mode is kept.
                    switch (topology)
                    {
                        case Mesh3D.PrimitiveTopology.TriangleList:
                            topologyGL = BeginMode.Triangles;
                            break;
                        case Mesh3D.PrimitiveTopology.LineList:
                            topologyGL = BeginMode.Lines;
                            break;
                        case Mesh3D.PrimitiveTopology.PointList:
                            topologyGL = BeginMode.Points;
                            break;
                    }
                }

                // Pins both arrays; the attribute pointers refer to client memory that GL reads
                // during DrawArrays, so the draw must stay inside this block.
                fixed (void* vptr = m.Vertices)
                fixed (void* tptr = m.TextureCoords)
                {
                    GL.VertexAttribPointer(AttributePosition, 3, VertexAttribPointerType.Float, false, 0, new IntPtr(vptr));

                    if (renderTextures && m.TextureCoords != null)
                    {
                        // The texture is rebound only when it changes from the previous mesh in
                        // the group.
                        if (m.Texture != null && m.Texture != boundTexture)
                        {
                            boundTexture = m.Texture;
                            var tex = ((GLTexture)boundTexture);
                            tex.Bind();

                            if (m.RepeatTexture)
                            {
                                // Repeat is set only when requested; this code never sets the wrap
                                // mode back for meshes that do not ask for it.
                                tex.SetWrapMode(TextureWrapMode.Repeat);
                            }
                        }

                        GL.VertexAttribPointer(AttributeTextureCoords, 2, VertexAttribPointerType.Float, false, 0, new IntPtr(tptr));

                    }

                    GL.DrawArrays(topologyGL, 0, m.Vertices.Length);
                }
            }

        }

        /// <summary>
        /// Fixed attribute slots for positions and texture coordinates, shared by both programs.
        /// </summary>
        private const uint AttributePosition = 0;
        private const uint AttributeTextureCoords = 1;
        int program, programTex;
    }
}
