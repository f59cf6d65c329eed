/*
 * Draws a DC2 scene with OpenGL ES 3.0 into an MSAAHelper multisample target and resolves it to
 * the caller's framebuffer at the end of Render. Each mesh group draws faces, lines and textured
 * meshes in that order, and instanced glyphs from the text groups follow. Four shader programs are
 * compiled at construction, and each caches its uniform locations under the names of the Handle
 * enum. UpdateViewPort sets the map-space box that every mesh's orthographic projection is built
 * from, so it needs a non-null box before Render draws meshes.
 */
using System;
using OpenTK;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using System.Collections.Generic;
using OpenTK.Graphics.ES30;
using BimServer.Rendering.DC2;
using Android.Runtime;
using Android.Systems;

namespace Common.Droid.GLRenderer
{
    public class MeshDC2Renderer : IDisposable
    {
        private int Width;
        private int Height;
        private AABS ViewPort;
        private readonly int[] DeviceViewport = new int[4];

        /// <summary>
        /// Each member name is also the exact uniform name looked up in the shaders, so renaming a
        /// member breaks its lookup.
        /// </summary>
        internal enum Handle
        {
            ViewProjection,
            Scale,
            ColorTex,
            DepthTex,
            PositionsTex,
            QuadVertexCount,
            TargetDimensions,
            ScaledRotationTex,
            GlyphScale,
            Texture,//not related to sg textures, just the normal kind.
        }

        internal class DC2Program
        {
            private readonly int ProgramId;
            private readonly int NumVertexAttributePointers;
            /// <summary>
            /// Holds only uniforms the linked program exposes; Set with a handle missing here
            /// throws KeyNotFoundException.
            /// </summary>
            private readonly Dictionary<Handle, int> GpuLocations = new Dictionary<Handle, int>();

            public DC2Program(string vertexSrc, string fragSrc, string[] attributes)
            {
                string sharedCode = GLHelper.GetEmbeddedResourceString(typeof(GLHelper).Assembly, "dc2SharedShaderCode.vert");
                // The shared dc2 shader code, preceded by a version 300 es line, goes to
                // CreateProgram along with the attribute names, whose count later decides how many
                // attribute arrays Use enables.
                ProgramId = GLHelper.CreateProgram(vertexSrc, fragSrc, true, attributes, "#version 300 es\n" + sharedCode);
                NumVertexAttributePointers = attributes.Length;
                InitializeShaderHandles();
            }

            private void InitializeShaderHandles()
            {
                foreach (var handleValue in (Handle[])Enum.GetValues(typeof(Handle)))
                {
                    var location = GL.GetUniformLocation(ProgramId, handleValue.ToString());

                    // GetUniformLocation returns -1 for names the program does not expose, and
                    // those handles are left out of the dictionary.
                    if (location == -1) continue;

                    GpuLocations[handleValue] = location;
                }
            }

            public void Use()
            {
                // Arrays 0..N-1 stay enabled until Render disables indices 0 and 1 at the end,
                // which covers every program here since none has more than two attributes.
                for (int i = 0; i < NumVertexAttributePointers; i++)
                {
                    GL.EnableVertexAttribArray(i);
                }

                GL.Disable(EnableCap.CullFace);
                GL.Enable(EnableCap.DepthTest);
                GL.DepthFunc(DepthFunction.Lequal);
                GL.UseProgram(ProgramId);
            }

            public void EnableTextures(Handle[] textureHandles)
            {
                foreach (var textureHandle in textureHandles)
                {
                    EnableTexture(textureHandle);
                }
            }

            public void EnableTexture(Handle textureHandle)
            {
                // Maps each sampler uniform to the fixed unit its texture is bound on: color 1,
                // depth 2, positions or scaled rotation 3; any other handle keeps -1.
                int textureUnit = -1;
                switch (textureHandle)
                {
                    case Handle.ColorTex: textureUnit = 1; break;
                    case Handle.DepthTex: textureUnit = 2; break;
                    case Handle.PositionsTex: case Handle.ScaledRotationTex: textureUnit = 3; break;
                }

                Set(textureHandle, textureUnit);
            }


            /// <summary>
            /// Uniforms apply to the program in use, so Use must be called on this program before
            /// any Set.
            /// </summary>
            public void Set(Handle handle, int value)
            {
                GL.Uniform1(GpuLocations[handle], value);
            }

