/*
 * Draws the scene for an AR view over a background texture, plus a wireframe variant, on top of
 * the base SceneRenderer. Each render call first runs ARProgramSetup, which separates the nodes
 * and compiles the shader programs on its first call. It then runs UpdateSorting, which at most
 * every 3 seconds re-sorts the nodes by camera distance on a worker task, and RenderAR later swaps
 * that result into Nodes. The masking IDs drive SeperateNodes, which picks the nodes for
 * RenderAR's extra PlaneMode pass, and ARSharedSetup, which rewrites their entries in the base
 * mask array before SetMask. Both render paths draw opaque nodes first and defer transparent and
 * line nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BimServer.Rendering;
using Common.DependencyServices;
using Common.Droid.DependencyServices;
using Common.Utilities;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using OpenTK;
using OpenTK.Graphics.ES20;

using XamVK.Binding;

namespace Common.Droid.GLRenderer
{
    public class SceneRendererArDyn : SceneRenderer, ISceneRendererARDyn
    {
        /// <summary>
        /// Fading covers the last 5 units before the far plane: with Far = 100 the shader gets
        /// FadeStart 95 and FadeEnd 100.
        /// </summary>
        private float FadeStartDistance => (float)camera.Far - 5.0f;
        private float FadeEndDistance => (float)camera.Far;
        private float FloorPosY;
        private float CeilingPosY;
        /// <summary>
        /// Element IDs whose nodes go to the masked pass and whose mask entries ARSharedSetup
        /// rewrites; null turns masking off.
        /// </summary>
        private HashSet<int> MaskingIDs;
        private bool IgnoreMaskingElements;
        /// <summary>
        /// Set only when SetIgnoreElementMasking actually flips the value, so RenderAR re-separates
        /// the nodes once.
        /// </summary>
        private bool IgnoreMaskingElementsChanged;

        /// <summary>
        /// Filled by SeperateNodes; a node is in both lists when it holds both masked and unmasked
        /// IDs.
        /// </summary>
        private List<SlimNode> MaskedNodes;
        private List<SlimNode> UnmaskedNodes;

        internal int MaxPolyCount = 6000000;

        /// <summary>
        /// Program handles stay -1 until ARProgramSetup compiles them on its first call.
        /// </summary>
        int arProgram = -1;
        int normDepthGBufferProgram = -1;
        int wireframeProgram = -1;
        
        DateTime lastSortingTask = DateTime.MinValue;
        private PerformanceController PerformanceController;

        protected void UpdateSorting()
        {
            var eye = camera.EyePos.ToFloat3();

            // Sorting starts at most once every 3 seconds, and calls in between do nothing.
            if ((DateTime.Now - lastSortingTask).TotalSeconds < 3) return; // again later

            lastSortingTask = DateTime.Now;
            Task.Run(() =>
            {
                foreach (var node in Nodes)
                    node.UpdateMinCameraDist(eye);

                // The sorted copy is only published here; RenderAR swaps it into Nodes on a later
                // frame and then clears the field.
                sortedNodes = Nodes.OrderBy(x => x.MinCameraDist).ToList();
            });
        }
        List<SlimNode> sortedNodes;

        public SceneRendererArDyn(Renderer r, bool texture3dsupport) : base(r, texture3dsupport)
        {
        }

        /// <summary>
        /// Sets the objects used for masking
        /// </summary>
        public void SetElementMaskingObjects(List<int> maskingIDs)
        {
            // The list is copied into a set, so duplicate IDs collapse. The new IDs do not
            // re-separate nodes on their own; they apply the next time SeperateNodes runs, after a
            // sort swap or a masking flag change.
            MaskingIDs = new HashSet<int>(maskingIDs);
        }

        public void SetIgnoreElementMasking(bool value)
        {
            if (IgnoreMaskingElements != value)
            {
                IgnoreMaskingElementsChanged = true;
            }

            IgnoreMaskingElements = value;
        }

        /// <summary>
        /// Separates the nodes into masked and unmasked, based on whether the nodes should participate in occlusion. 
        /// </summary>
        private void SeperateNodes()
        {
            // With no masking IDs, or with masking ignored, every node is unmasked and the masked
            // pass draws nothing.
            if (MaskingIDs == null || IgnoreMaskingElements)
            {
                UnmaskedNodes = Nodes;
                MaskedNodes = new List<SlimNode>();
                return;
            }

            var masked = new List<SlimNode>();
            var unmasked = new List<SlimNode>();
            foreach (var node in Nodes)
            {
                bool containsMasked = false;
                bool containsUnmasked = false;
                // Nodes without ContainedIDs end up in neither list.
                foreach (var containedObjectProxy in node.ContainedIDs ?? new int[0])
                {
                    // Each contained ID is shifted by the node's IDOffset before the lookup: ID 5
                    // with offset 1000 checks 1005.
                    bool isMasked = MaskingIDs.Contains(containedObjectProxy + node.IDOffset);

                    if (isMasked) containsMasked = true;
                    else containsUnmasked = true;
                }

                if (containsMasked)
                    masked.Add(node);
                if (containsUnmasked)
                    unmasked.Add(node);
            }

            UnmaskedNodes = unmasked;
            MaskedNodes = masked;
        }

        /// <summary>
        /// The last mask array that ARSharedSetup processed, compared by reference so each new
        /// array is rewritten only once.
        /// </summary>
        private uint[] _newmaskObject;


        public void RenderWireframe(Action backgroundColorFill = null)
        {
            // Unlike RenderAR, this path uses the base setup without the mask rewrite and never
            // swaps in sorted nodes.
            SharedSetup1();
            ARProgramSetup();
            UpdateSorting();
            rc.maxpolys = MaxPolyCount;

            var program = normDepthGBufferProgram;

            SetupTarget(false, true, backgroundColorFill);
            EnsureRenderBuffer();
            SetupTarget(true, true, null);

            SetupInputStage(RenderMode.Color, program);
            SetupOutputStage();

            if (nodes == null)
                return;

            bool breakOut = false;

            foreach (var node in Nodes)
            {
                // Opaque triangle nodes are drawn at once; transparent and line nodes are
                // collected for later passes.
                if (!node.Cull(rc.frustum, clipPlane))
                {
                    if (node.IsTransparent)
                    {
                        transparents.Add(node);
                    }
                    else if (node.GetGeometryMode() == SlimNodeGeometryMode.Lines)
                    {
                        ModelLines.Add(node);
                    }
                    else if (DrawNode(node, RenderMode.Color))
                    {
                        // A true result from DrawNode stops this loop, skips the transparent pass
                        // and is handed on to DrawModelLines.
                        breakOut = true;
                        break;
                    }
                }
            }


            if (!breakOut)
            {
                // Transparent nodes are drawn with depth writes off so they do not hide each other
                // through the depth buffer.
                GL.DepthMask(false);
                foreach (var node in transparents)
                {
                    if (DrawNode(node, RenderMode.Color))
                    {
                        breakOut = true;
                        break;
                    }
                }
            }

            DrawModelLines(ref breakOut);

            SharedCleanup();

            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture0);



            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.BlendEquation(BlendEquationMode.FuncAdd);

            GL.UseProgram(wireframeProgram);

            // One quad spanning clip space -1..1 with texture coordinates 0..1 covers the viewport
            // with the whole render buffer.
            TexturedQuad[] quads = new[]
            {
                new TexturedQuad
                {
                    texture = RenderBuffer,
                    u1 = 0, u2 = 1,
                    v1 = 0, v2 = 1,
                    x1 = -1, x2 = 1,
                    y1 = -1, y2 = 1
                },
            };

            int resolutionLocation = GL.GetUniformLocation(wireframeProgram, "resolution");
            // Passes the size of one texel: a 1920x1080 buffer gives (1/1920, 1/1080).
            GL.Uniform2(resolutionLocation, new Vector2(1f / RenderBuffer.Width, 1f / RenderBuffer.Height));
            QuadRenderer.RenderNoShader(quads, wireframeProgram, false);
        }

        public void RenderAR(List<Float4> fadeplanes, Texture bgtex, Float3x3 window2tex, Action backgroundColorFill = null)
        {
            // ARProgramSetup must run before the masked pass, because its first call creates
            // MaskedNodes through SeperateNodes.
            ARSharedSetup();
            ARProgramSetup();
            UpdateSorting();

            // A finished background sort replaces Nodes and forces re-separation, since both node
            // lists are built from Nodes.
            if (sortedNodes != null)
            {
                Nodes = sortedNodes;
                sortedNodes = null;
                SeperateNodes();
            }
            else if (IgnoreMaskingElementsChanged)
            {
                SeperateNodes();
            }
            IgnoreMaskingElementsChanged = false;

            rc.maxpolys = MaxPolyCount;

            var program = arProgram;

            SetupTarget(false, true, backgroundColorFill);
            EnsureRenderBuffer();
            SetupTarget(true, false, null);
            GL.ClearColor(0, 0, 0, 0);
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);

            SetupInputStage(RenderMode.Color, program);

            int fadeStartLocation = GL.GetUniformLocation(program, "FadeStart");
            int fadeEndLocation = GL.GetUniformLocation(program, "FadeEnd");
            GL.Uniform1(fadeStartLocation, FadeStartDistance);
            GL.Uniform1(fadeEndLocation, FadeEndDistance);

            List<RalsaRo.Geometry3D.Float4> planes = new List<RalsaRo.Geometry3D.Float4>();
            // Only the last two fade planes are used, as floor and then ceiling, and any earlier
            // entries are ignored. With fewer than two planes, the floor and ceiling go to -1000
            // and 1000 and no plane culling happens.
            if (fadeplanes?.Count > 1)
            {
                RalsaRo.Geometry3D.Float4 floorPlane = fadeplanes[fadeplanes.Count - 2];
                RalsaRo.Geometry3D.Float4 ceilingPlane = fadeplanes[fadeplanes.Count - 1];
                // Floor plane W 1.2 gives FloorPosY -1.2, while ceiling plane W 2.5 gives
                // CeilingPosY 2.5 unchanged.
                FloorPosY = -floorPlane.W;
                CeilingPosY = ceilingPlane.W;

                planes.Add(floorPlane);
                planes.Add(ceilingPlane);
                int floorPosYLocation = GL.GetUniformLocation(arProgram, "FloorPosY");
                int ceilingPosYLocation = GL.GetUniformLocation(arProgram, "CeilingPosY");
                GL.Uniform1(floorPosYLocation, FloorPosY);
                GL.Uniform1(ceilingPosYLocation, CeilingPosY);
            }
            else
            {
                int floorPosYLocation = GL.GetUniformLocation(arProgram, "FloorPosY");
                int ceilingPosYLocation = GL.GetUniformLocation(arProgram, "CeilingPosY");
                GL.Uniform1(floorPosYLocation, -1000f);
                GL.Uniform1(ceilingPosYLocation, 1000f);
            }

            SetupOutputStage();

            if (nodes == null)
                return;

            int eyeposLocation = GL.GetUniformLocation(program, "EyePos");
            GL.Uniform3(eyeposLocation, new OpenTK.Vector3(rc.eyepos.X, rc.eyepos.Y, rc.eyepos.Z));

            var m = window2tex.ToMatrix();
            GL.UniformMatrix3(GL.GetUniformLocation(program, "Screen2BG"), true, ref m);
            // The BGTex sampler reads unit 1, where bgtex is bound; bgtex must be a GLTexture or
            // the cast throws.
            GL.Uniform1(GL.GetUniformLocation(program, "BGTex"), 1);
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(((GLTexture)bgtex).Target, ((GLTexture)bgtex).Handle);

            // Without a meshlookup this is null and the mesh-ID filter below is skipped.
            var culledmeshes = meshlookup?.GetMeshIDs(rc.frustum, planes);

            bool breakOut = false;

            int worldmatrixLocation = GL.GetUniformLocation(program, "World");

            // Each node must pass three tests in order: the frustum and clip plane, the floor and
            // ceiling planes, and membership in culledmeshes.
            foreach (var node in nodes)
            {
                if (!node.Cull(rc.frustum, clipPlane))
                {
                    if (node.Cull(planes))
                    {
                        continue;
                    }
                    if (culledmeshes != null && !culledmeshes.Contains(node.MeshID))
                    {
                        continue;
                    }
                    
                    if (node.IsTransparent)
                    transparents.Add(node);
                    else if (node.GetGeometryMode() == SlimNodeGeometryMode.Lines)
                        ModelLines.Add(node);
                    else
                    {
                        OpenTK.Matrix4 world = node.World.ToMatrix();
                        GL.UniformMatrix4(worldmatrixLocation, true, ref world);
                        
                        if (DrawNode(node, RenderMode.Color))
                        {
                            breakOut = true;
                            break;
                        }
                    }
                }
            }


            if (!breakOut)
            {
                GL.DepthMask(false);
                GL.Enable(EnableCap.Blend);
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                GL.BlendEquation(BlendEquationMode.FuncAdd);
                foreach (var node in transparents)
                {
                    OpenTK.Matrix4 world = node.World.ToMatrix();
                    GL.UniformMatrix4(worldmatrixLocation, true, ref world);
                    if (DrawNode(node, RenderMode.Color))
                    {
                        breakOut = true;
                        break;
                    }
                }
            }

            
            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.BlendEquation(BlendEquationMode.FuncAdd);
            
            int planeModeLocation = GL.GetUniformLocation(program, "PlaneMode");
            // Masked nodes are drawn again with PlaneMode 1 after the normal passes, using the
            // same three culling tests. This pass runs even when an earlier pass broke out.
            GL.Uniform1(planeModeLocation, 1);
            foreach (var node in MaskedNodes)
            {
                if (node.Cull(rc.frustum, clipPlane))
                {
                    continue;
                }
                if (node.Cull(planes))
                {
                    continue;
                }
                if (culledmeshes != null && !culledmeshes.Contains(node.MeshID))
                {
                    continue;
                }

                OpenTK.Matrix4 world = node.World.ToMatrix();
                GL.UniformMatrix4(worldmatrixLocation, true, ref world);
                
                if (DrawNode(node, RenderMode.Color))
                {
                    breakOut = true;
                    break;
                }
            }
            GL.Uniform1(planeModeLocation, 0);

            DrawModelLines(ref breakOut);

            SharedCleanup();

            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture2);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture1);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            GL.ActiveTexture(TextureUnit.Texture0);

            GL.Enable(EnableCap.Blend);
            GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
            GL.BlendEquation(BlendEquationMode.FuncAdd);

            RenderQuad();
        }

        private void ARSharedSetup()
        {
            // Runs only when the base mask array is a different object than last time, masking is
            // on and IDs are set.
            if (newmask != _newmaskObject && !IgnoreMaskingElements && MaskingIDs != null)
            {
                _newmaskObject = newmask;
                foreach (var maskID in MaskingIDs)
                {
                    if (maskID >= 0 && maskID < newmask.Length)
                    {
                        // A non-zero top byte is replaced by 0xFE and the low 24 bits are kept:
                        // 0xFF123456 becomes 0xFE123456, while 0x00123456 stays unchanged.
                        if ((newmask[maskID] & 0xFF000000) != 0)
                        {
                            newmask[maskID] = (newmask[maskID] & 0x00FFFFFF) | 0xFE000000;
                        }
                        continue;
                    }
                    // IDs outside the array are reported and then skipped.
                    CrashReporting.ReportError($"SceneRendererARDyn.ARSharedSetup masking error. id={maskID}, newmaskLength={newmask.Length}");
                }

                // Rewritten entries stay in the array, and SetMask is called even when no entry
                // changed.
                SetMask(newmask);
            }

            SharedSetup1();
        }

        private void ARProgramSetup()
        {
            // A positive AR program handle means setup is done, so later calls only tick the
            // performance controller.
            if (arProgram > 0)
            {
                this.PerformanceController.Tick();
                return;
            }
                
            SeperateNodes();

            arProgram = GLHelper.CreateProgram("AR.vert", "AR.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#define EXTERNALTEXTURE\n");
            GL.UseProgram(arProgram);

            normDepthGBufferProgram = GLHelper.CreateProgram("AR_norm_depth.vert", "AR_norm_depth.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#define EXTERNALTEXTURE\n");
            GL.UseProgram(normDepthGBufferProgram);

            // Near and Far are set once, after arProgram is made current, because uniform calls
            // act on the program in use.
            GL.UseProgram(arProgram);
            GL.Uniform1(GL.GetUniformLocation(arProgram, "Near"), (float)camera.Near);
            GL.Uniform1(GL.GetUniformLocation(arProgram, "Far"), (float)camera.Far);

            // Inline vertex shader that maps the unit square inpos onto the rectangle in positions
            // and onto the texture range in uvs.
            var vertexShader = "attribute vec2 inpos;\n" +
                "uniform vec4 positions,uvs;\n" +
                "varying vec2 tc;\n" +
                "void main()\n" +
                "{\n" +
                "gl_Position = vec4(mix(positions.xy, positions.zw, inpos), 1, 1);\n" +
                "tc=mix(uvs.xy, uvs.zw, inpos.xy);\n" +
                "}\n";
            var fragmentShaderWireframe = GLHelper.GetEmbeddedResourceString(typeof(GLHelper).Assembly, "AR_wireframe.frag");
            wireframeProgram = GLHelper.CreateProgram(vertexShader, fragmentShaderWireframe, false, null, "");

            PerformanceController = new PerformanceController();
        }
    }
}
