/*
 * Builds the four render-pass descriptions that draw a DC2Node's lines, faces, glyphs and atlas
 * textures, each with its own shader, vertex layout and descriptor set layouts. All four share one
 * vertex-stage push-constant range, one depth state and one 4-sample multisample state. Each
 * pass's CommandBuffer callback walks the node's groups, binds the pipeline and descriptor sets,
 * and then fills a DC2PushConstant. The line, face and glyph passes hand it to the private
 * DrawMesh, which adds the projection and scale. GetUpdatedViewport and
 * CreateOrthographicProjection turn the current map-space box and zoom into that projection.
 */
using System;
using System.Collections.Generic;
using Common.Droid.VKRenderer.DVkCore;
using Common.DependencyServices;
using RalsaRo.DraftVisionFormats.BaramVision.Mesh;
using RalsaRo.Geometry2D;
using RalsaRo.Geometry3D;
using System.Linq;
using System.Numerics;
using BimServer.Rendering.DC2;
using Vulkan;
using static Vulkan.VulkanNative;
using static Common.Droid.VKRenderer.DVkCore.DVkHelpers;

namespace Common.Droid.VKRenderer;

public static class DC2GraphResources
{
    /// <summary>
    /// One range at offset 0 covering all DC2PushConstant.Size bytes, visible only to the vertex
    /// stage; DrawMesh pushes the whole struct with exactly these offset, size and stage values, so
    /// the two must stay in step.
    /// </summary>
    private static readonly VkPushConstantRange[] s_pushConstantRange =
    [
        new VkPushConstantRange
        {
            offset = 0,
            size = DC2PushConstant.Size,
            stageFlags = VkShaderStageFlags.Vertex
        }
    ];

    /// <summary>
    /// LessOrEqual lets a later draw at the same depth as an earlier one pass the test, so coplanar
    /// geometry drawn later in a pass shows over what came before.
    /// </summary>
    private static readonly VkPipelineDepthStencilStateCreateInfo s_depthStencil = new VkPipelineDepthStencilStateCreateInfo
    {
        sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
        depthTestEnable = true,
        depthWriteEnable = true,
        depthCompareOp = VkCompareOp.LessOrEqual,
        depthBoundsTestEnable = false,
        minDepthBounds = 0.0f,
        maxDepthBounds = 1.0f,
        stencilTestEnable = false
    };

    private static readonly VkPipelineInputAssemblyStateCreateInfo s_triangleInputAssembly =
        new VkPipelineInputAssemblyStateCreateInfo
        {
            sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
            topology = VkPrimitiveTopology.TriangleList,
            primitiveRestartEnable = false
        };

    /// <summary>
    /// Vulkan requires the attachments used with these pipelines to have the same 4-sample count.
    /// </summary>
    private static readonly VkPipelineMultisampleStateCreateInfo s_multiSampling = new VkPipelineMultisampleStateCreateInfo
    {
        sType = VkStructureType.PipelineMultisampleStateCreateInfo,
        sampleShadingEnable = false,
        rasterizationSamples = VkSampleCountFlags._4,
        alphaToCoverageEnable = true
    };