            public void Set(Handle handle, uint value)
            {
                GL.Uniform1(GpuLocations[handle], value);
            }

            public void Set(Handle handle, float value)
            {
                GL.Uniform1(GpuLocations[handle], value);
            }

            public void Set(Handle handle, Vector2 value)
            {
                GL.Uniform2(GpuLocations[handle], value);
            }

            public void Set(Handle handle, Matrix4 value, bool transpose = false)
            {
                GL.UniformMatrix4(GpuLocations[handle], transpose, ref value);
            }

            public void Delete()
            {
                GL.DeleteProgram(ProgramId);
            }
        }

        /// <summary>
        /// Field initializers run before the constructor body, so all four programs compile as soon
        /// as a renderer is created and need a current GL context.
        /// </summary>
        private readonly DC2Program LineProgram = new DC2Program("dc2LineRenderer.vert", "dc2LineRenderer.frag", new[] { "PositionsAndTableIndices" });

        private readonly DC2Program FaceProgram = new DC2Program("dc2FaceRenderer.vert", "dc2FaceRenderer.frag", new[] { "VertexID" });

        private readonly DC2Program GlyphPrograms = new DC2Program("dc2GlyphRenderer.vert", "dc2GlyphRenderer.frag", new[] { "Position", "Instance" });

        private readonly DC2Program TexturePrograms = new DC2Program("dc2TextureRenderer.vert", "dc2TextureRenderer.frag", new[] { "Position", "TexCoord" });

        MSAAHelper MSAAHelper;

        public MeshDC2Renderer()
        {
            GL.GetInteger(GetPName.Viewport, DeviceViewport);

            Width = DeviceViewport[2];
            Height = DeviceViewport[3];

            GL.GetInteger(GetPName.MaxSamples, out int maxSamples);
            // A device reporting 8 samples gets 4, one reporting 2 keeps 2, and 0 yields
            // single-sample buffers.
            MSAAHelper = new MSAAHelper(Math.Clamp(maxSamples, 0, 4), Width, Height, RenderbufferInternalFormat.Rgba8, RenderbufferInternalFormat.Depth24Stencil8);
        }

        public void Render(DC2Node dc2Node, StencilHandler stencilHandler = null)
        {
            GL.GetInteger(GetPName.Viewport, DeviceViewport);

            // Compares against the current GL viewport each frame and resizes the MSAA storage
            // when it differs, so no separate resize call is needed.
            if (Width != DeviceViewport[2] || Height != DeviceViewport[3])  //fix for windows resizing
            {
                UpdateViewSize();
            }

            // Everything drawn from here on, the stencil handler included, goes into the
            // multisample buffer until the resolve below.
            MSAAHelper.BindMultisampleFrameBuffer();

            if (stencilHandler != null)
            {
                stencilHandler.Draw();
            }

            foreach (var meshGroup in dc2Node.MeshGroups)
            {
                (meshGroup.GPUTables as GPUTables).BindTextures();

                // Use is repeated for each group because the texture program from the previous
                // group is still the current program.
                FaceProgram.Use();
                FaceProgram.EnableTextures(new[] { Handle.ColorTex, Handle.DepthTex, Handle.PositionsTex });
                FaceProgram.Set(Handle.TargetDimensions, new Vector2(Width, Height));

                foreach (var faceMesh in meshGroup.FaceMeshes)
                {
                    // QuadVertexCount varies per face mesh, so it is set inside the loop, while
                    // TargetDimensions holds for the whole group.
                    FaceProgram.Set(Handle.QuadVertexCount, faceMesh.QuadVertexCount);
                    DrawMesh(faceMesh, FaceProgram);
                }

                LineProgram.Use();
                LineProgram.EnableTextures(new[] { Handle.ColorTex, Handle.DepthTex });

                GL.LineWidth(2.0f);
                foreach (var lineMesh in meshGroup.LineMeshes)
                {
                    DrawMesh(lineMesh, LineProgram);
                }

                TexturePrograms.Use();
                // The Texture sampler reads unit 1, the same unit the stream-decoded
                // TextureWrapper uploads on.
                TexturePrograms.Set(Handle.Texture, 1);
                foreach (var textureMesh in meshGroup.TextureMeshes)
                {
                    DrawMesh(textureMesh, TexturePrograms);
                }
            }

            GlyphPrograms.Use();
            foreach (var textGroup in dc2Node.TextGroups)
            {
                (textGroup.GPUTables as GPUTables).BindTextures();

                GlyphPrograms.EnableTextures(new[] { Handle.ColorTex, Handle.DepthTex, Handle.ScaledRotationTex });

                foreach (var instancedGlyphMesh in textGroup.InstanceMeshes)
                {
                    // Meshes with no glyph positions are skipped, uniform updates included.
                    if (instancedGlyphMesh.GlyphMesh.Positions.Size > 0)
                    {
                        GlyphPrograms.Set(Handle.GlyphScale, instancedGlyphMesh.GlyphMesh.Scale);
                        DrawMesh(instancedGlyphMesh, GlyphPrograms);
                    }
                }
            }

            MSAAHelper.ResolveMultisampleFramebuffer();

            //Wrap up
            GL.Disable(EnableCap.DepthTest);
            // Resets the arrays any program enabled, so whatever draws next starts with them off.
            GL.DisableVertexAttribArray(0);
            GL.DisableVertexAttribArray(1);
        }

