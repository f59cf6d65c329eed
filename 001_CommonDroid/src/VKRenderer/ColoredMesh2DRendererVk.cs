/*
 * Builds the Vulkan pipelines used to draw 2D colored meshes, turns CPU-side Colored2DMesh data
 * into GPU-backed Colored2DMeshVk objects, and records their draw commands. UploadGPUMesh stores
 * circle data, line geometry or a flat position buffer, plus an optional buffer of texture
 * coordinates and offsets, and maps the mesh topology onto a Vulkan one. Render picks one of the
 * six pipelines for each mesh from that stored state and from the caller's depth and blend flags.
 * It then binds the pipeline, pushes transform and colour constants, and draws. The pipelines are
 * built once in the constructor, rebuilt by RecreatePipeline and released by Dispose.
 */
using System;
using System.Numerics;
using RalsaRo.Geometry2D;
using Common.Droid.VKRenderer.DVkCore;
using Common.DependencyServices;
using System.Linq;
using Xamarin.Forms;

using Vulkan;
using VmaAllocation = System.IntPtr;

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Owns the six DVkColoredMeshProgram pipelines, which all share the DVkInstance passed to the
    /// base renderer.
    /// </summary>
    public class ColoredMesh2DRendererVk : DVkRenderer
    {
        /// <summary>
        /// Render uses this pipeline for textured meshes with SdfMesh set; it is built with a
        /// default blend attachment and a less-or-equal depth test that writes depth.
        /// </summary>
        readonly DVkColoredMeshProgram _signProgram;
        readonly DVkColoredMeshProgram _polygonLineProgram;
        readonly DVkColoredMeshProgram _polygonTriangleProgram;
        /// <summary>
        /// Writes no colour (colorWriteMask 0) and compares depth with ALWAYS while writing it, so
        /// it only lays down depth values.
        /// </summary>
        readonly DVkColoredMeshProgram _polygonTriangleMaskProgram;
        readonly DVkColoredMeshProgram _measurerProgram;
        readonly DVkColoredMeshProgram _coloredCircleProgram;

        public ColoredMesh2DRendererVk(DVkInstance instance) : base(instance)
        {
            _signProgram = new DVkColoredMeshProgram(instance, "SignShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST, default, new VkPipelineDepthStencilStateCreateInfo
                {
                    sType = VkStructureType.VK_STRUCTURE_TYPE_PIPELINE_DEPTH_STENCIL_STATE_CREATE_INFO,
                    depthTestEnable = VkBool32.True,
                    depthWriteEnable = VkBool32.True,
                    depthCompareOp = VkCompareOp.VK_COMPARE_OP_LESS_OR_EQUAL,
                    depthBoundsTestEnable = VkBool32.False,
                    minDepthBounds = 0,
                    maxDepthBounds = 1,
                    stencilTestEnable = VkBool32.False
                }, true);

            // Built with triangle-strip topology, yet Render picks it for meshes whose topology is
            // LINE_LIST, and RecreatePipeline rebuilds it through SetupPipelineForLine.
            _polygonLineProgram = new DVkColoredMeshProgram(instance, "LineShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_STRIP, new VkPipelineColorBlendAttachmentState
                {
                    colorWriteMask = VkColorComponentFlags.VK_COLOR_COMPONENT_R_BIT |
                    VkColorComponentFlags.VK_COLOR_COMPONENT_G_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_B_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_A_BIT,
                    blendEnable = VkBool32.True,
                    srcColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_SRC_ALPHA,
                    dstColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE_MINUS_SRC_ALPHA,
                    colorBlendOp = VkBlendOp.VK_BLEND_OP_ADD,
                    srcAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE,
                    dstAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ZERO,
                    alphaBlendOp = VkBlendOp.VK_BLEND_OP_ADD
                }, new VkPipelineDepthStencilStateCreateInfo
                {
                    sType = VkStructureType.VK_STRUCTURE_TYPE_PIPELINE_DEPTH_STENCIL_STATE_CREATE_INFO,
                    depthTestEnable = VkBool32.True,
                    depthWriteEnable = VkBool32.True,
                    depthCompareOp = VkCompareOp.VK_COMPARE_OP_LESS_OR_EQUAL,
                    depthBoundsTestEnable = VkBool32.False,
                    minDepthBounds = 0,
                    maxDepthBounds = 1,
                    stencilTestEnable = VkBool32.False
                }, true);


            // Same blend state as the line pipeline, but the depth state is left at its default.
            _polygonTriangleProgram = new DVkColoredMeshProgram(instance, "PolygonShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST, new VkPipelineColorBlendAttachmentState
                {
                    colorWriteMask = VkColorComponentFlags.VK_COLOR_COMPONENT_R_BIT |
                    VkColorComponentFlags.VK_COLOR_COMPONENT_G_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_B_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_A_BIT,
                    blendEnable = VkBool32.True,
                    srcColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_SRC_ALPHA,
                    dstColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE_MINUS_SRC_ALPHA,
                    colorBlendOp = VkBlendOp.VK_BLEND_OP_ADD,
                    srcAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE,
                    dstAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ZERO,
                    alphaBlendOp = VkBlendOp.VK_BLEND_OP_ADD
                }, default, true);

            // Uses the same shader as the polygon pipeline, but draws only into depth. It is the
            // one pipeline built with false as the last argument.
            _polygonTriangleMaskProgram = new DVkColoredMeshProgram(instance, "PolygonShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST, new VkPipelineColorBlendAttachmentState
                {
                    colorWriteMask = 0,
                    blendEnable = VkBool32.False,
                }, new VkPipelineDepthStencilStateCreateInfo
                {
                    sType = VkStructureType.VK_STRUCTURE_TYPE_PIPELINE_DEPTH_STENCIL_STATE_CREATE_INFO,
                    depthTestEnable = VkBool32.True,
                    depthWriteEnable = VkBool32.True,
                    depthCompareOp = VkCompareOp.VK_COMPARE_OP_ALWAYS,
                    depthBoundsTestEnable = VkBool32.False,
                    minDepthBounds = 0,
                    maxDepthBounds = 1,
                    stencilTestEnable = VkBool32.False
                }, false);
            
            // Render uses this pipeline for textured meshes without SdfMesh; its blend state
            // matches the polygon pipeline.
            _measurerProgram = new DVkColoredMeshProgram(instance, "MeasureShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST, new VkPipelineColorBlendAttachmentState
                {
                    colorWriteMask = VkColorComponentFlags.VK_COLOR_COMPONENT_R_BIT |
                        VkColorComponentFlags.VK_COLOR_COMPONENT_G_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_B_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_A_BIT,
                    blendEnable = VkBool32.True,
                    srcColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_SRC_ALPHA,
                    dstColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE_MINUS_SRC_ALPHA,
                    colorBlendOp = VkBlendOp.VK_BLEND_OP_ADD,
                    srcAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE,
                    dstAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ZERO,
                    alphaBlendOp = VkBlendOp.VK_BLEND_OP_ADD
                }, default, true);

            // Render uses this pipeline for any mesh that carries Circles, whatever its other
            // settings; RecreatePipeline rebuilds it through SetupPipelineForColoredCircle.
            _coloredCircleProgram = new DVkColoredMeshProgram(instance, "CircleShader",
                VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST, new VkPipelineColorBlendAttachmentState
                {
                    colorWriteMask = VkColorComponentFlags.VK_COLOR_COMPONENT_R_BIT |
                        VkColorComponentFlags.VK_COLOR_COMPONENT_G_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_B_BIT | VkColorComponentFlags.VK_COLOR_COMPONENT_A_BIT,
                    blendEnable = VkBool32.True,
                    srcColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_SRC_ALPHA,
                    dstColorBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE_MINUS_SRC_ALPHA,
                    colorBlendOp = VkBlendOp.VK_BLEND_OP_ADD,
                    srcAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ONE,
                    dstAlphaBlendFactor = VkBlendFactor.VK_BLEND_FACTOR_ZERO,
                    alphaBlendOp = VkBlendOp.VK_BLEND_OP_ADD
                }, default, true);
        }
        /// <summary>
        /// Each element must really be a Colored2DMeshVk, because the cast throws otherwise. The
        /// choices below run in order, and each later one replaces the earlier pick.
        /// </summary>
        public unsafe void Render(Colored2DMeshBase[] meshes, VkCommandBuffer commandBuffer, bool doDepthTest, bool doBlending)
        {
            // Nothing is recorded until a swapchain exists, because the pre-rotation read below
            // comes from it.
            if (VulkanSwapchain is null) { return; }
            foreach (var m in meshes)
            {
                var mesh = (Colored2DMeshVk)m;
                DVkColoredMeshProgram renderer;
                if (mesh.Texture != null)
                {
                    // Textured meshes choose by SdfMesh alone; their topology plays no part here.
                    renderer = mesh.SdfMesh ? _signProgram : _measurerProgram;
                }
                else
                {
                    renderer = mesh.Topology == VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_LINE_LIST ? _polygonLineProgram : _polygonTriangleProgram;
                }
                // A depth-only pass replaces the earlier pick for every triangle-list mesh,
                // textured or not. For example, a textured non-SDF triangle mesh drawn with
                // doDepthTest true and doBlending false gets the mask pipeline instead of the
                // measurer.
                if (doDepthTest && !doBlending && mesh.Topology == VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST)
                {
                    renderer = _polygonTriangleMaskProgram;
                }

                // Circle meshes always take the circle pipeline, even in the depth-only case
                // above.
                if (mesh.Circles != null)
                {
                    renderer = _coloredCircleProgram;
                }
                
                VulkanNative.vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.VK_PIPELINE_BIND_POINT_GRAPHICS, renderer.Pipeline);
                // device rotation transform
                var rot = Float3x3.CreateRotation(VulkanSwapchain.PreRotation);
                var pushVert = new ColoredMeshPushConstantVert
                {
                    Transform = new Matrix3X4(mesh.Transform.Value * rot),
                    ClipSize = new Vector2(mesh.ClipSize.X, mesh.ClipSize.Y),
                };
                var pushFrag = new ColoredMeshPushConstantFrag
                {
                    Color = UintToRgba(mesh.Color),
                    BorderColor = UintToRgba(mesh.BorderColor),
                };
                // Binds the mesh's own resources against the chosen pipeline's layout before the
                // texture and push constants are set.
                mesh.Bind(commandBuffer, renderer.Pipeline.PipelineLayout);

                if (mesh.Texture != null)
                {
                    // texSize is filled only for textured meshes; untextured meshes push its
                    // default zero value.
                    pushFrag.texSize = new Vector2(mesh.Texture.Width, mesh.Texture.Height);
                    VulkanInstance.TextureManager.BindTexture((mesh.Texture as VkTexture).Source, commandBuffer, renderer.Pipeline);
                }

                // Vertex constants start at offset 0 and fragment constants start right after them
                // at SizePushVertexStage. The two ranges must line up with the sizes the pipeline
                // layout declares.
                VulkanNative.vkCmdPushConstants(commandBuffer, renderer.Pipeline, VkShaderStageFlags.VK_SHADER_STAGE_VERTEX_BIT, 0, renderer.SizePushVertexStage, &pushVert);
                VulkanNative.vkCmdPushConstants(commandBuffer, renderer.Pipeline,
                    VkShaderStageFlags.VK_SHADER_STAGE_FRAGMENT_BIT, renderer.SizePushVertexStage, renderer.SizePushFragmentStage, &pushFrag);

                mesh.Draw(commandBuffer);
            }
        }

        /// <summary>
        /// Builds the GPU mesh in one call; Render later reads its Texture, SdfMesh, Circles and
        /// Topology to pick a pipeline. VertexCount is 0 when TriangleVertices is null.
        /// </summary>
        public Colored2DMeshVk UploadGPUMesh(Colored2DMesh mesh)
        {
            Colored2DMeshVk newMesh = new Colored2DMeshVk
            {
                Device = VulkanInstance.Device,
                VertexCount = mesh.TriangleVertices?.Length ?? 0,
                Color = mesh.Color,
                BorderColor = mesh.BorderColor,

                SdfMesh = mesh.SdfMesh,
                Texture = mesh.Texture,
                Transform = mesh.Transform ?? Float3x3.Identity
            };
            Colored2DMeshVk vkMesh = newMesh;

            // Triangle meshes without vertex attributes are stored as circles built from Offsets;
            // no position buffer is made.
            if (mesh.HasNoVertexAttributes && mesh.Topology == Colored2DMesh.PrimitiveTopology.Triangle)
            {
                vkMesh.Circles = new Circles(VulkanInstance, mesh.Offsets);
            }
            else if (mesh.Topology == Colored2DMesh.PrimitiveTopology.Line)
            {
                // Line meshes pass their vertices and ClosePathIndices to Lines rather than using
                // a raw buffer.
                vkMesh.Line = new Lines(VulkanInstance, mesh.TriangleVertices, mesh.ClosePathIndices);
            }
            else
            { // regular polygon/other mesh
                // Flattens each vertex to x, y, z floats. For example, 2 vertices give 6 floats,
                // which fill the 3 * 4 * 2 = 24-byte buffer made below. This path needs a non-null
                // TriangleVertices.
                float[] vkVertices = mesh.TriangleVertices.SelectMany(v => new[] { v.X, v.Y, v.Z }).ToArray();
                vkMesh.AllocatedBuffer1 = VulkanInstance.Allocator.CreateVmaBuffer(3 * 4 * (uint)mesh.TriangleVertices.Length,
                        VkBufferUsageFlags.VK_BUFFER_USAGE_VERTEX_BUFFER_BIT, XamVK.VMA.VmaMemoryUsage.VMA_MEMORY_USAGE_CPU_TO_GPU);
                vkMesh.AllocatedBuffer1.MapMemory(vkVertices, VulkanInstance.Allocator);
            }

            // Textured meshes with vertex attributes get a second buffer holding 4 floats per
            // texture coordinate: u, v and then an x, y offset.
            if (mesh.Texture != null && !mesh.HasNoVertexAttributes)
            {
                float[] texAndOffs = new float[mesh.TextureCoords.Length * 4];
                // Offsets are copied only when their count matches the texture coordinates;
                // otherwise those two slots stay zero.
                bool hasOffset = mesh.Offsets != null && mesh.Offsets.Length == mesh.TextureCoords.Length;
                for (int i = 0; i < texAndOffs.Length; i += 4)
                {
                    texAndOffs[i] = mesh.TextureCoords[i / 4].X;
                    texAndOffs[i + 1] = mesh.TextureCoords[i / 4].Y;
                    if (hasOffset)
                    {
                        texAndOffs[i + 2] = (mesh.Offsets[i / 4]).X;
                        texAndOffs[i + 3] = (mesh.Offsets[i / 4]).Y;
                    }
                }
                // The size comes from the vertex count. With 3 vertices and 3 texture coordinates,
                // the 12 floats fill the 4 * 4 * 3 = 48 bytes exactly.
                vkMesh.AllocatedBuffer2 = VulkanInstance.Allocator.CreateVmaBuffer(4 * 4 * (uint)mesh.TriangleVertices.Length,
                      VkBufferUsageFlags.VK_BUFFER_USAGE_VERTEX_BUFFER_BIT, XamVK.VMA.VmaMemoryUsage.VMA_MEMORY_USAGE_CPU_TO_GPU);
                vkMesh.AllocatedBuffer2.MapMemory(texAndOffs, VulkanInstance.Allocator);
            }

            // Converts the abstract topology to its Vulkan equivalent, which Render compares
            // against LINE_LIST and TRIANGLE_LIST. Any other value leaves Topology at its default.
            switch (mesh.Topology)
            {
                case Colored2DMesh.PrimitiveTopology.Triangle:
                    vkMesh.Topology = VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_TRIANGLE_LIST;
                    break;
                case Colored2DMesh.PrimitiveTopology.Line:
                    vkMesh.Topology = VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_LINE_LIST;
                    break;
                case Colored2DMesh.PrimitiveTopology.Point:
                    vkMesh.Topology = VkPrimitiveTopology.VK_PRIMITIVE_TOPOLOGY_POINT_LIST;
                    break;
                default:
                    break;
            }
            return vkMesh;
        }

        /// <summary>
        /// Rebuilds every pipeline in place. The circle and line pipelines need their dedicated
        /// setup methods, and the rest share SetupPipeline.
        /// </summary>
        public override void RecreatePipeline()
        {
            _signProgram?.SetupPipeline(true);
            _polygonTriangleProgram?.SetupPipeline(true);
            _polygonTriangleMaskProgram?.SetupPipeline(true);
            _measurerProgram?.SetupPipeline(true);
            _coloredCircleProgram?.SetupPipelineForColoredCircle(true);
            _polygonLineProgram?.SetupPipelineForLine(true);
        }

        /// <summary>
        /// Releases each pipeline; the null-conditional calls skip any field that is null.
        /// </summary>
        public override void Dispose()
        {
            _signProgram?.Dispose();
            _polygonLineProgram?.Dispose();
            _polygonTriangleProgram?.Dispose();
            _polygonTriangleMaskProgram?.Dispose();
            _measurerProgram?.Dispose();
            _coloredCircleProgram?.Dispose();
        }

        /// <summary>
        /// Reads the value as packed ARGB, with alpha in the top byte, and returns it in RGBA order
        /// scaled to 0..1. For example, 0x80FF0000 gives (1, 0, 0, 128/255 ≈ 0.502).
        /// </summary>
        static Vector4 UintToRgba(uint color)
        {
            return new Vector4(((color >> 16) & 0xFF) / 255f, ((color >> 8) & 0xFF) / 255f, ((color >> 0) & 0xFF) / 255f, ((color >> 24) & 0xFF) / 255f);
        }
    }
}