    public static RenderPass GetDc2LineRenderPass(DVkInstance instance, DC2Node dc2Node,
        RenderPassAttachment colorAttachment,
        RenderPassAttachment depthAttachment,
        RenderPassAttachment? resolveAttachment)
    {
        return new RenderPass
        {
            Name = "Dc2LineRenderPass",
            PipelineInfo = new PipelineInfo()
            {
                Shader = "Dc2LineShader",
                DescriptorSetLayoutBindings = [GPUTables.GetDescriptorSetLayoutBindings()],
                VertexDescriptions = NonIndexedMesh.VertexBindingDescription,
                AttributeDescriptions = NonIndexedMesh.AttributeDescriptions,
                InputAssembly = new VkPipelineInputAssemblyStateCreateInfo()
                {
                    sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
                    topology = VkPrimitiveTopology.LineList,
                    primitiveRestartEnable = false
                },
                PushConstantRange = s_pushConstantRange,
                DepthStencil = s_depthStencil,
                MultiSampling = s_multiSampling
            },
            CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
            {
                // DC2PushConstant is passed by value into DrawMesh, so the Projection and Scale
                // set there never come back to this local. Fields this pass never sets, such as
                // TargetDimensions, stay at their zero defaults.
                var push = new DC2PushConstant();
                foreach (MeshGroup meshGroup in dc2Node.MeshGroups)
                {
                    // The pipeline and set 0 are bound again for every mesh group, and as in the
                    // face pass a group whose GPUTables is null is skipped.
                    if (meshGroup.GPUTables is null)
                    {
                        continue;
                    }
                    // This must come before the descriptor bind and the draws in this group.
                    vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
                    vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 0, 1,
                        ref ((GPUTables)meshGroup.GPUTables).DescriptorInfo.Sets[0], 0, IntPtr.Zero);
                    foreach (LineMesh lineMesh in meshGroup.LineMeshes)
                    {
                        // The viewport is recomputed for every mesh from the same contextObj, so
                        // all meshes in one frame get the same box.
                        DrawMesh(instance, pipelineLayout, commandBuffer, lineMesh, push,
                            GetUpdatedViewport(contextObj));
                    }
                }
            },
            ColorAttachments = new List<RenderPassAttachment>()
            {
                colorAttachment
            }.AsReadOnly(),
            DepthAttachment = depthAttachment,
            ResolveAttachment = resolveAttachment
        };
    }
    
    /// <summary>
    /// Face meshes need two descriptor sets: set 0 holds the group's GPUTables and set 1 holds the
    /// per-mesh vertex table. Each face mesh's GPUBuffers must therefore be an
    /// IndexedMeshWithVertexBufferTableExpanded, or the cast in the loop throws.
    /// </summary>
    public static RenderPass GetDc2FaceRenderPass(DVkInstance instance, DC2Node node,
        RenderPassAttachment colorAttachment,
        RenderPassAttachment depthAttachment,
        RenderPassAttachment? resolveAttachment)
    {
        return new RenderPass
        {
            Name = "Dc2FaceRenderPass",
            PipelineInfo = new PipelineInfo
            {
                Shader = "Dc2FaceShader",
                DescriptorSetLayoutBindings = 
                [
                    GPUTables.GetDescriptorSetLayoutBindings(),
                    IndexedMeshWithVertexBufferTableExpanded.CreateDescriptorSetLayoutBindings()
                ],
                VertexDescriptions = IndexedMeshWithVertexBufferTableExpanded.VertexBindingDescription,
                AttributeDescriptions = IndexedMeshWithVertexBufferTableExpanded.AttributeDescriptions,
                InputAssembly = s_triangleInputAssembly,
                PushConstantRange = s_pushConstantRange,
                DepthStencil = s_depthStencil,
                MultiSampling = s_multiSampling
            },
            CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
            {
                // Unlike the line and glyph passes, the pipeline is bound once here, and only the
                // descriptor sets change per group and per mesh.
                vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
                var push = new DC2PushConstant();
                foreach (MeshGroup meshGroup in node.MeshGroups)
                {
                    if (meshGroup.GPUTables is null)
                    {
                        continue;
                    }
                    vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 0, 1,
                        ref ((GPUTables)meshGroup.GPUTables).DescriptorInfo.Sets[0], 0, IntPtr.Zero);
                    // Set once per group to the framebuffer size in pixels. It stays in the local
                    // push for every face mesh that follows.
                    push.TargetDimensions = new Vector2(instance.Width, instance.Height);
                    foreach (FaceMesh faceMesh in meshGroup.FaceMeshes)
                    {
                        // Overwritten for each mesh before DrawMesh copies the struct, so no mesh
                        // sees a previous mesh's count.
                        push.QuadVertexCount = faceMesh.QuadVertexCount;
                        // Set 1 is rebound per mesh, while set 0 from the group stays bound
                        // underneath it.
                        vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout, 1, 1,
                            ref ((IndexedMeshWithVertexBufferTableExpanded)faceMesh.GPUBuffers)
                            .TableDescriptorInfo.Sets[0], 0, IntPtr.Zero);
                        DrawMesh(instance, pipelineLayout, commandBuffer, faceMesh, push,
                            GetUpdatedViewport(contextObj));
                    }
                }
            },
            ColorAttachments = new List<RenderPassAttachment>()
            {
                colorAttachment
            }.AsReadOnly(),
            DepthAttachment = depthAttachment,
            ResolveAttachment = resolveAttachment
        };
    }

    /// <summary>
    /// Draws instanced glyph meshes for each text group and skips groups that have no instances
    /// or no GPU tables before anything is bound.
    /// </summary>
    public static RenderPass GetDc2GlyphRenderPass(DVkInstance instance, DC2Node node,
        RenderPassAttachment colorAttachment,
        RenderPassAttachment depthAttachment,
        RenderPassAttachment? resolveAttachment)
    {
        return new RenderPass
        {
            Name = "Dc2GlyphRenderPass",
            PipelineInfo = new PipelineInfo
            {
                Shader = "Dc2GlyphShader",
                DescriptorSetLayoutBindings = [GPUTables.GetDescriptorSetLayoutBindings()],
                VertexDescriptions = IndexedInstancedMesh.VertexBindingDescription,
                AttributeDescriptions = IndexedInstancedMesh.AttributeDescriptions,
                InputAssembly = s_triangleInputAssembly,
                PushConstantRange = s_pushConstantRange,
                DepthStencil = s_depthStencil,
                MultiSampling = s_multiSampling
            },
            CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
            {
                var push = new DC2PushConstant();
                foreach (TextGroup textGroup in node.TextGroups)
                {
                    // Skipping before the bind means a group with nothing to draw records no
                    // commands at all.
                    if (!textGroup.InstanceMeshes.Any() || textGroup.GPUTables is null) continue;
                    vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
                    vkCmdBindDescriptorSets(commandBuffer, VkPipelineBindPoint.Graphics, pipelineLayout,
                        0, 1, ref ((GPUTables)textGroup.GPUTables).DescriptorInfo.Sets[0], 0, IntPtr.Zero);
                    foreach (InstancedGlyphMesh glyphMesh in textGroup.InstanceMeshes)
                    {
                        // Each glyph mesh's scale goes in before the copy. The same local push
                        // carries the value until the next mesh overwrites it.
                        push.GlyphScale = glyphMesh.GlyphMesh.Scale;
                        DrawMesh(instance, pipelineLayout, commandBuffer, glyphMesh, push,
                            GetUpdatedViewport(contextObj));
                    }
                }
            },
            ColorAttachments = new List<RenderPassAttachment>()
            {
                colorAttachment
            }.AsReadOnly(),
            DepthAttachment = depthAttachment,
            ResolveAttachment = resolveAttachment
        };
    }

    public static RenderPass GetDc2TextureRenderPass(DVkInstance instance, DC2Node node,
        RenderPassAttachment colorAttachment,
        RenderPassAttachment depthAttachment,
        RenderPassAttachment? resolveAttachment)
    {
        return new RenderPass
        {
            Name = "Dc2TextureRenderPass",
            PipelineInfo = new PipelineInfo
            {
                Shader = "Dc2TextureShader",
                DescriptorSetLayoutBindings = [TexturedMesh.CreateDescriptorSetLayoutBindings()],
                VertexDescriptions = TexturedMesh.VertexBindingDescription,
                AttributeDescriptions = TexturedMesh.AttributeDescriptions,
                InputAssembly = s_triangleInputAssembly,
                PushConstantRange = s_pushConstantRange,
                DepthStencil = s_depthStencil,
                MultiSampling = s_multiSampling
            },
            CommandBuffer = (pipeline, pipelineLayout, commandBuffer, contextObj) =>
            {
                vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, pipeline);
                // The DC2 atlas is bound once for the whole pass, and every texture mesh samples a
                // sub-rectangle of it.
                instance.TextureManager.BindTexture(AtlasIdentifier.DC2, commandBuffer, pipelineLayout);
                var texture = instance.TextureManager.GetTexture(AtlasIdentifier.DC2);
                foreach (MeshGroup meshGroup in node.MeshGroups)
                {
                    foreach (TextureMesh textureMesh in meshGroup.TextureMeshes)
                    {
                        // Each texture mesh's GPUBuffers must be a TexturedMesh for this cast.
                        var meshTexture = ((TexturedMesh)textureMesh.GPUBuffers).Texture;

                        // Size and offset are given as fractions of the atlas. For example, a
                        // 256×128 image at (512, 0) in a 2048×2048 atlas gives TargetDimensions
                        // (0.125, 0.0625) and Offset (0.25, 0).
                        MeshDC2RendererVk.DrawMesh(instance, pipelineLayout, commandBuffer, textureMesh,
                            new DC2PushConstant
                            {
                                TargetDimensions = new Vector2(
                                    (float)meshTexture.Width / (float)texture.Width,
                                    (float)meshTexture.Height / (float)texture.Height),
                                Offset = new Vector2(
                                    meshTexture.OffsetIntoAtlas.X / (float)texture.Width,
                                    meshTexture.OffsetIntoAtlas.Y / (float)texture.Height),
                            }, GetUpdatedViewport(contextObj)
                        );
                    }
                }
            },
            ColorAttachments = new List<RenderPassAttachment>()
            {
                colorAttachment
            }.AsReadOnly(),
            DepthAttachment = depthAttachment,
            ResolveAttachment = resolveAttachment
        };
    }

    /// <summary>
    /// Returns the map space viewport scaled around its center for the fractional part of the zoom level
    /// </summary>
    private static AABS GetUpdatedViewport(Drawing2DInfo drawingInfo)
    {
        // Only the fractional part of the zoom counts, so scale lies in (0.5, 1]. At zoom 3.5 it
        // is 0.5^0.5 ≈ 0.707, and at any whole zoom it is 1, which leaves the box unchanged.
        var scale = Math.Pow(0.5, drawingInfo.ZoomLevel - Math.Floor(drawingInfo.ZoomLevel));

        var center = drawingInfo.MapSpaceBBox.Center;

        // Both corners are pulled toward the center by the same factor. For example, box
        // (0,0)-(100,100) at scale 0.707 becomes about (14.6,14.6)-(85.4,85.4).
        var updatedViewport = new AABS(
            (drawingInfo.MapSpaceBBox.Min - center) * scale + center,
            (drawingInfo.MapSpaceBBox.Max - center) * scale + center);

        return updatedViewport;
    }


    private static unsafe void DrawMesh(
        DVkInstance dVkInstance,
        VkPipelineLayout dVkPipeline,
        VkCommandBuffer commandBuffer,
        MeshBase mesh,
        DC2PushConstant push,
        AABS viewPort)
    {
        // System.Numerics multiplies row vectors, so the rotation applies after the orthographic
        // step, in clip space. It turns the image by the swapchain's PreRotation angle.
        push.Projection =
            CreateOrthographicProjection(mesh.OffsetTransform, viewPort, dVkInstance.Width, dVkInstance.Height) *
            Matrix4x4.CreateRotationZ(dVkInstance.Swapchain.PreRotation);
        push.Scale = mesh.Scale;
        // The address of the by-value parameter is taken directly, and Size bytes from offset 0
        // match s_pushConstantRange.
        vkCmdPushConstants(commandBuffer, dVkPipeline, VkShaderStageFlags.Vertex, 0,
            DC2PushConstant.Size, &push);
        ((Mesh)mesh.GPUBuffers).Draw(commandBuffer);
    }

    /// <summary>
    /// Only the translation entries M41 and M42 of the offset matrix are used. The box's width sets
    /// the scale on both axes, and its height is ignored.
    /// </summary>
    private static Matrix4x4 CreateOrthographicProjection(Double4x4 offset, AABS aabs, uint width, uint height)
    {
        var offsetDxView = aabs.Size.X;
        var left = aabs.Min.X - offset.M41;
        var right = aabs.Max.X - offset.M41;
        var bottom = aabs.Min.Y - offset.M42;
        var top = aabs.Max.Y - offset.M42;
        // With width/height as the aspect, the vertical extent follows from the horizontal one so
        // pixels stay square. For a 1920×1080 target it is 1.777.
        var resolutionScale = (double)width / height;
        // Worked case: box x 0..200, y 0..100, zero offset, 1920×1080. This gives x scale 0.01, y
        // scale 0.0178 and translation (-1, -0.889), so x 0→-1, x 200→1, and y 50→0. The visible y
        // range is then 50 ± 56.25 map units.
        var ortho = Matrix4x4.CreateScale((float)(2 / offsetDxView),
            (float)(2 / offsetDxView * resolutionScale), 1);
        var translate = Matrix4x4.CreateTranslation((float)(-(right + left) / offsetDxView),
            (float)(-(top + bottom) / offsetDxView * resolutionScale), 0);
        // Row-vector order scales first and then translates, which maps the box center to the
        // clip-space origin.
        return ortho * translate;
    }
}