        private void UpdateViewSize()
        {
            Width = DeviceViewport[2];
            Height = DeviceViewport[3];
            MSAAHelper.UpdateViewport(Width, Height);
        }

        private void DrawMesh(MeshBase mesh, DC2Program program)
        {
            // Set throws when a program lacks the uniform, so any program that needs no Scale
            // needs the same exemption here.
            if (program != TexturePrograms) program.Set(Handle.Scale, mesh.Scale);

            // Rebuilt for each mesh because each mesh carries its own offset translation.
            var proj = CreateOrthographicProjection(mesh.OffsetTransform, ViewPort);
            program.Set(Handle.ViewProjection, proj);

            (mesh.GPUBuffers as Mesh)?.Draw();
        }

        private Matrix4 CreateOrthographicProjection(Double4x4 offset, AABS aabs)
        {
            // Both axes divide by the box width. Example: box (0,0)-(100,50), zero offset and an
            // 800x400 viewport give x scale 0.02 with shift -1 and y scale 0.04 with shift -1, so
            // (0,0) maps to (-1,-1) and (100,50) to (1,1).
            var mapSize = aabs.Size.X;

            // Subtracting the mesh offset moves the box into the mesh's local frame instead of
            // moving every vertex.
            var minX = aabs.Min.X - offset.M41;
            var maxX = aabs.Max.X - offset.M41;
            var minY = aabs.Min.Y - offset.M42;
            var maxY = aabs.Max.Y - offset.M42;

            //This is necessary to accomodate frame buffers getting non-square view ports from android devices. Gives the same result on iOS.
            var viewPortScaling = (double)Width / Height;

            var scale = Matrix4.Scale((float)(2.0 / mapSize), (float)(2.0 / mapSize * viewPortScaling), 1.0f);
            var translation = Matrix4.CreateTranslation((float)(-(maxX + minX) / mapSize), (float)(-(maxY + minY) / mapSize * viewPortScaling), 0.0f);

            // OpenTK multiplies row vectors, so this product scales first and then translates.
            return scale * translation;
        }


        public void UpdateViewPort(AABS mapSpaceBBox, double zoomLevel)
        {
            // A null box keeps the previous viewport.
            if (mapSpaceBBox == null) return;

            // Only the fractional part of the zoom shrinks the box: zoom 2.25 gives 0.5^0.25,
            // about 0.84, and a whole zoom such as 3 gives 1, leaving the box as passed.
            var scale = Math.Pow(0.5, zoomLevel - Math.Floor(zoomLevel));

            var center = mapSpaceBBox.Center;
            // Scaling min and max about the center keeps the center fixed.
            ViewPort = new AABS((mapSpaceBBox.Min - center) * scale + center, (mapSpaceBBox.Max - center) * scale + center);
        }

        /// <summary>
        /// Deletes programs and MSAA objects directly through GL, so it must run on the GL thread.
        /// </summary>
        public void Dispose()
        {
            LineProgram.Delete();
            FaceProgram.Delete();
            GlyphPrograms.Delete();
            TexturePrograms.Delete();

            MSAAHelper.Dispose();
        }
    }
}
