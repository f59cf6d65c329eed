/*
 * Draws a list of SlimNode meshes into an offscreen color texture, and runs ray picks by drawing
 * into tiny framebuffers whose pixels pack a mesh ID, depth and normal. A frame can span several
 * Render calls, each stopping when a polygon or time budget runs out, while occlusion queries on
 * bounding boxes decide which nodes get drawn in full. Every entry point starts with SharedSetup1
 * and the setup stages that fill the shared RenderContext rc read by DrawNode. It ends with
 * SharedCleanup, which restores GL state and rethrows a deferred IOException. The nested
 * GPUBuffers class loads vertex data from files into GL buffers on demand and prunes other nodes
 * when memory runs short.
 */
using Android.App;
using BimServer.Rendering;
using Common.BimEngine;
using Common.DependencyServices;
using Common.Droid.Controls;
using Common.Droid.Utilities;
using Common.Utilities;
using RalsaRo.Geometry3D;
using OpenTK;
using OpenTK.Graphics.ES30;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Float3 = RalsaRo.Geometry3D.Float3;
using Float4 = RalsaRo.Geometry3D.Float4;

namespace Common.Droid.GLRenderer
{
    /// <summary>
    /// Call SetCamera before any render or pick, since every setup step reads the camera's
    /// resolution and matrices. Methods that issue GL calls need the renderer's GL context to be
    /// current; Dispose and DisposeGPUBuffers send their buffer pruning through
    /// renderer.RunInContext for this.
    /// </summary>
    public class SceneRenderer : ISlimRenderer, IDisposable
    {
        protected Renderer renderer;
        protected Camera camera;
        /// <summary>
        /// Per-ID mask values handed over by SetMask. UpdateMask uploads them into the mask texture
        /// as one RGBA8 texel per uint, MASK_WIDTH texels per row, and then passes them to
        /// SlimNode.UpdateMask.
        /// </summary>
        protected uint[] newmask;
        /// <summary>
        /// Set by SetMask and cleared by UpdateMask, so the upload waits for the next SharedSetup1,
        /// which runs where GL calls are made.
        /// </summary>
        bool maskDirty;
        /// <summary>
        /// Framebuffer of the main color pass, created by EnsureRenderBuffer and bound by
        /// SetupTarget; its color attachment is the RenderBuffer texture.
        /// </summary>
        int fboHandle;
        /// <summary>
        /// Framebuffer used by DrawSecondary; it shares the depth renderbuffer of fboHandle, so
        /// secondary meshes are depth-tested against the scene depth left by Render.
        /// </summary>
        int secondaryFboHandle;
        /// <summary>
        /// Fixed width of the mask texture in texels; the row count is newmask.Length divided by
        /// this, rounded up to a power of two by UpdateMask.
        /// </summary>
        protected const int MASK_WIDTH = 4096;
        protected int maskHandle;

        //for picking
        private const int NUM_MEASURE_RAYS = 5;
        /// <summary>
        /// Near and far plane of the measurepick rays
        /// </summary>
        const float MEASUREPICK_NEAR = 0;
        /// <summary>
        /// Range of the axis measure rays and of MeasurePick without back-face culling; also passed
        /// as the FAR uniform and used as the scale when decoding packed depth.
        /// </summary>
        const float MEASUREPICK_FAR = 10;
        /// <summary>
        /// Width of the buffer (in pixels) for the readback per measurepick ray
        /// </summary>
        const int MEASURE_BUFFER_WIDTH = 3;

        /// <summary>
        /// GL_CLIP_DISTANCE0_APPLE
        /// </summary>
        private const EnableCap ClipDistance0 = (EnableCap)0x3000;

        //3D textures
        bool texture3DSupport;
        /// <summary>
        /// When true, every mode clips through the clip-distance capability and the clip shader
        /// variants. When false, only Pick mode uses clip shaders, and Color and Measure passes
        /// clip by rewriting the projection in SetupInputStage.
        /// </summary>
        bool appleclip;
        /// <summary>
        /// World-space plane as normal xyz and offset w; Float4.Zero means clipping is off.
        /// SetClipPlane stores Zero for a disabled plane or one with NaN in X or W.
        /// </summary>
        protected Float4 clipPlane;

        /// <summary>
        /// Current row count of the mask texture; UpdateMask only ever raises it, to a power of
        /// two, reallocating the texture when it does.
        /// </summary>
        protected int maskHeight = 32;

        // programs
        int renderProgram = -1, renderProgramAO = -1, pickProgram = -1, pickProgramClip = -1, renderProgramClip = -1, renderProgramAOClip = -1, measureProgram = -1, measureProgramClip = -1, LineProgram = -1;
        /// <summary>
        /// Program a pick pass has bound, used for uniform lookups after SetupInputStage. It
        /// matches SetupInputStage's choice as long as clipPlane is set through SetClipPlane, which
        /// never stores a NaN W alongside a non-zero plane.
        /// </summary>
        int PickProgram => clipPlane != Float4.Zero ? pickProgramClip : pickProgram;

        /// <summary>
        /// Six pairs of renderbuffers, an RGBA8 color and a 16-bit depth buffer each, all
        /// MEASURE_BUFFER_WIDTH by 2 pixels; pair k is attached to pickFboHandles[k].
        /// </summary>
        private readonly int[] pickBufferHandles = new int[12];
        /// <summary>
        /// Index 0 serves Pick and MeasurePick. Indices 1 to NUM_MEASURE_RAYS each hold one axis
        /// ray from AxisMeasurePick, so six handles cover five rays plus the single pick.
        /// </summary>
        private readonly int[] pickFboHandles = new int[6];
        /// <summary>
        /// Inverse view of each axis ray in the order drawn, so entry i belongs to framebuffer i +
        /// 1; filled by AxisMeasurePick and read by ReadAxisMeasurePicks.
        /// </summary>
        private List<Double4x4> pickInvViews = new List<Double4x4>();

        /// <summary>
        /// Scene nodes in draw order; Render's firstObject is an index into this list that is
        /// carried across the calls of one frame.
        /// </summary>
        protected List<SlimNode> nodes = new List<SlimNode>();
        /// <summary>
        /// Transparent nodes collected during the opaque pass of a frame and drawn afterwards with
        /// blending. It is cleared only when SetupTarget starts a new frame, so it persists across
        /// the calls of a split frame.
        /// </summary>
        protected List<SlimNode> transparents = new List<SlimNode>();
        /// <summary>
        /// Nodes with line geometry gathered during a frame and drawn by DrawModelLines with
        /// LineProgram; cleared together with transparents at frame start.
        /// </summary>
        protected List<SlimNode> ModelLines = new List<SlimNode>();

        /// <summary>
        /// Optional spatial lookup. Its RayTraverse result narrows picks to candidate mesh IDs;
        /// when it is null, every node is tested.
        /// </summary>
        protected MeshLookupGrid meshlookup;
        /// <summary>
        /// IOException caught in DrawNode while loading buffers. It is kept here so drawing can go
        /// on, and SharedCleanup rethrows it after GL state has been restored. SharedSetup1 resets
        /// it.
        /// </summary>
        protected IOException ioexception;

        /// <summary>
        /// texture3dsupport gates both the ambient-occlusion programs in Init and the 3D texture
        /// loaded by SetSDFData; no GL work happens here.
        /// </summary>
        public SceneRenderer(Renderer renderer, bool texture3dsupport = false)
        {
            this.texture3DSupport = texture3dsupport;
            this.renderer = renderer;
        }

        public void SetMeshLookup(MeshLookupGrid mlu) => this.meshlookup = mlu;

        /// <summary>
        /// Dispose everything
        /// </summary>
        public void Dispose()
        {
            // Framebuffers and their depth buffer go first. Textures and pick renderbuffers are
            // handed to GLDisposeQueue, while programs are deleted through GLHelper.
            DisposeRenderAndFrameBuffers();
            GLDisposeQueue.DeleteTextures(new[] { maskHandle, sdfTextureHandle });
            GLDisposeQueue.DeleteRenderbuffers(this.pickBufferHandles);
            GLHelper.DeleteProgram(this.renderProgram);
            GLHelper.DeleteProgram(this.renderProgramClip);
            GLHelper.DeleteProgram(this.renderProgramAO);
            GLHelper.DeleteProgram(this.renderProgramAOClip);
            GLHelper.DeleteProgram(this.pickProgram);
            GLHelper.DeleteProgram(this.pickProgramClip);
            GLHelper.DeleteProgram(this.measureProgram);
            GLHelper.DeleteProgram(this.measureProgramClip);
            GLHelper.DeleteProgram(this.LineProgram);
            DisposeGPUBuffers();
            // Nodes drawn by Render were recorded in SlimNodesToClean; pruning them to a 0 KB
            // limit inside the GL context releases what GPU memory they still hold.
            renderer.RunInContext(() => GPUBuffers.PruneMemory(this.SlimNodesToClean, 0));
            this.SlimNodesToClean.Clear();
            this.SlimNodesToCleanSet.Clear();
        }

        /// <summary>
        /// RenderBuffers holds only the depth renderbuffer shared by both framebuffers; the two
        /// color textures belong to the RenderBuffer and SecondaryTexture objects and are released
        /// through them. The arrays are nulled so a second call skips the GL deletes.
        /// </summary>
        private void DisposeRenderAndFrameBuffers()
        {
            if (this.RenderBuffers is not null)
                OpenTK.Graphics.ES30.GL.DeleteRenderbuffers(this.RenderBuffers.Length, this.RenderBuffers);
            if (this.FrameBuffers is not null)
                OpenTK.Graphics.ES30.GL.DeleteFramebuffers(this.FrameBuffers.Length, this.FrameBuffers);
            this.RenderBuffers = null;
            this.FrameBuffers = null;
            this.RenderBuffer?.Dispose();
            this.SecondaryTexture?.Dispose();
        }

        public void SetCamera(Camera ctrl) { this.camera = ctrl; }
        public void OnSleep() { }
        /// <summary>
        /// Prunes this renderer's nodes to a 0 KB limit. The list is captured in a local, so a
        /// deferred call works on the list present now even if Nodes is replaced before it runs.
        /// The prune runs at once when already inside the GL context.
        /// </summary>
        public void DisposeGPUBuffers()
        {
            var localnodes = this.nodes;
            if (Renderer.InGLContext)
                GPUBuffers.PruneMemory(localnodes, 0);
            else
                renderer.RunInContext(() => GPUBuffers.PruneMemory(localnodes, 0));
        }

        public List<SlimNode> Nodes { get => this.nodes; set => this.nodes = value; }

        /// <summary>
        /// Dictionary from MeshID to SlimNode
        /// </summary>
        private Dictionary<int, SlimNode> NodesMap;

        public void SetScene(List<SlimNode> nodes)
        {
            this.Nodes = nodes;
            // ToDictionary throws when two nodes share a MeshID; that error is reported and the
            // map left null rather than failing SetScene. A null list yields an empty map.
            try { this.NodesMap = nodes?.ToDictionary(sn => sn.MeshID) ?? new Dictionary<int, SlimNode>(); }
            catch (Exception ex) { NodesMap = null; CrashReporting.ReportError(ex); }
        }

        /// <summary>
        /// Draws the RenderBuffer texture over the whole current viewport: x and y span clip space
        /// from -1 to 1, and u, v cover the full texture.
        /// </summary>
        public void RenderQuad()
        {
            this.renderer.RenderQuads(new[]
            {
                new TexturedQuad()
                {
                    texture = this.RenderBuffer,
                    u1 = 0,
                    u2 = 1,
                    v1 = 0,
                    v2 = 1,
                    x1 = -1,
                    x2 = 1,
                    y1 = -1,
                    y2 = 1
                }
            });
        }

        /// <summary>
        /// Set from the world2sdf argument; SetupInputStage multiplies the inverse camera view by
        /// it to give the View2SDF uniform.
        /// </summary>
        private Double4x4 view2SDFTransform;
        private int sdfTextureHandle;
        /// <summary>
        /// Replaces the 3D texture. The previous one is deleted and the handle zeroed first, so
        /// when support is off, the filename is null or the image is not GL_ALPHA, the handle stays
        /// 0 and Color passes use the programs without ambient occlusion. A parse error reported by
        /// DDSLoader is thrown.
        /// </summary>
        public void SetSDFData(Double4x4 world2sdf, string filename)
        {
            if (this.sdfTextureHandle > 0)
                GL.DeleteTexture(this.sdfTextureHandle);
            this.sdfTextureHandle = 0;
            if (this.texture3DSupport && filename is not null)
            {
                this.view2SDFTransform = world2sdf;
                var ddsimage = BimServer.Rendering.DDSLoader.LoadDDS(filename);
                if (ddsimage == null && BimServer.Rendering.DDSLoader.error != null)
                    throw new Exception("Failed parsing SDF file: " + BimServer.Rendering.DDSLoader.error);
                if (ddsimage.Format == BimServer.Rendering.DDSLoader.TextureFormat.GL_ALPHA)
                    renderer.RunInContext(() =>
                    {
                        // Runs inside the GL context and uploads one unsigned byte per voxel as an
                        // alpha 3D texture. Linear filtering gives the shader interpolated samples
                        // between voxels.
                        this.sdfTextureHandle = GL.GenTexture();
                        TextureTarget texttarget = TextureTarget.Texture3D;
                        GL.BindTexture(texttarget, this.sdfTextureHandle);
                        GL.TexParameter(texttarget, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
                        GL.TexParameter(texttarget, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
                        GL.TexImage3D(TextureTarget3D.Texture3D, 0, (TextureComponentCount)OpenTK.Graphics.ES30.PixelFormat.Alpha, ddsimage.Width, ddsimage.Height, ddsimage.Depth, 0, OpenTK.Graphics.ES30.PixelFormat.Alpha, PixelType.UnsignedByte, ddsimage.Data);
                        GL.BindTexture(texttarget, 0);
                    });
            }
        }

        /// <summary>
        /// A data holder with the per-pass render settings, to avoid doing same sets twice.
        /// </summary>
        protected struct RenderContext
        {
            /// <summary>
            /// Uniform locations looked up for the bound program; a program without the uniform
            /// gives -1, and GL ignores uniform calls at location -1.
            /// </summary>
            public int wvpHandle;
            public int wvHandle;
            public int idoHandle;
            public int diffuseHandle;
            public Matrix4 view; // Transposed
            public Matrix4 projection; // Transposed
            public Float3 eyepos;
            /// <summary>
            /// Polygons counted in the current call, including the estimates that box-tested nodes
            /// add; DrawNode ends a call once this reaches maxpolys.
            /// </summary>
            public int polys;
            public int maxpolys;
            public ViewFrustum frustum;
            /// <summary>
            /// IDOffset last sent to the shader. The value -1 forces the first DrawNode of a pass
            /// to send it; later nodes send it only when it changes.
            /// </summary>
            public int currentIDO;
            /// <summary>
            /// Framebuffer bound when the entry point began, read in SharedSetup1 and rebound by
            /// SharedCleanup and GetPicks.
            /// </summary>
            public int screenFBO;
            /// <summary>
            /// Start of the current pass; DrawNode stops a pass once a buffer load completes more
            /// than 0.1 s after this.
            /// </summary>
            public DateTime StartTime;
            /// <summary>
            /// Program chosen for the pass. currentProgram is the one actually bound, which is the
            /// box program while occlusion boxes are drawn; DrawNode and DrawBox switch programs
            /// only when the two differ.
            /// </summary>
            public int program;
            public int currentProgram;
        }
        protected RenderContext rc;

        /// <summary>
        /// Runs once per instance: renderProgram stays -1 until created, so later calls return at
        /// once. It needs the GL context current and builds all programs, the mask texture, the
        /// pick framebuffers and the unit box vertex buffer.
        /// </summary>
        protected void Init()
        {
            if (this.renderProgram >= 0) return;
            bool es3 = false;
            appleclip = false;
            // Shader prefix that enables the clip-distance extension and its define; empty when
            // appleclip is false, so the clip programs then rely on the CLIP define alone.
            string extension = appleclip ? "#extension GL_APPLE_clip_distance : enable\n#define USE_APPLE_CLIPPING\n" : "";
            this.renderProgram = GLHelper.CreateProgram("scenerender.vert", "scenerender.frag", true, new[] { "vPositionNormal", "vFaceID" }, "");
            this.renderProgramClip = GLHelper.CreateProgram("scenerender.vert", "scenerender.frag", true, new[] { "vPositionNormal", "vFaceID" }, extension + "#define CLIP\n");
            // Without 3D texture support the ambient-occlusion programs stay -1. SetupInputStage
            // never selects them then, because SetSDFData leaves sdfTextureHandle at 0.
            if (texture3DSupport)
            {
                this.renderProgramAO = es3
                    ? GLHelper.CreateProgram("scenerender_es3.vert", "scenerender_ao_es3.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n" + extension)
                    : GLHelper.CreateProgram("scenerender.vert", "scenerender_ao.frag", true, new[] { "vPositionNormal", "vFaceID" }, "");
                this.renderProgramAOClip = es3
                    ? GLHelper.CreateProgram("scenerender_es3.vert", "scenerender_ao_es3.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n" + extension + "#define CLIP\n")
                    : GLHelper.CreateProgram("scenerender.vert", "scenerender_ao.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#define CLIP\n");
            }

            // Mask texture allocated MASK_WIDTH by maskHeight in RGBA8 with no data; UpdateMask
            // fills it and reallocates it when more rows are needed.
            GL.GenTextures(1, out this.maskHandle);
            GL.BindTexture(TextureTarget.Texture2D, this.maskHandle);
            GL.TexImage2D(TextureTarget.Texture2D, 0, OpenTK.Graphics.ES30.PixelInternalFormat.Rgba, MASK_WIDTH, this.maskHeight, 0, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, IntPtr.Zero);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            // Each step of two gives a color and a depth renderbuffer of MEASURE_BUFFER_WIDTH by 2
            // pixels, enough for the 2 by 1 Pick, 3 by 1 MeasurePick and 3 by 2 axis readbacks.
            GL.GenRenderbuffers(this.pickBufferHandles.Length, this.pickBufferHandles);
            for (int i = 0; i < this.pickBufferHandles.Length; i += 2)
            {
                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, this.pickBufferHandles[i + 0]);
                GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.Rgba8, MEASURE_BUFFER_WIDTH, 2);

                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, this.pickBufferHandles[i + 1]);
                GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, MEASURE_BUFFER_WIDTH, 2);

                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
            }

            GL.GenFramebuffers(this.pickFboHandles.Length, this.pickFboHandles);
            // Walks the renderbuffers in pairs, so i = 0, 2, ..., 10 attaches pair i/2 to
            // framebuffer i/2. The last framebuffer stays bound, which is why SharedSetup1 reads
            // the bound framebuffer before calling Init.
            for (int i = 0; i < this.pickBufferHandles.Length; i += 2)
            {
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.pickFboHandles[i / 2]);
                GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, this.pickBufferHandles[i + 0]);
                GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, this.pickBufferHandles[i + 1]);
                var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
                if (status != FramebufferErrorCode.FramebufferComplete)
                    throw new Exception("PickBuffer1 status: " + status.ToString());
            }

            // Pick and measure programs share pick.vert and differ in their fragment shader; the
            // CLIP define yields the variants that apply ClipPlane in the shader.
            this.pickProgram = GLHelper.CreateProgram("pick.vert", "pick.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n");
            this.pickProgramClip = GLHelper.CreateProgram("pick.vert", "pick.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n #define CLIP\n");
            this.measureProgram = GLHelper.CreateProgram("pick.vert", "measure.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n");
            this.measureProgramClip = GLHelper.CreateProgram("pick.vert", "measure.frag", true, new[] { "vPositionNormal", "vFaceID" }, "#version 300 es\n #define CLIP\n");

            // The line program takes a third vertex attribute, which DrawNode feeds from the
            // per-vertex color index buffer at attribute 2.
            this.LineProgram = GLHelper.CreateProgram("modelLines.vert", "modelLines.frag", true, new[] { "vPositionNormal", "vFaceID", "vLineID" }, "");

            // unit box:
            string vertprog = "uniform highp mat4 WorldViewProjection;\nattribute highp vec3 vPosition;\nvoid main()\n{\ngl_Position = vec4(vPosition,1.0)*WorldViewProjection;\n}\n";
            string fragprog = "void main()\n{\ngl_FragColor =  vec4(vec3(1.0), 0.3);\n}\n";
            this.boxProgram = GLHelper.CreateProgram(vertprog, fragprog, false, null, "");

            this.boxWvpHandle = GL.GetUniformLocation(this.boxProgram, "WorldViewProjection");
            // Unit box uploaded once as three floats per vertex. DrawBox draws 36 of these
            // vertices (12 triangles), scaled and moved onto each node's bounds.
            var unitbox = Common.BimEngine.MeshUtils.CreateUnitBox();
            GL.GenBuffers(1, out boxHandle);
            GL.BindBuffer(BufferTarget.ArrayBuffer, boxHandle);
            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(unitbox.Vertices.Length * 3 * 4), unitbox.Vertices, BufferUsage.StaticDraw);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
        }

        #region Render Functions
        /// <summary>
        /// Nodes drawn by Render, in first-draw order; the HashSet keeps any node from entering the
        /// list twice. Dispose prunes them.
        /// </summary>
        List<SlimNode> SlimNodesToClean = new List<SlimNode>();
        HashSet<SlimNode> SlimNodesToCleanSet = new HashSet<SlimNode>();
        /// <summary>
        /// Occlusion queries are used only on GLES3. Otherwise every visible node is drawn in full,
        /// and OccludedLastFrame plays no part in Render's choices or MeasurePick.
        /// </summary>
        readonly bool OcclusionEnabled = Renderer.GLES3;
        /// <summary>
        /// Queries in issue order. GetOcclusionNodes consumes them from the front, and SetupTarget
        /// deletes any left over when a new frame starts.
        /// </summary>
        Queue<OcclusionQuery> OcclusionQueue = new Queue<OcclusionQuery>();

        /// <summary>
        /// Color texture of fboHandle, replaced by EnsureRenderBuffer whenever the screen size
        /// changes or the texture is no longer valid.
        /// </summary>
        public Common.DependencyServices.Texture RenderBuffer { get; set; }
        private Common.DependencyServices.Texture SecondaryTexture;

        /// <summary>
        /// Draws extra meshes into the secondary framebuffer, clearing only its color so the shared
        /// scene depth still hides them, with depth writes off. It then blends that texture as a
        /// full-screen quad over the framebuffer bound on entry, which SharedCleanup rebinds. Needs
        /// a prior Render, which creates SecondaryTexture.
        /// </summary>
        public void DrawSecondary(IEnumerable<Mesh3D> meshes)
        {
            SharedSetup1();
            SetupInputStage(RenderMode.Color);

            GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.secondaryFboHandle);
            GL.Viewport(0, 0, this.SecondaryTexture.Width, this.SecondaryTexture.Height);
            GL.ClearColor(0, 0, 0, 0);
            GL.Clear(ClearBufferMask.ColorBufferBit);
            GL.Enable(EnableCap.DepthTest);
            GL.Enable(EnableCap.Blend);
            GL.Disable(EnableCap.CullFace);
            GL.DepthMask(false);

            // Same transposed view-projection product that DrawNode builds, so these meshes line
            // up with the scene.
            renderer.Render3DMeshes(meshes.ToArray(), rc.projection * rc.view);

            SharedCleanup();

            // SharedCleanup disabled blending, so it is turned back on for the composite quad and
            // off again after it.
            GL.Enable(EnableCap.Blend);

            this.renderer.RenderQuads(new[]
            {
                new TexturedQuad()
                {
                    texture = this.SecondaryTexture,
                    u1 = 0,
                    u2 = 1,
                    v1 = 0,
                    v2 = 1,
                    x1 = -1,
                    x2 = 1,
                    y1 = -1,
                    y2 = 1
                }
            });
            GL.Disable(EnableCap.Blend);
        }

        /// <summary>
        /// Creates a framebuffer with an RGBA8 texture as color (nearest filtering, edge clamping)
        /// and a 16-bit depth renderbuffer. Passing depthHandleToReuse attaches an existing depth
        /// buffer instead, so two framebuffers share depth. Throws when the framebuffer is
        /// incomplete, and leaves the new framebuffer bound.
        /// </summary>
        private static (int FboHandle, int ColorHandle, int DepthHandle) CreateFrameBuffer(int width, int height, int? depthHandleToReuse = null)
        {
            GL.GenTextures(1, out var colorHandle);
            GL.BindTexture(TextureTarget.Texture2D, colorHandle);
            GL.TexImage2D(TextureTarget.Texture2D, 0, OpenTK.Graphics.ES30.PixelInternalFormat.Rgba, width, height, 0, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, IntPtr.Zero);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapS, (int)TextureWrapMode.ClampToEdge);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureWrapT, (int)TextureWrapMode.ClampToEdge);
            GL.BindTexture(TextureTarget.Texture2D, 0);

            int depthHandle;
            if (depthHandleToReuse != null)
            { // then don't create new depth buffer (used for second FBO with shared depth buffer such as 2nd pass intermediate FBO)
                depthHandle = (int)depthHandleToReuse;
            }
            else
            {
                GL.GenRenderbuffers(1, out depthHandle);
                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, depthHandle);
                GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, width, height);
                GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
            }

            GL.GenFramebuffers(1, out int fboHandle);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, fboHandle);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, depthHandle);
            GL.FramebufferTexture2D(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, TextureTarget.Texture2D, colorHandle, 0);
            var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete)
                throw new Exception("RenderBuffer status: " + status.ToString());
            return (fboHandle, colorHandle, depthHandle);
        }


        /// <summary>
        /// GL names owned here: the two framebuffers and their one shared depth renderbuffer; null
        /// until EnsureRenderBuffer creates them.
        /// </summary>
        int[] RenderBuffers;
        int[] FrameBuffers;
        /// <summary>
        /// Returns true when the current targets match the screen size and the color texture still
        /// exists in the GL context. Otherwise it deletes and recreates both framebuffers and
        /// returns false, which Render takes as a reason to restart the frame at node 0, since the
        /// new texture holds nothing.
        /// </summary>
        protected bool EnsureRenderBuffer()
        {
            int width = (int)camera.ScreenResolution.X;
            int height = (int)camera.ScreenResolution.Y;
            // IsTexture catches a handle that no longer names a texture, for example after the GL
            // context was recreated, even when the size is unchanged.
            bool ok = this.RenderBuffer != null && ((GLTexture)this.RenderBuffer).Handle >= 0 && GL.IsTexture(((GLTexture)this.RenderBuffer).Handle);
            if (this.RenderBuffer != null && this.RenderBuffer.Width == width && this.RenderBuffer.Height == height && ok) return true;
            DisposeRenderAndFrameBuffers();

            // https://en.wikibooks.org/wiki/OpenGL_Programming/Post-Processing
            {
                var fb1 = CreateFrameBuffer(width, height);
                var fboHandle = fb1.FboHandle;
                var colorHandle = fb1.ColorHandle;
                var depthHandle = fb1.DepthHandle;
                this.fboHandle = fboHandle;

                // The second framebuffer reuses the first one's depth renderbuffer, so
                // RenderBuffers needs only that one handle.
                var fb2 = CreateFrameBuffer(width, height, depthHandle);
                var secondaryFboHandle = fb2.FboHandle;
                var secondaryColorHandle = fb2.ColorHandle;
                this.secondaryFboHandle = secondaryFboHandle;

                this.FrameBuffers = new[] { fboHandle, secondaryFboHandle };
                this.SecondaryTexture = new GLTexture(secondaryColorHandle, width, height, "Secondary");

                this.RenderBuffer = new GLTexture(colorHandle, width, height, "scenerenderer target");
                this.RenderBuffers = new[] { depthHandle };
            }
            return false;
        }

        /// <summary>
        /// The bound framebuffer must be read before Init, which leaves a pick framebuffer bound,
        /// and UpdateMask must follow Init, which creates the mask texture. Resetting ioexception
        /// keeps a failure from an earlier call from being thrown again.
        /// </summary>
        protected void SharedSetup1()
        {
            ioexception = null;
            GL.GetInteger(GetPName.FramebufferBinding, out this.rc.screenFBO);
            Init();
            UpdateMask();
        }
        /// <summary>
        /// Fills rc for a pass: camera matrices, the program for the mode, clip handling, textures
        /// and uniforms, vertex attributes 0 and 1, the view frustum and the start time. A positive
        /// forceprogram overrides the program choice, but clip handling still applies.
        /// </summary>
        protected void SetupInputStage(RenderMode mode, int forceprogram = 0)
        {
            Matrix4 viewmat = camera.GetViewMatrix().ToMatrix();
            // Aspect ratio is screen width over height, so 1920 by 1080 gives about 1.78. Picks
            // later replace this projection through SetupPickProjection.
            var projmat = camera.GetProjectionMatrix(camera.ScreenResolution.X / camera.ScreenResolution.Y);
            Matrix4 projection = projmat.ToMatrix();

            // Notice: yes, we assign view as the transposed
            // of the camera-view and not just as the
            // camera-view - because calculations
            // (which you see below) involving view/projection
            // require that they be transposed before operations.
            // To be elaborate: when drawing, we need to transpose
            // the world-matrix before multiplying with the view/projection.
            // This is alot less work thank transposing the world-matrix and
            // the view/projection.
            rc.view = Matrix4.Transpose(viewmat);
            rc.projection = Matrix4.Transpose(projection);
            rc.eyepos = camera.EyePos.ToFloat3();
            // Resetting polys starts this call's budget from zero; it does not carry over between
            // the calls of a split frame.
            rc.polys = 0;
            rc.currentIDO = -1;
            var program = forceprogram;
            if (forceprogram <= 0)
            {
                switch (mode)
                {
                    case RenderMode.Color:
                        program = sdfTextureHandle > 0 ? renderProgramAO : renderProgram;
                        break;
                    case RenderMode.Pick:
                        program = pickProgram;
                        break;
                    case RenderMode.Measure:
                        program = measureProgram;
                        break;
                }
            }
            if (clipPlane != Float4.Zero && !float.IsNaN(clipPlane.W))
            {
                // Pick passes always clip in the shader. Other modes do so only with appleclip;
                // otherwise the clip plane is made the near clipping plane by rewriting the
                // projection below.
                if (mode == RenderMode.Pick || appleclip)
                {
                    if (forceprogram <= 0)
                    {
                        switch (mode)
                        {
                            case RenderMode.Color:
                                program = sdfTextureHandle > 0 ? renderProgramAOClip : renderProgramClip;
                                break;
                            case RenderMode.Pick:
                                program = pickProgramClip;
                                break;
                            case RenderMode.Measure:
                                program = measureProgramClip;
                                break;
                        }
                    }
                    if (appleclip) GL.Enable(ClipDistance0);
                }
                else
                {
                    // The plane moves into view space: the normal through the view rotation, and w
                    // shifted by the dot of the normal with the view-space image of the world
                    // origin. Unlike in SetupClip, the normal is not normalized here.
                    OpenTK.Vector3 vec = OpenTK.Vector3.TransformNormal(new OpenTK.Vector3(clipPlane.X, clipPlane.Y, clipPlane.Z), viewmat);
                    var viewSpacePlane = new Vector4(vec, clipPlane.W - OpenTK.Vector3.Dot(vec, OpenTK.Vector3.TransformPosition(OpenTK.Vector3.Zero, viewmat)));

                    // The inverse projection maps a clip-space corner back into view space, where
                    // it is compared with the plane.
                    OpenTK.Matrix4 matrix = projection;
                    matrix.Invert();

                    // For w above 0, the near corner with signs opposite to the plane's x and y is
                    // tested, and only when it lies in front of the plane is the third row
                    // replaced. The scale is c = 0.5 / max(2, w): w = 4 gives 0.125, and any w up
                    // to 2 gives 0.25.
                    if (viewSpacePlane.W > 0)
                    {
                        var vec2 = new Vector4((float)-Math.Sign(viewSpacePlane.X), (float)-Math.Sign(viewSpacePlane.Y), -1, 1);
                        var q = Vector4.Transform(vec2, matrix);
                        var c = 0.5f / Math.Max(2, viewSpacePlane.W);
                        if (OpenTK.Vector3.Dot(q.Xyz, viewSpacePlane.Xyz) < 0) // If is in front of the plane
                        {
                            rc.projection.Row2 = -c * viewSpacePlane + new Vector4(0, 0, rc.projection.Row3.Z, 0);
                        }
                    }
                    else
                    {
                        // Otherwise the far corner with the plane's own x and y signs is used, and
                        // c = 2 / max(1, q·plane): a dot of 4 gives 0.5, a dot under 1 gives 2.
                        // The third row of the transposed projection, which yields clip-space z,
                        // becomes the scaled plane minus the fixed term.
                        var vec2 = new Vector4((float)Math.Sign(viewSpacePlane.X), (float)Math.Sign(viewSpacePlane.Y), 1, 1);
                        var q = Vector4.Transform(vec2, matrix);
                        var c = 2 / Math.Max(1, Vector4.Dot(q, viewSpacePlane));
                        rc.projection.Row2 = Math.Abs(c) * viewSpacePlane - new Vector4(0, 0, rc.projection.Row3.Z, 0);
                    }
                }
            }
            else
            {
                if (appleclip) GL.Disable(ClipDistance0);
            }
            // Program and uniform locations are recorded in rc so DrawNode can set per-node
            // matrices and switch back after box draws.
            GL.UseProgram(program);
            rc.program = program;
            rc.currentProgram = program;
            rc.wvpHandle = GL.GetUniformLocation(program, "WorldViewProjection");
            rc.wvHandle = GL.GetUniformLocation(program, "WorldView");
            rc.idoHandle = GL.GetUniformLocation(program, "IDOffset");
            rc.diffuseHandle = GL.GetUniformLocation(program, "Diffuse");
            // The SDF texture goes on unit 1, keeping unit 0 for IDMap. View2SDF is the inverse
            // camera view times the world-to-SDF matrix, transposed like the other matrices.
            if (mode == RenderMode.Color && this.sdfTextureHandle > 0)
            {
                var sdfhandle = GL.GetUniformLocation(program, "View2SDF");
                if (sdfhandle >= 0)
                {
                    var inv = Double4x4.Invert(this.camera.GetViewMatrix()) * view2SDFTransform;
                    var matrix = inv.ToMatrix();
                    matrix = Matrix4.Transpose(matrix);
                    GL.UniformMatrix4(sdfhandle, false, ref matrix);

                    GL.ActiveTexture(TextureUnit.Texture1);
                    GL.Uniform1(GL.GetUniformLocation(program, "SDFMap"), 1);
                    GL.BindTexture(TextureTarget.Texture3D, this.sdfTextureHandle);
                }
            }

            // SetupClip takes the untransposed view matrix and sends ClipPlane in view space
            // whenever the program declares that uniform.
            SetupClip(program, viewmat);
            var iddLoc = GL.GetUniformLocation(program, "IDMap");
            var iddHeight = GL.GetUniformLocation(program, "IDMapHeight");

            // IDMap is the mask texture on unit 0; IDMapHeight gives the shader its current row
            // count, which UpdateMask may have raised.
            if (iddLoc >= 0)
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.Uniform1(iddLoc, 0);
                GL.Uniform1(iddHeight, this.maskHeight);
                GL.BindTexture(TextureTarget.Texture2D, this.maskHandle);
            }
            // Attributes 0 and 1 carry the packed position and normal and the face IDs; attribute
            // 2 is enabled only by SetModelLinesProgram.
            GL.EnableVertexAttribArray(0);
            GL.EnableVertexAttribArray(1);

            // Frustum from the untransposed projection and the camera's eye and direction, with +Y
            // as up; SlimNode.Cull tests nodes against it.
            rc.frustum = new ViewFrustum();
            rc.frustum.SetFrustum(projmat);
            rc.frustum.SetView(camera.EyePos, camera.EyePos + camera.GetViewDirection(), new Double3(0, 1, 0));
            rc.StartTime = DateTime.Now;
        }

        /// <summary>
        /// Opaque state: depth test with less-or-equal, so geometry at equal depth drawn later
        /// still passes; depth writes on; no blending or stencil; back faces culled.
        /// </summary>
        protected void SetupOutputStage()
        {
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);
            GL.DepthMask(true);
            GL.Disable(EnableCap.Blend);
            GL.Disable(EnableCap.StencilTest);
            GL.Enable(EnableCap.CullFace);
            GL.CullFace(CullFaceMode.Back); // culls backfaces
        }

        /// <summary>
        /// Sends ClipPlane in the view space given by viewmat: the normal transformed and
        /// normalized, and w shifted by the dot of that normal with the transformed world origin.
        /// With no clip plane, the fixed plane (0, 1, 0, 100000) is sent in its place. Programs
        /// without the uniform get nothing.
        /// </summary>
        private void SetupClip(int program, Matrix4 viewmat)
        {
            var clipPlaneLoc = GL.GetUniformLocation(program, "ClipPlane");
            if (clipPlaneLoc >= 0)
            {
                if (this.clipPlane != Float4.Zero)
                {
                    OpenTK.Vector3 vec = OpenTK.Vector3.TransformNormal(new OpenTK.Vector3(clipPlane.X, clipPlane.Y, clipPlane.Z), viewmat);
                    vec.Normalize();
                    GL.Uniform4(clipPlaneLoc, new Vector4(vec, clipPlane.W - OpenTK.Vector3.Dot(vec, OpenTK.Vector3.TransformPosition(OpenTK.Vector3.Zero, viewmat))));
                }
                else
                    GL.Uniform4(clipPlaneLoc, new Vector4(0, 1, 0, 100000));
            }
        }
        /// <summary>
        /// Undoes pass state, including attribute 2 used by lines, rebinds the framebuffer recorded
        /// at setup, and restores the screen-sized viewport once a RenderBuffer exists. A deferred
        /// IOException is thrown last, so GL state is already restored when it propagates.
        /// </summary>
        protected void SharedCleanup()
        {
            GL.DisableVertexAttribArray(0);
            GL.DisableVertexAttribArray(1);
            GL.DisableVertexAttribArray(2);
            GL.Disable(EnableCap.CullFace);
            GL.Disable(EnableCap.Blend);
            GL.DepthMask(false);
            GL.ColorMask(true, true, true, true);
            GL.Disable(EnableCap.DepthTest);
            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
            GL.BindBuffer(BufferTarget.ElementArrayBuffer, 0);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.rc.screenFBO);
            if (this.RenderBuffer != null)
                GL.Viewport(0, 0, (int)camera.ScreenResolution.X, (int)camera.ScreenResolution.Y);
            if (ioexception != null)
                throw ioexception;
        }

        /// <summary>
        /// Wraps the draw in an occlusion query marked as a mesh query. GetOcclusionNodes later
        /// sets the node's OccludedLastFrame from it but never yields it. Returns DrawNode's stop
        /// flag.
        /// </summary>
        protected bool DrawNode(SlimNode sn, RenderMode mode, bool occlusionTest)
        {
            if (!occlusionTest)
                return DrawNode(sn, mode);
            var oq = new OcclusionQuery() { SlimNode = sn, IsBoxQuery = false };
            oq.BeginQuery();
            bool broken = DrawNode(sn, mode);
            oq.EndQuery();
            OcclusionQueue.Enqueue(oq);
            return broken;
        }
        /// <summary>
        /// Draws one node with the program in rc and returns true when the call should stop: the
        /// polygon count reached maxpolys, or a buffer load finished more than 0.1 s into the pass.
        /// If a box draw left the box program bound, SetBoxProgram(false) first rebinds rc.program
        /// and turns writes back on.
        /// </summary>
        protected bool DrawNode(SlimNode sn, RenderMode mode)
        {
            if (this.rc.currentProgram != this.rc.program)
                this.rc.currentProgram = SetBoxProgram(false);
            int localpolys = 0;
            bool timeout = false;
            try
            {
                // Loads the node's GPU buffers if absent, which may prune other nodes; true means
                // a load happened, and only then is the time budget checked.
                var addresult = GPUBuffers.Ensure(sn, nodes);
                if (addresult == true)
                    if ((DateTime.Now - this.rc.StartTime).TotalSeconds > 0.1)
                        timeout = true; // timeout imposed as loading may take a single long time which destroys framerate without this limit being imposed
                var gpu = (GPUBuffers)sn.GPUBuffers;
                // With row-vector matrices, world times view is the world-view; transposing each
                // and swapping the order gives its transpose, matching rc's layout.
                // WorldViewProjection is built the same way.
                var worldview = rc.view * Matrix4.Transpose(sn.World.ToMatrix());
                var worldviewprojection = rc.projection * worldview;
                // IDOffset is sent only when it differs from the previous node's, saving a uniform
                // call for runs of nodes sharing an offset.
                if (rc.currentIDO != sn.IDOffset)
                {
                    rc.currentIDO = sn.IDOffset;
                    GL.Uniform1(rc.idoHandle, sn.IDOffset);
                }
                GL.UniformMatrix4(rc.wvpHandle, false, ref worldviewprojection);
                GL.UniformMatrix4(rc.wvHandle, false, ref worldview);

                // Attribute 0 reads four signed shorts per vertex normalized to -1..1; attribute 1
                // reads two unsigned shorts as plain values.
                GL.BindBuffer(BufferTarget.ArrayBuffer, gpu.buffers[0]);
                GL.VertexAttribPointer(0, 4, VertexAttribPointerType.Short, true, 0, IntPtr.Zero);
                GL.BindBuffer(BufferTarget.ArrayBuffer, gpu.buffers[1]);
                GL.VertexAttribPointer(1, 2, VertexAttribPointerType.UnsignedShort, false, 0, IntPtr.Zero);
                switch (sn.GetGeometryMode())
                {
                    case SlimNodeGeometryMode.Trianglestrip:
                        {
                            // Diffuse colors go to consecutive uniform locations starting at
                            // Diffuse, one per entry, with alpha capped at 0.99 before upload.
                            if (mode == RenderMode.Color)
                            {
                                for (int i = 0; i < sn.DiffuseColors.Length; i++)
                                {
                                    var dc = sn.DiffuseColors[i];
                                    GL.Uniform4(rc.diffuseHandle + i, new Vector4(dc.X, dc.Y, dc.Z, Math.Min(0.99f, dc.W)));
                                }
                            }
                            GL.BindBuffer(BufferTarget.ElementArrayBuffer, gpu.buffers[2]);
                            // VisibleIndexRanges holds start and end index pairs. Each pair draws
                            // end − start indices from byte offset start × 2, since indices are
                            // 16-bit. For {0, 30, 60, 90} that is 30 indices from byte 0 and 30
                            // from byte 120. A trailing odd entry is ignored.
                            if (sn.VisibleIndexRanges == null)
                            {
                                GL.DrawElements(BeginMode.Triangles, sn.IndexBuffer.Count, DrawElementsType.UnsignedShort, IntPtr.Zero);
                            }
                            else
                            {
                                for (var i = 0; i < sn.VisibleIndexRanges.Length - 1; i += 2)
                                    GL.DrawElements(BeginMode.Triangles, sn.VisibleIndexRanges[i + 1] - sn.VisibleIndexRanges[i], DrawElementsType.UnsignedShort, new IntPtr(sn.VisibleIndexRanges[i] * 2));
                            }
                            // The budget counts every triangle of the index buffer even when
                            // ranges draw fewer; 300 indices count as 100 polygons.
                            localpolys = sn.IndexBuffer.Count / 3;
                        }
                        break;
                    case SlimNodeGeometryMode.Lines:
                        {
                            // Lines are drawn one pixel-density unit wide. Attribute 2 reads the
                            // color index buffer as four normalized bytes per vertex, and every
                            // vertex of VertexBuffer is drawn as part of a line list.
                            OpenTK.Graphics.ES20.GL.LineWidth(Droid.Utilities.Utils.PixelDensity);
                            GL.BindBuffer(BufferTarget.ArrayBuffer, gpu.buffers[2]);
                            GL.VertexAttribPointer(2, 4, VertexAttribPointerType.UnsignedByte, true, 0, IntPtr.Zero);
                            GL.DrawArrays(BeginMode.Lines, 0, sn.VertexBuffer.Count);
                        }
                        break;
                    default:
                        throw new Exception("Unsupported primitive type uncaught by 'SlimNode.GetGeometryMode()'");
                }
            }
            catch (IOException ex)// file issue of some kind
            {
                // Only an IOException is kept for later; other exceptions propagate from here. A
                // node that failed to load adds no polygons.
                this.ioexception = ex;
            }
            this.rc.polys += localpolys;
            // Non-short-circuit or of the two stop conditions; polys keep growing across all nodes
            // drawn in this call.
            return this.rc.polys >= this.rc.maxpolys | timeout; // ignore or terminate render
        }

        /// <summary>
        /// Binds the main framebuffer when userenderbuffer is set. On clear, a new frame begins:
        /// backgroundColorFill paints the color with depth test, depth writes, blending and culling
        /// off, or else color is cleared to a fixed grey-blue. Depth is cleared to 1, and per-frame
        /// state is reset.
        /// </summary>
        protected void SetupTarget(bool userenderbuffer, bool clear, Action backgroundColorFill)
        {
            if (userenderbuffer)
            {
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.fboHandle);  // user shaders etc
                GL.Viewport(0, 0, this.RenderBuffer.Width, this.RenderBuffer.Height);
                var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            }
            if (clear)
            {
                GL.ClearDepth(1);
                if (backgroundColorFill != null)
                {
                    GL.Disable(EnableCap.DepthTest);
                    GL.DepthMask(false);
                    GL.Disable(EnableCap.Blend);
                    GL.Disable(EnableCap.CullFace);
                    backgroundColorFill();
                    // Depth writes must be on before clearing depth, since glClear honours the
                    // depth mask.
                    GL.DepthMask(true);
                    GL.Clear(ClearBufferMask.DepthBufferBit);
                }
                else
                {
                    GL.DepthMask(true);
                    GL.ClearColor(0.7f, 0.7f, 0.8f, 1);
                    GL.Clear(ClearBufferMask.DepthBufferBit | ClearBufferMask.ColorBufferBit);
                }
                // Queries left from an unfinished previous frame are deleted unread, so their
                // nodes keep the OccludedLastFrame value they already had.
                while (OcclusionQueue.TryDequeue(out var q))
                    q.Delete();
                transparents.Clear();
                ModelLines.Clear();
                // Tells GPUBuffers a new frame started; the flag it sets is handed to
                // SlimNode.PruneMemory.
                GPUBuffers.NewFrame();
                _StatOccluded = 0;
                _StatUnoccluded = 0;
                _StatCulled = 0;
                _StatTests = 0;
                _StartTime = DateTime.Now;
            }
        }

        /// <summary>
        /// Iterator that drains OcclusionQueue from the front: without sync it stops at the first
        /// query lacking a result, with sync it takes every query. Each result sets
        /// OccludedLastFrame to whether no pixels were drawn. Only box queries that drew pixels are
        /// yielded, so the caller can draw those nodes in full. Work happens only as MoveNext is
        /// called.
        /// </summary>
        IEnumerator<SlimNode> GetOcclusionNodes(bool sync)
        {
            while (OcclusionQueue.TryPeek(out var q) && (sync || q.HasResult()))
            {
                _StatTests++;
                OcclusionQueue.Dequeue();
                var occnode = q.SlimNode;
                occnode.OccludedLastFrame = !q.DrewPixels();
                if (!occnode.OccludedLastFrame)
                {
                    if (q.IsBoxQuery)
                        yield return occnode;
                }
            }
        }

        private DateTime _StartTime = DateTime.Now;
        /// <summary>
        /// Draws the scene into RenderBuffer and returns the index to resume from, or -1 once the
        /// frame is complete. The call that starts a frame never returns -1: with 100 opaque nodes
        /// and budget to spare it returns 100, and the next call with 100 drains queries, draws
        /// transparents and returns -1. Indices beyond nodes.Count point into transparents.
        /// </summary>
        public int Render(int firstObject, int maxpolys, Action backgroundColorFill)
        {
            this.rc.maxpolys = maxpolys;
            SharedSetup1();
            // Recreated targets hold nothing, so the frame restarts from the first node and is
            // cleared.
            if (!EnsureRenderBuffer())
                firstObject = 0;
            bool clear = firstObject == 0;
            SetupTarget(true, clear, backgroundColorFill);
            SetupInputStage(RenderMode.Color);
            SetupOutputStage();
            var broken = false;
            if (nodes == null) return -1;
            int count = 0;
            var occNodes = GetOcclusionNodes(false);
            // Visible boxes from finished queries are drawn ahead of the next indexed node. The
            // loop still ends once the indexed nodes run out, and leftover visible boxes wait for
            // the sync pass.
            while (firstObject < nodes.Count && !broken)
            {
                SlimNode sn;
                if (occNodes.MoveNext())
                    sn = occNodes.Current;
                else
                    sn = nodes[firstObject++];
                // A culled node is marked occluded, so when it comes back into view it is first
                // tested with a box query before being drawn in full.
                if (sn.Cull(rc.frustum, clipPlane, true))
                {
                    _StatCulled++;
                    sn.OccludedLastFrame = true;
                    continue;
                }
                // A node without world bounds cannot be box-tested, and one whose box contains the
                // eye is drawn in full rather than tested from inside its box.
                if (sn.WorldBoundingBox == null || (sn.OccludedLastFrame && sn.WorldBoundingBox.Contains(camera.EyePos.ToFloat3())))
                    sn.OccludedLastFrame = false;
                if (sn.GetGeometryMode() == SlimNodeGeometryMode.Lines)
                {
                    ModelLines.Add(sn);
                }
                else if (sn.OccludedLastFrame && OcclusionEnabled && !sn.IsTransparent)
                {
                    DrawBox(sn);
                    // A box costs a budget estimate of min(1, radius / distance) × 5000: radius 2
                    // seen from 10 units adds 1000, and an eye inside the sphere adds 5000.
                    rc.polys += (int)(Math.Min(1f, sn.WorldBoundingSphere.Radius / (rc.eyepos - sn.WorldBoundingSphere.Center).Length()) * 5000f);
                }
                else if (sn.IsTransparent)
                {
                    transparents.Add(sn);
                }
                else
                {
                    count++;
                    // Culling is off for nodes cut by the clip plane, so their inner faces show
                    // through the cut; other nodes get back faces culled.
                    if (clipPlane != Float4.Zero && sn.TouchesClipPlane)
                        GL.Disable(EnableCap.CullFace);
                    else
                        GL.Enable(EnableCap.CullFace);
                    // Drawn inside an occlusion query when queries are enabled, so the next frame
                    // can tell whether this node became hidden.
                    broken = DrawNode(sn, RenderMode.Color, OcclusionEnabled);
                    if (SlimNodesToCleanSet.Add(sn))
                        SlimNodesToClean.Add(sn);
                }
                // An iterator that has run out stays finished, so once more than 25 nodes have
                // been drawn, a fresh one is created on each step to pick up results finished
                // since.
                if (count > 25) occNodes = GetOcclusionNodes(false);
            }
            // Only a call that continues a frame waits for every outstanding query and draws the
            // nodes whose boxes proved visible, sorting transparent and line nodes into their
            // lists.
            if (!broken && !clear)
            {
                var occNodes2 = GetOcclusionNodes(true);
                while (!broken && occNodes2.MoveNext())
                {
                    var q = occNodes2.Current;
                    if (q.IsTransparent)
                    {
                        transparents.Add(q);
                    }
                    else if (q.GetGeometryMode() == SlimNodeGeometryMode.Lines)
                    {
                        ModelLines.Add(q);
                    }
                    else
                    {
                        broken = DrawNode(q, RenderMode.Color);
                    }
                    if (SlimNodesToCleanSet.Add(q))
                        SlimNodesToClean.Add(q);
                }
            }
            // The transparent phase runs once all indexed nodes are done, with depth writes off
            // and alpha blending on. firstObject keeps counting past nodes.Count: with 100 nodes,
            // index 102 is transparents[2], and a stop mid-phase resumes there.
            if (!broken && !clear && firstObject >= nodes.Count)
            {
                GL.DepthMask(false);
                GL.Enable(EnableCap.Blend);
                GL.BlendFunc(BlendingFactorSrc.SrcAlpha, BlendingFactorDest.OneMinusSrcAlpha);
                GL.BlendEquation(BlendEquationMode.FuncAdd);
                // transparent fase!
                while (firstObject < nodes.Count + transparents.Count && !broken)
                {
                    var transparentNode = transparents[firstObject++ - nodes.Count];
                    broken = DrawNode(transparentNode, RenderMode.Color, false);
                }
                if (!broken)
                {
                    // Drains any queries still queued, so every node's OccludedLastFrame is set
                    // for the next frame.
                    var occNodes2 = GetOcclusionNodes(true);
                    while (occNodes2.MoveNext()) ;
                }
            }
            // Lines gathered so far in this frame are drawn in every call that has not stopped;
            // DrawModelLines returns at once when broken is set.
            DrawModelLines(ref broken);
            // Unbinds the textures SetupInputStage bound on units 0 and 1, leaving unit 0 active.
            GL.BindTexture(TextureTarget.Texture2D, 0);
            if (this.sdfTextureHandle > 0)
            {
                GL.ActiveTexture(TextureUnit.Texture1);
                GL.BindTexture(TextureTarget.Texture3D, 0);
                GL.ActiveTexture(TextureUnit.Texture0);
            }

            SharedCleanup();

            // A continuing call that ran to the end completes the frame.
            if (!broken && !clear)
                return -1;
            return firstObject;
        }

        /// <summary>
        /// Draw all <see cref="SlimNode"/>s that have been found to have geometry mode <see cref="SlimNodeGeometryMode.Lines"/>.
        /// </summary>
        internal void DrawModelLines(ref bool broken)
        {
            // If there are no nodes to draw - skip logic and teardown substeps of this
            if (broken || ModelLines == null || !ModelLines.Any()) return;
            // SetModelLinesProgram changes rc.program but not rc.currentProgram, so the first
            // DrawNode goes through SetBoxProgram(false), which rebinds LineProgram and turns
            // color and depth writes on.
            SetModelLinesProgram();
            foreach (var n in ModelLines)
            {
                if (broken) return;
                // Same culling rule as for opaque nodes in Render.
                if (clipPlane != Float4.Zero && n.TouchesClipPlane)
                    GL.Disable(EnableCap.CullFace);
                else
                    GL.Enable(EnableCap.CullFace);
                broken = DrawNode(n, RenderMode.Color);
            }
        }

        /// <summary>
        /// Switches between the occlusion box program and rc.program. Boxes write neither color nor
        /// depth, so only the query sees them, and they need only attribute 0; switching back
        /// restores writes and attribute 1. Returns the program now bound, which callers store as
        /// rc.currentProgram.
        /// </summary>
        private int SetBoxProgram(bool enable)
        {
            int program = (enable ? this.boxProgram : rc.program);
            GL.UseProgram(program);
            GL.ColorMask(!enable, !enable, !enable, !enable);
            GL.DepthMask(!enable);
            if (enable)
                GL.DisableVertexAttribArray(1);
            else
                GL.EnableVertexAttribArray(1);
            return program;
        }

        /// <summary>
        /// Binds LineProgram with opaque depth-tested state and attributes 0 to 2, and points rc at
        /// its uniforms so DrawNode sets per-node matrices on it. The Diffuse handle is left
        /// unchanged, since DrawNode's line path does not use it.
        /// </summary>
        private void SetModelLinesProgram()
        {
            var program = this.LineProgram;
            GL.UseProgram(program);
            GL.EnableVertexAttribArray(0);
            GL.EnableVertexAttribArray(1);
            GL.EnableVertexAttribArray(2);
            GL.Enable(EnableCap.DepthTest);
            GL.DepthFunc(DepthFunction.Lequal);// lequal instead of z-buffer equality allows to be drawn on top of now existing faces
            GL.ColorMask(true, true, true, true);
            GL.DepthMask(true);
            GL.Disable(EnableCap.Blend);
            GL.Enable(EnableCap.CullFace);
            rc.program = program;
            rc.wvpHandle = GL.GetUniformLocation(program, "WorldViewProjection");
            rc.wvHandle = GL.GetUniformLocation(program, "WorldView");
            rc.idoHandle = GL.GetUniformLocation(program, "IDOffset");
            // SetupClip gets the untransposed camera view, as in SetupInputStage.
            SetupClip(program, this.camera.GetViewMatrix().ToMatrix());
            var iddLoc = GL.GetUniformLocation(program, "IDMap");
            var iddHeight = GL.GetUniformLocation(program, "IDMapHeight");

            if (iddLoc >= 0)
            {
                GL.ActiveTexture(TextureUnit.Texture0);
                GL.Uniform1(iddLoc, 0);
                GL.Uniform1(iddHeight, this.maskHeight);
                GL.BindTexture(TextureTarget.Texture2D, this.maskHandle);
            }
        }

        /// <summary>
        /// Box program, its WorldViewProjection location and the unit box vertex buffer, all
        /// created in Init.
        /// </summary>
        int boxProgram, boxWvpHandle, boxHandle;
        /// <summary>
        /// Draws the node's world bounding box with the box program inside a box occlusion query
        /// and queues the query. GetOcclusionNodes later yields the node if any box pixel passed
        /// the depth test.
        /// </summary>
        private void DrawBox(SlimNode sn)
        {
            if (rc.currentProgram != boxProgram)
                rc.currentProgram = SetBoxProgram(true);
            var wbb = sn.WorldBoundingBox;
            var box = new AABB(wbb.Min.ToDouble3(), wbb.Max.ToDouble3());
            // Scales the unit box by the size of the bounds and moves it to their center, in
            // row-vector order, then forms the transposed world-view-projection as DrawNode does.
            Double4x4 mat = Double4x4.CreateScaling(box.Size) * Double4x4.CreateTranslation(box.Center);
            var worldview = rc.view * Matrix4.Transpose(mat.ToMatrix());
            var worldviewprojection = rc.projection * worldview;

            var oq = new OcclusionQuery() { SlimNode = sn, IsBoxQuery = true };
            oq.BeginQuery();

            GL.UniformMatrix4(boxWvpHandle, false, ref worldviewprojection);
            GL.BindBuffer(BufferTarget.ArrayBuffer, boxHandle);
            GL.VertexAttribPointer(0, 3, VertexAttribPointerType.Float, false, 0, 0);
            GL.DrawArrays(BeginMode.Triangles, 0, 36);

            oq.EndQuery();
            OcclusionQueue.Enqueue(oq);
        }

        /// <summary>
        /// Only stores the reference and flags it; the upload waits for the next SharedSetup1, so
        /// changes made to the array before then are what gets uploaded.
        /// </summary>
        public void SetMask(uint[] mask) { this.newmask = mask; maskDirty = true; }

        /// <summary>
        /// A disabled plane, or one with NaN in X or W, is stored as Float4.Zero, the value every
        /// pass treats as no clipping.
        /// </summary>
        public void SetClipPlane(Float4 normald, bool enabled)
        {
            clipPlane = enabled && !float.IsNaN(normald.X) && !float.IsNaN(normald.W) ? normald : Float4.Zero;
        }
        /// <summary>
        /// Uploads a pending mask. The rows needed are newmask.Length / MASK_WIDTH, and the texture
        /// is resized to the next power of two only when that exceeds maskHeight. 81920 entries
        /// need 20 rows, which fit the initial 32; 163840 need 40, so the texture grows to 64 rows.
        /// SlimNode.UpdateMask then applies the mask to the nodes.
        /// </summary>
        private void UpdateMask()
        {
            if (maskDirty)
            {
                // allocate buffer
                GL.BindTexture(TextureTarget.Texture2D, maskHandle);
                var maskHeightNeeded = newmask.Length / MASK_WIDTH;
                // Smallest power of two not below the rows needed; 0 rows gives 1.
                var preferredHeight = 1; for (; preferredHeight < maskHeightNeeded; preferredHeight <<= 1) ;
                if (preferredHeight > this.maskHeight)
                {
                    this.maskHeight = preferredHeight;
                    GL.TexImage2D(TextureTarget.Texture2D, 0, OpenTK.Graphics.ES30.PixelInternalFormat.Rgba, MASK_WIDTH, this.maskHeight, 0, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, IntPtr.Zero);
                }
                // copy
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Nearest);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Nearest);
                // Only the needed rows are written; rows above them keep their older contents.
                GL.TexSubImage2D(TextureTarget.Texture2D, 0, 0, 0, MASK_WIDTH, maskHeightNeeded, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, newmask);
                GL.BindTexture(TextureTarget.Texture2D, 0);

                SlimNode.UpdateMask(nodes, newmask);
                maskDirty = false;
                // The array reference is dropped after upload unless the runtime type is exactly
                // SceneRendererArDyn.
                if (GetType() != typeof(SceneRendererArDyn)) newmask = null;
            }
        }

        /// <summary>
        /// Creates an orthographic projection matrix
        /// </summary>
        public static Double4x4 Orthographic(double left, double right, double bottom, double top, double near, double far)
        {
            // Fills an orthographic matrix with translation in the fourth row, the row-vector
            // layout Double4x4 is used with here. With near 0 and far 10, view z 0 maps to -1 and
            // z -10 maps to 1, through z × (-0.2) - 1.
            Double4x4 result = Double4x4.Zero;
            double num = 2.0 / (right - left);
            double num2 = 2.0 / (top - bottom);
            double num3 = -2.0 / (far - near);
            double num4 = -(right + left) / (right - left);
            double num5 = -(top + bottom) / (top - bottom);
            double num6 = -(far + near) / (far - near);
            result.M11 = num;
            result.M12 = 0.0;
            result.M13 = 0.0;
            result.M14 = 0.0;
            result.M21 = 0.0;
            result.M22 = num2;
            result.M23 = 0.0;
            result.M24 = 0.0;
            result.M31 = 0.0;
            result.M32 = 0.0;
            result.M33 = num3;
            result.M34 = 0.0;
            result.M41 = num4;
            result.M42 = num5;
            result.M43 = num6;
            result.M44 = 1.0;
            return result;
        }
        /// <summary>
        /// Prepare for picking, like measuring or selecting
        /// </summary>
        protected void SetupPickBuffer()
        {
            // Clears framebuffer 0 to zero color, so an ID of 0 reads back as no hit, and clears
            // its depth. Clearing ignores the viewport, so both rows are cleared.
            GL.ClearColor(0, 0, 0, 0);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.pickFboHandles[0]); // measure pick is the first fbo
            GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
        }
        /// <summary>
        /// Prepare an orthographic projection for a single axis-directed pick ray
        /// </summary>
        protected Double4x4 SetupPickProjectionOrth(Float3 origin, Float3 dir, Float3 up)
        {
            // Thin orthographic box along the ray, 0.0015 wide, 0.03 high and 10 deep; in the 3 by
            // 2 axis viewport each column spans 0.0005 and each row 0.015. Returns the view
            // matrix, not a projection, while rc gets the transposed projection and view.
            Double4x4 proj = Orthographic(-0.00075, 0.00075, -0.015, 0.015, 0, 10);
            var view = Viewing.LookAt(origin.ToDouble3(), (origin + dir).ToDouble3(), up.ToDouble3());
            rc.projection = Matrix4.Transpose(proj.ToMatrix());
            rc.view = Matrix4.Transpose(view.ToMatrix());
            rc.frustum.SetFrustum(-0.0075, 0.0075, -0.015, 0.015, 0, 10, true);
            rc.frustum.SetView(origin.ToDouble3(), (origin + dir).ToDouble3(), up.ToDouble3());
            return view;
        }
        protected Double4x4 SetupPickProjection(Float3 origin, Float3 dir, float near = 0.5f, float far = 1000f)
        {
            // Perspective view along dir with LookAt's default up; rc gets both matrices
            // transposed, plus the frustum for culling. Returns the view matrix, whose inverse
            // turns view-space hits back into world space.
            Double4x4 proj = Viewing.ProjectionFOV(1.0, 1000.0, near, far);
            var view = Viewing.LookAt(origin.ToDouble3(), (origin + dir).ToDouble3());
            rc.projection = Matrix4.Transpose(proj.ToMatrix());
            rc.view = Matrix4.Transpose(view.ToMatrix());
            rc.frustum.SetFrustum(proj);
            rc.frustum.SetView(origin.ToDouble3(), (origin + dir).ToDouble3(), new Double3(0, 1, 0));
            return view;
        }

        /// <summary>
        /// Decodes the 2 by 1 pick readback from the bound framebuffer. The first pixel holds the
        /// ID in three bytes and the normal's view x and y; the second holds depth in three bytes.
        /// Returns the ID, which is 0 when nothing was drawn.
        /// </summary>
        protected int ReadPickBuffer(
            Double4x4 invview,
            out Float3 hitpos,
            out Float3 hitnormal
        )
        {
            byte[] col = new byte[8];
            GL.ReadPixels(0, 0, 2, 1, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, col);
            // Little-endian 24-bit ID: bytes 5, 1, 0 give 5 + 256 = 261.
            int ID = col[0] + col[1] * 256 + col[2] * 65536;
            // Each normal byte maps to -1..1: 0 gives -1, 128 gives 0, 255 gives about 0.99. The z
            // component is rebuilt as positive, and becomes zero when x² + y² exceeds 1.
            float nx = col[3] / 128f - 1;
            float ny = col[4] / 128f - 1;
            var normalView = new Double3(nx, ny, Math.Sqrt(1 - Math.Min(1, nx * nx + ny * ny)));
            // Depth is negated onto the negative z side of view space; bytes 0, 255, 0 give -(256)
            // × 8 = -2048.
            var depth = -(col[5] / 255f * 65536 + col[6] / 255f * 256 + col[7] / 255f) * 8;
            // The hit is the point at that depth on the view axis, taken back to world space; the
            // normal is transformed as a direction by subtracting the transformed origin.
            hitpos = invview.TransformCoordinate(new Double3(0, 0, (double)depth)).ToFloat3();
            hitnormal = Double3.Normalize(invview.TransformCoordinate(normalView) - invview.TransformCoordinate(Double3.Zero)).ToFloat3();
            // Normals within 0.002 of straight up or down snap to exactly vertical, and nearly
            // horizontal ones drop their y component.
            if (Math.Abs(hitnormal.Y) > 0.998f)
                hitnormal = new Float3(0, Math.Sign(hitnormal.Y), 0);
            if (Math.Abs(hitnormal.Y) < 0.002f)
                hitnormal = Float3.Normalize(new Float3(hitnormal.X, 0, hitnormal.Z));
            return ID;
        }

        // picking
        public int Pick(Float3 origin, Float3 dir, out Float3 hitpos, out Float3 hitnormal, float? far = default)
        {
            // Pick mode binds the pick program; the perspective pick projection then replaces rc's
            // camera matrices, and framebuffer 0 is drawn at 2 by 1 pixels.
            SharedSetup1();
            SetupInputStage(RenderMode.Pick);
            SetupOutputStage();
            Double4x4 view;
            // Near is 0.01; far defaults to 1000 when not given.
            if (far == null)
                view = SetupPickProjection(origin, dir, .01f, 1000f);
            else
                view = SetupPickProjection(origin, dir, .01f, far.Value);
            SetupPickBuffer();
            GL.Viewport(0, 0, 2, 1);
            Double4x4 invview = Double4x4.Invert(view);
            SetupClip(PickProgram, view.ToMatrix());
            // Candidate IDs come from a fixed 1000-unit traversal whatever far is; with no lookup,
            // every unculled node is drawn.
            var candidateids = meshlookup?.RayTraverse(origin.ToDouble3(), dir.ToDouble3(), 1000);
            foreach (var sn in nodes)
            {
                if (candidateids == null || candidateids.Contains(sn.MeshID))
                    if (!sn.Cull(this.rc.frustum, this.clipPlane, true))
                        DrawNode(sn, RenderMode.Pick);
            }
            // Read back while framebuffer 0 is still bound, before SharedCleanup rebinds the
            // recorded framebuffer.
            int result = ReadPickBuffer(invview, out hitpos, out hitnormal);
            SharedCleanup();
            return result;
        }

        /// <summary>
        /// Decode a measure pick off the packed pixels holding ID, depth and normal of the measure pick
        /// </summary>
        private PickInfo DecodeMeasurePick(byte[] col, Double4x4 invview, float far)
        {
            // decode whether we have a hit or not
            int ID = col[0] + col[1] * 256 + col[2] * 65536;
            // Same 24-bit ID as in ReadPickBuffer; zero is the cleared background, so there was no
            // hit.
            if (ID == 0)
                return null;
            // read the packed normal components held in the third pixel
            var packedNormalX = new Float3(0, col[8], col[9]) * (1.0f / 255.0f);
            // Each normal component is two bytes, unpacked to 0..1 and then mapped to -1..1. Bytes
            // 0 and 255 give 1.0 and then 1.0; bytes 0 and 128 give about 0.502 and then about
            // 0.004.
            var packedNormalY = new Float3(0, col[10], col[11]) * (1.0f / 255.0f);
            var normalX = (UnpackToFloat(packedNormalX) - 0.5) * 2.0;
            var normalY = (UnpackToFloat(packedNormalY) - 0.5) * 2.0;
            // unpack the depth
            var raw_res = new Float3(col[5], col[6], col[7]) * (1.0f / 255.0f);
            // this value is in view space
            // since the (0 <= z < far) we map this to (-far <= z < 0) to match the viewspace conventions
            float viewSpaceZ = -UnpackToFloat(raw_res, far);
            // map the normal back again - we use pythgorean theorem to derive the third axis
            var normalView = new Double3(normalX, normalY, Math.Sqrt(1 - Math.Min(1, normalX * normalX + normalY * normalY)));
            // the depth is in view space so set that value in the view space
            Float3 posView = invview.TransformCoordinate(new Double3(0, 0, (double)viewSpaceZ)).ToFloat3();
            // and transform the normal to world space
            Float3 normalWorld = Double3.Normalize(invview.TransformCoordinate(normalView) - invview.TransformCoordinate(Double3.Zero)).ToFloat3();
            // Position holds the world-space point, since invview has already mapped it out of
            // view space.
            return new PickInfo() { ID = ID, Normal = normalWorld, Position = posView };
        }

        /// <summary>
        /// Read off the ray pixels and decode the ray depths and id's
        /// for each given inverse view matrix
        /// </summary>
        private List<PickInfo> GetPicks(List<Double4x4> pickInvViews, float far, int frameBufferIdOffset)
        {
            // Store results in list
            List<PickInfo> results = new List<PickInfo>();
            // Three RGBA pixels per row and two rows, 24 bytes in all, with sizeof(int) standing
            // for the four bytes of a pixel.
            byte[] col = new byte[MEASURE_BUFFER_WIDTH * 2 * sizeof(int)]; // Four bytes per (RGBA) pixel, two rows
            // Use one FBO per ray, starting at the given offset, then read back the pixel data
            for (int i = 0; i < pickInvViews.Count; i++)
            {
                // Framebuffer i + offset belongs to the i-th inverse view: offset 0 reads the
                // single measure pick, offset 1 the axis rays.
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[i + frameBufferIdOffset]);
                GL.ReadPixels(0, 0, MEASURE_BUFFER_WIDTH, 2, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, col);
                byte[] Color0 = new byte[4 * MEASURE_BUFFER_WIDTH]; // 3 rgba pixels
                byte[] Color1 = new byte[4 * MEASURE_BUFFER_WIDTH]; // 3 rgba pixels
                Array.Copy(col, 0, Color0, 0, 4 * MEASURE_BUFFER_WIDTH);
                // Row 0 and row 1 decode into separate results, and both are kept even when null.
                Array.Copy(col, 4 * MEASURE_BUFFER_WIDTH, Color1, 0, 4 * MEASURE_BUFFER_WIDTH);
                // decode off both rays
                var res0 = DecodeMeasurePick(Color0, pickInvViews[i], far);
                var res1 = DecodeMeasurePick(Color1, pickInvViews[i], far);
                // combine in single list
                results.Add(res0);
                results.Add(res1);
            }
            // Rebinds the framebuffer recorded by the last SharedSetup1.
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, this.rc.screenFBO);
            return results;
        }
        /// <summary>
        /// Unpacks vector to float
        /// </summary>
        private static float UnpackToFloat(Float3 value)
        {
            // this matches projected_encoding.glsl in the shader dir
            const float max = 1.0f / (255.0f * 255.0f);
            // Weights the three components by 1/65025, 1/255 and 1. Since callers first divide
            // bytes by 255, bytes (a, b, c) give a/16581375 + b/65025 + c/255, so c is most
            // significant and (0, 0, 255) gives 1.0.
            return value.Dot(new Float3(max, 255 * max, 1));
        }


        private static float UnpackToFloat(Float3 value, float max)
        {
            // Scales the 0..1 result to 0..max: with max 10, bytes (0, 0, 127) give about 4.98.
            return UnpackToFloat(value) * max;
        }

        /// <summary>
        /// Render the packed <see cref="PickInfo"/> data for axis-directed pickradius-limited rays,
        /// at most <see cref="NUM_MEASURE_RAYS"/> of them, each doubled up
        /// on each side for radial measuring
        /// </summary>
        /// <param name="pickDefinitions">origin, direction and up vector of each ray</param>
        public void AxisMeasurePick(List<(Float3, Float3, Float3)> pickDefinitions)
        {
            // Requests with more rays than framebuffers 1 to NUM_MEASURE_RAYS are rejected before
            // any GL work.
            if (pickDefinitions.Count > NUM_MEASURE_RAYS)
                throw new ArgumentException($"Too many pickdefinitions. Currently only {NUM_MEASURE_RAYS} directions are supported. If you need more, increase the value of {nameof(NUM_MEASURE_RAYS)}");
            SetupPick();
            GL.ClearColor(0, 0, 0, 0);
            // zero index is reserved for the single measure pick, so we use increasing from first index
            int fboId = 1;
            pickInvViews.Clear();
            // Every ray is drawn into the full 3 by 2 buffer. FAR is set once on the bound pick
            // program, so all rays share MEASUREPICK_FAR.
            GL.Viewport(0, 0, MEASURE_BUFFER_WIDTH, 2);
            GL.Uniform1(GL.GetUniformLocation(PickProgram, "FAR"), MEASUREPICK_FAR);
            foreach (var pickDefinition in pickDefinitions)
            {
                var origin = pickDefinition.Item1;
                var dir = pickDefinition.Item2;
                var up = pickDefinition.Item3;
                // The ray's up vector is negated before use; the returned value is the view
                // matrix, whose inverse is kept for decoding.
                var proj = SetupPickProjectionOrth(origin, dir, -up);
                var invView = Double4x4.Invert(proj);
                GL.BindFramebuffer(FramebufferTarget.Framebuffer, pickFboHandles[fboId]);
                GL.Clear(ClearBufferMask.ColorBufferBit | ClearBufferMask.DepthBufferBit);
                pickInvViews.Add(invView);
                fboId++;

                SetupClip(PickProgram, proj.ToMatrix());
                var ids = meshlookup?.RayTraverse(origin.ToDouble3(), dir.ToDouble3(), MEASUREPICK_FAR);
                // With candidates and a map, nodes are looked up by ID, and IDs with no node are
                // skipped. Every drawn node must intersect the segment from origin to origin + dir
                // × MEASUREPICK_FAR.
                if (ids != null && NodesMap != null)
                {
                    foreach (var nodeId in ids)
                    {
                        if (NodesMap.TryGetValue(nodeId, out var node))
                        {
                            float frac = 0;
                            if (node.IntersectsRaySegment(origin, origin + dir * (MEASUREPICK_FAR), ref frac))
                                DrawNode(node, RenderMode.Pick);
                        }
                    }
                }
                else
                {
                    // Used when the lookup or the map is missing: every node is tested against the
                    // segment and is still filtered by IDs when they exist.
                    foreach (var sn in nodes)
                    {
                        float frac = 0;
                        if (sn.IntersectsRaySegment(origin, origin + dir * (MEASUREPICK_FAR), ref frac))
                            if (ids == null || ids.Contains(sn.MeshID))
                                DrawNode(sn, RenderMode.Pick);
                    }
                }
            }
            CleanupPick();
        }
        /// <summary>
        /// Read results off the axis-oriented measure-pick's pixel data, returns a
        /// list where there are two <see cref="PickInfo"/> for 
        /// each direction pair (positive,negative) of the current axis
        /// </summary>
        public List<PickInfo> ReadAxisMeasurePicks()
        {
            // Valid only after AxisMeasurePick. Returns two entries per ray, from rows 0 and 1 of
            // its framebuffer, each null when nothing was hit.
            return GetPicks(pickInvViews, MEASUREPICK_FAR, 1);
        }
        private void CleanupPick()
        {
            // AXIS_PICK is reset on the pick program before SharedCleanup, while that program is
            // still bound.
            GL.Uniform1(GL.GetUniformLocation(PickProgram, "AXIS_PICK"), 0);
            SharedCleanup();
        }

        private void SetupPick()
        {
            // Pick-mode setup with culling off, so back faces of picked meshes are written too,
            // and AXIS_PICK set to 1 on the bound pick program.
            SharedSetup1();
            SetupInputStage(RenderMode.Pick);
            SetupOutputStage();
            GL.Disable(EnableCap.CullFace);
            GL.Uniform1(GL.GetUniformLocation(PickProgram, "AXIS_PICK"), 1);
        }

        private void CheckError() { var error = GL.GetErrorCode(); }

        public void MeasurePick(Float3 origin, Float3 dir, bool cullBackFaces, float pickRange)
        {
            // Draws a single measure ray into framebuffer 0 at 3 by 1 pixels, storing far and
            // invview for ReadMeasurePick. With cullBackFaces, culling is turned back on and the
            // ray spans 0.5 to pickRange; without it, the ray spans 0.001 to MEASUREPICK_FAR.
            SetupPick();
            SetupPickBuffer();
            Double4x4 proj;
            float nearValue;
            if (cullBackFaces)
            {
                GL.Enable(EnableCap.CullFace);
                nearValue = 0.5f;
                far = pickRange;
                proj = SetupPickProjection(origin, dir, nearValue, far);
            }
            else
            {
                nearValue = 0.001f;
                far = MEASUREPICK_FAR;
                proj = SetupPickProjection(origin, dir, nearValue, far);
            }
            // FAR tells the shader the range that packed depth is relative to; decoding multiplies
            // by the same far.
            GL.Uniform1(GL.GetUniformLocation(PickProgram, "FAR"), far);
            invview = Double4x4.Invert(proj);
            GL.Viewport(0, 0, MEASURE_BUFFER_WIDTH, 1);
            SetupClip(PickProgram, proj.ToMatrix());
            // Candidates come from a traversal of length far along dir.
            var candidateids = meshlookup?.RayTraverse(origin.ToDouble3(), dir.ToDouble3(), far);
            foreach (var sn in nodes)
            {
                float frac = 0;
                // Nodes that the last Render marked occluded are skipped when occlusion is on, so
                // picking follows the latest frame's visibility.
                if (sn.OccludedLastFrame && !sn.IsTransparent && OcclusionEnabled)
                    continue;
                if (candidateids == null || candidateids.Contains(sn.MeshID) == true)
                {
                    // The segment starts at the near distance, so nodes hit only closer than near
                    // are left out.
                    if (sn.IntersectsRaySegment(origin + dir * nearValue, origin + dir * far, ref frac))
                    {
                        // A zero plane is passed as null, so Cull gets no plane when clipping is
                        // off.
                        if (!sn.Cull(rc.frustum, clipPlane != Float4.Zero ? clipPlane : (Float4?)null, true))
                            DrawNode(sn, RenderMode.Pick);
                    }
                }
            }
            CleanupPick();
        }

        /// <summary>
        /// Set by MeasurePick and read by ReadMeasurePick; a later MeasurePick replaces them.
        /// </summary>
        private Double4x4 invview;
        private float far;

        /// <summary>
        /// Read <see cref="PickInfo"/> data from single pixel readback, which
        /// have been packed into a byte buffer on the GPU during picking
        /// </summary>
        public PickInfo ReadMeasurePick()
        {
            // Returns row 0 of framebuffer 0; row 1 was cleared and not drawn. The result is null
            // when nothing was hit.
            return GetPicks(new List<Double4x4>() { this.invview }, far, 0)[0];
        }

        // render to hi-precision buffer
        public void RenderGBuffer(ref byte[] pixels)
        {
            // With no scene, pixels becomes null and no GL work is done.
            if (nodes == null)
            {
                pixels = null;
                return;
            }
            SharedSetup1();
            // The temporary target is twice the screen width, with RGBA8 color and 16-bit depth
            // renderbuffers; they are deleted at the end of the call.
            int width = (int)this.camera.ScreenResolution.X * 2;
            int height = (int)this.camera.ScreenResolution.Y;
            GL.GenRenderbuffers(1, out int buf);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, buf);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.Rgba8, width, height);
            GL.GenRenderbuffers(1, out int buf2);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, buf2);
            GL.RenderbufferStorage(RenderbufferTarget.Renderbuffer, RenderbufferInternalFormat.DepthComponent16, width, height);
            GL.BindRenderbuffer(RenderbufferTarget.Renderbuffer, 0);
            GL.GenFramebuffers(1, out int fboHandle);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, fboHandle);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.DepthAttachment, RenderbufferTarget.Renderbuffer, buf2);
            GL.FramebufferRenderbuffer(FramebufferTarget.Framebuffer, FramebufferSlot.ColorAttachment0, RenderbufferTarget.Renderbuffer, buf);

            var status = GL.CheckFramebufferStatus(FramebufferTarget.Framebuffer);
            if (status != FramebufferErrorCode.FramebufferComplete)
                throw new Exception("RenderBuffer status: " + status.ToString());
            GL.Viewport(0, 0, width, height);
            GL.ClearDepth(1);
            GL.DepthMask(true);
            GL.ClearColor(0, 0, 0, 0);
            GL.Clear(ClearBufferMask.DepthBufferBit | ClearBufferMask.ColorBufferBit);
            // Starts a GPUBuffers frame as SetupTarget does for Render.
            GPUBuffers.NewFrame();
            SetupInputStage(RenderMode.Measure);
            SetupOutputStage();
            // DrawNode's stop flag is ignored here, so every unculled node is drawn whatever the
            // budget.
            foreach (var sn in nodes)
            {
                if (!sn.Cull(this.rc.frustum, this.clipPlane, true))
                    DrawNode(sn, RenderMode.Measure);
            }
            // The caller's array is reused when its size is exactly width × height × 4, for
            // example 2160 × 1080 × 4 bytes for a 1080 by 1080 screen; otherwise it is replaced.
            if (pixels == null || pixels.Length != (width * height * 4))
                pixels = new byte[width * height * 4];
            GL.ReadPixels(0, 0, width, height, OpenTK.Graphics.ES30.PixelFormat.Rgba, OpenTK.Graphics.ES30.PixelType.UnsignedByte, pixels);
            GL.BindFramebuffer(FramebufferTarget.Framebuffer, 0);
            GL.BindTexture(TextureTarget.Texture2D, 0);
            SharedCleanup();
            // The temporary buffers are deleted only after SharedCleanup has rebound the recorded
            // framebuffer.
            GL.DeleteRenderbuffers(2, new[] { buf, buf2 });
            GL.DeleteFramebuffers(1, new[] { fboHandle });
        }

        /// <summary>
        /// resources that may be disposed in 2nd render pass, 
        ///
        /// this is subclass of node (instead as ref in node)
        /// since gpu memory is transient over time and geometry isn't
        /// </summary>
        private class GPUBuffers : ISlimNodeGPU, IDisposable
        {
            /// <summary>
            /// A ThreadStatic initializer runs only on the first thread, so Load checks for null.
            /// The buffer grows to the largest read so far and is reused.
            /// </summary>
            [ThreadStatic] private static byte[] loadbuffer = new byte[10];
            /// <summary>
            /// [0] holds vertices, [1] vertex IDs, and [2] triangle indices or, for lines, color
            /// indices.
            /// </summary>
            public int[] buffers = new int[3];
            public const bool DisplayMemoryInfo = false;

            /// <summary>
            /// Creates and fills the three buffers from the node's data sets. Any failure deletes
            /// all three and rethrows, so only a fully loaded node counts toward memory through
            /// IncrementMemory.
            /// </summary>
            public GPUBuffers(SlimNode node)
            {
                try
                {
                    GL.GenBuffers(3, this.buffers);
                    this.Load(node.VertexBuffer, BufferTarget.ArrayBuffer, this.buffers[0]);
                    switch (node.GetGeometryMode())
                    {
                        case SlimNodeGeometryMode.Trianglestrip:
                            this.Load(node.VertexIDBuffer, BufferTarget.ArrayBuffer, this.buffers[1]);
                            this.Load(node.IndexBuffer, BufferTarget.ElementArrayBuffer, this.buffers[2]);
                            break;
                        case SlimNodeGeometryMode.Lines:
                            var colorBufferIndices = node.ColorBuffer.ReadIndices();
                            var vertexIDBuffer = node.VertexIDBuffer.ReadIndices();
                            var colorIndices = new UInt32[vertexIDBuffer.Length * 2];
                            var vertexIDs = new UInt32[vertexIDBuffer.Length * 2];
                            // Each per-vertex attribute is written twice; the colour index is looked up by the top byte of the vertex ID
                            for (int i = 0; i < vertexIDBuffer.Length; i++)
                            {
                                // ID 0x03000010 has top byte 3, so both of its slots get
                                // colorBufferIndices[3].
                                colorIndices[i * 2] = colorIndices[i * 2 + 1] = (uint)colorBufferIndices[(int)((uint)vertexIDBuffer[i] >> 24)];
                                vertexIDs[i * 2] = vertexIDs[i * 2 + 1] = (uint)vertexIDBuffer[i];
                            }
                            // Both arrays are uploaded as 4-byte uints; DrawNode reads buffers[2]
                            // as four normalized bytes per vertex.
                            GL.BindBuffer(BufferTarget.ArrayBuffer, this.buffers[1]);
                            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(vertexIDs.Length * 4), vertexIDs, BufferUsage.StaticDraw);
                            GL.BindBuffer(BufferTarget.ArrayBuffer, this.buffers[2]);
                            GL.BufferData(BufferTarget.ArrayBuffer, new IntPtr(colorIndices.Length * 4), colorIndices, BufferUsage.StaticDraw);
                            GL.BindBuffer(BufferTarget.ArrayBuffer, 0);
                            break;
                    }
                }
                catch (Exception)
                {
                    this.Dispose();// release all the temp released ones
                    throw;
                }
                node.IncrementMemory();
            }

            public void Dispose()
            {
                GL.DeleteBuffers(3, this.buffers);
            }

            /// <summary>
            /// Reads s.Size bytes at s.Offset of s.File into the shared load buffer and uploads
            /// them through a pinned pointer. Any GL error after the upload is raised as
            /// OutOfMemoryException, which Ensure answers by pruning and retrying.
            /// </summary>
            private unsafe void Load(DataSet s, BufferTarget target, int bufferhandle)
            {
                int readlength = s.Size;
                if (loadbuffer == null || readlength > loadbuffer.Length)
                    loadbuffer = new byte[readlength];
                using (var f = File.OpenRead(s.File))
                {
                    f.Seek(s.Offset, SeekOrigin.Begin);
                    f.Read(loadbuffer, 0, readlength);
                }
                GL.BindBuffer(target, bufferhandle);
                fixed (byte* readbufferfixed = loadbuffer)
                {
                    GL.BufferData(target, new IntPtr(s.Size), new IntPtr(readbufferfixed), BufferUsage.StaticDraw);
                    var readbuffererror = GL.GetErrorCode();
                    if (readbuffererror != OpenTK.Graphics.ES30.ErrorCode.NoError)
                        throw new OutOfMemoryException();
                }
                GL.BindBuffer(target, 0);
            }


            /// <summary>
            /// Gets the available free memory in KB
            /// </summary>
            public static int GetFreeMemory()
            {
                ActivityManager.MemoryInfo m = new ActivityManager.MemoryInfo();
                Utils.ActivityManager.GetMemoryInfo(m);
                // Free memory in KB: available memory minus 150000 KB of headroom, and 100000 more
                // while the system reports low memory, so 1000000 KB available gives 850000, or
                // 750000 when low. A critical-memory event newer than the last handled one lowers
                // memoryLimitKB to usage − 70000, never below memoryLimitKBSafe: 2000000 in use
                // gives 1930000, while 1000000 in use gives 1300000.
                var Size = (int)(m.AvailMem / 1024L) - 150000 - (m.LowMemory ? 100000 : 0);
                if (ExtentedFormsAppCompatActivity.LastCriticalMemoryEvent > lastLowMemoryHandled)
                {
                    lastLowMemoryHandled = DateTime.Now;
                    memoryLimitKB = Math.Max(memoryLimitKBSafe, SlimNode.MemoryUsageKb - 70000);
                }
                // The result is also capped by the limit minus current usage.
                Size = Math.Min(Size, memoryLimitKB - SlimNode.MemoryUsageKb); // real free
                return Size;
            }
            public static DateTime lastmemwrite = DateTime.Now;
            /// <summary>
            /// Set at each frame start and passed by reference to SlimNode.PruneMemory, which can
            /// read and change it.
            /// </summary>
            private static bool FirstInFrame = false;
            public static void NewFrame()
            {
                FirstInFrame = true;
            }
            public static void PruneMemory(List<SlimNode> nodes, int maxmemkb)
            {
                SlimNode.PruneMemory(nodes, maxmemkb, ref FirstInFrame);
            }
            /// <summary>
            /// Upper bound in KB on node GPU usage, lowered by memory events and upload failures;
            /// memoryLimitKBSafe is the floor for event-driven lowering.
            /// </summary>
            public static int memoryLimitKB = 4000000;
            public static int memoryLimitKBSafe = 1300000;
            public static DateTime lastLowMemoryHandled = DateTime.MinValue;
            /// <summary>
            /// Loads buffers for a node that has none and returns true, which DrawNode counts
            /// toward its time budget; returns false when they are already loaded. It reserves
            /// max(60000, request) KB first: with 500000 KB in use and a 20000 KB request, other
            /// nodes are pruned down to 440000 when free memory is short.
            /// </summary>
            public static bool Ensure(SlimNode sn, List<SlimNode> allnodes)
            {
                if (sn.GPUBuffers == null)
                {
                    var memreq = sn.GPUBufferSize(); // [KB] requirment
                    var maxmem = Math.Max(60000, memreq);
                    if (GetFreeMemory() < maxmem)
                        GPUBuffers.PruneMemory(allnodes, SlimNode.MemoryUsageKb - maxmem);
                    try
                    {
                        sn.GPUBuffers = new GPUBuffers(sn);
                    }
                    catch (OutOfMemoryException)
                    {
                        // After a failed upload the limit drops to usage − 100000, but not below
                        // 300000; nodes are pruned to free 60000 KB and the load is tried once
                        // more. A second failure propagates out of Ensure.
                        memoryLimitKB = Math.Max(300000, SlimNode.MemoryUsageKb - 100000);
                        GPUBuffers.PruneMemory(allnodes, SlimNode.MemoryUsageKb - 60000);
                        sn.GPUBuffers = new GPUBuffers(sn);
                    }
                    return true; // new buffers = timeconsuming
                }
                return false;
            }
        }

        /// <summary>
        /// Selects the program family in SetupInputStage: scene color, pick or measure.
        /// </summary>
        protected enum RenderMode { Color, Pick, Measure }
        #endregion

        #region ISlimRenderer Debug API
        /// <summary>
        /// Debug counters reset at each frame start in SetupTarget; _StatTests counts consumed
        /// occlusion queries and _StatCulled counts frustum-culled nodes in Render.
        /// </summary>
        int _StatTests;
        int _StatOccluded;
        int _StatUnoccluded;
        int _StatCulled;
        #endregion
    }
}
