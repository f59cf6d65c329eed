/*
 * Describes one graphics pipeline configuration as public Vulkan create-info structs with
 * defaults, and reduces it to a 64-bit key. The static GetHash overloads hash one descriptor set's
 * bindings or a list of push-constant ranges, and the instance GetHash folds those results
 * together with the fixed-function state and a subpass index. PipelineManager uses these keys to
 * look up cached pipelines, pipeline layouts and descriptor set layouts, and its CreatePipeline
 * pins these fields and points the Vulkan create infos straight at them.
 */
using Common.Utilities;
using Vulkan;

namespace Common.Droid.VKRenderer;

/// <summary>
/// Class describing a configurable pipeline, mostly a wrapper around Vulkan structures for usage by C#.
/// </summary>
public class PipelineInfo
{
    /// <summary>
    /// Feeds each binding's fields into one Hasher in array order and returns its Value; an empty
    /// array feeds nothing. PipelineManager uses this key for descriptor set layouts and folds it
    /// into the pipeline layout and pipeline keys.
    /// </summary>
    public static ulong GetHash(VkDescriptorSetLayoutBinding[] descriptorSetLayoutBindings)
    {
        var hasher = new Hasher();
        foreach (var descriptorSetLayoutBinding in descriptorSetLayoutBindings)
        {
            hasher.Hash(descriptorSetLayoutBinding.binding);
            hasher.Hash(descriptorSetLayoutBinding.descriptorCount);
            hasher.Hash((uint)descriptorSetLayoutBinding.stageFlags);
            hasher.Hash((uint)descriptorSetLayoutBinding.descriptorType);
            hasher.Hash(descriptorSetLayoutBinding.binding);
        }
        return hasher.Value;
    }
    
    /// <summary>
    /// Hashes offset, size and stage flags of each range in array order, with enum flags cast to
    /// uint first. The array must be non-null, because foreach over a null array throws.
    /// </summary>
    public static ulong GetHash(VkPushConstantRange[] pushConstantRanges)
    {
        var hasher = new Hasher();
        foreach (var pushConstantRange in pushConstantRanges)
        {
            hasher.Hash(pushConstantRange.offset);
            hasher.Hash(pushConstantRange.size);
            hasher.Hash((uint)pushConstantRange.stageFlags);
        }
        return hasher.Value;
    }
    
    /// <summary>
    /// Builds the pipeline key from the subpass index and shader name, then the blend, input
    /// assembly, depth-stencil, vertex input, descriptor set, multisampling, rasterizer, scissor
    /// and push-constant state. The subpass index is part of the key because the same settings
    /// built for another subpass give a separate VkPipeline.
    /// </summary>
    public unsafe ulong GetHash(int subpassIndex = 0)
    {
        var hasher = new Hasher();
        hasher.Hash(subpassIndex);
        hasher.Hash(Shader);

        hasher.Hash((uint)BlendState.logicOpEnable);
        hasher.Hash((uint)BlendState.logicOp);
        hasher.Hash(BlendState.blendConstants_0);
        hasher.Hash(BlendState.blendConstants_1);
        hasher.Hash(BlendState.blendConstants_2);
        hasher.Hash(BlendState.blendConstants_3);
        hasher.Hash(BlendState.flags);
        
        hasher.Hash(InputAssembly.flags);
        hasher.Hash((uint)InputAssembly.primitiveRestartEnable);
        hasher.Hash((uint)InputAssembly.topology);
        
        hasher.Hash((uint)DepthStencil.depthBoundsTestEnable);
        hasher.Hash((uint)DepthStencil.depthTestEnable);
        hasher.Hash((uint)DepthStencil.depthWriteEnable);
        hasher.Hash(DepthStencil.flags);
        hasher.Hash(DepthStencil.maxDepthBounds);
        hasher.Hash(DepthStencil.minDepthBounds);
        hasher.Hash((uint)DepthStencil.stencilTestEnable);
        hasher.Hash((uint)DepthStencil.depthCompareOp);
        hasher.Hash(DepthStencil.front.compareMask);
        hasher.Hash(DepthStencil.front.reference);
        hasher.Hash(DepthStencil.front.writeMask);
        hasher.Hash((uint)DepthStencil.front.compareOp);
        hasher.Hash((uint)DepthStencil.front.depthFailOp);
        hasher.Hash((uint)DepthStencil.front.failOp);
        hasher.Hash((uint)DepthStencil.front.passOp);
        hasher.Hash(DepthStencil.back.compareMask);
        hasher.Hash(DepthStencil.back.reference);
        hasher.Hash(DepthStencil.back.writeMask);
        hasher.Hash((uint)DepthStencil.back.compareOp);
        hasher.Hash((uint)DepthStencil.back.depthFailOp);
        hasher.Hash((uint)DepthStencil.back.failOp);
        hasher.Hash((uint)DepthStencil.back.passOp);

        // A null array is skipped and an empty one feeds nothing, so both give the same key.
        if (AttributeDescriptions != null)
        {
            foreach (var attributeDescription in AttributeDescriptions)
            {
                hasher.Hash(attributeDescription.binding);
                hasher.Hash(attributeDescription.location);
                hasher.Hash(attributeDescription.offset);
                hasher.Hash((uint)attributeDescription.format);
            }
        }
        
        if (VertexDescriptions != null)
        {
            foreach (var vertexDescription in VertexDescriptions)
            {
                hasher.Hash(vertexDescription.binding);
                hasher.Hash(vertexDescription.stride);
                hasher.Hash((uint)vertexDescription.inputRate);
            }
        }

        // Each set is first reduced to its own key by the static overload, and only that ulong is
        // fed in here, just as RequestPipelineLayout keys pipeline layouts.
        if (DescriptorSetLayoutBindings != null)
        {
            foreach (var bindings in DescriptorSetLayoutBindings)
            {
                hasher.Hash(GetHash(bindings));
            }
        }
        
        hasher.Hash((uint)MultiSampling.alphaToCoverageEnable);
        hasher.Hash((uint)MultiSampling.alphaToOneEnable);
        hasher.Hash(MultiSampling.flags);
        hasher.Hash(MultiSampling.minSampleShading);
        hasher.Hash((uint)MultiSampling.sampleShadingEnable);
        hasher.Hash((uint)MultiSampling.pSampleMask);
        hasher.Hash((uint)MultiSampling.rasterizationSamples);

        hasher.Hash(Rasterizer.depthBiasClamp);
        hasher.Hash(Rasterizer.depthBiasConstantFactor);
        hasher.Hash((uint)Rasterizer.depthBiasEnable);
        hasher.Hash(Rasterizer.depthBiasSlopeFactor);
        hasher.Hash((uint)Rasterizer.depthClampEnable);
        hasher.Hash(Rasterizer.lineWidth);
        hasher.Hash(Rasterizer.flags);
        hasher.Hash((uint)Rasterizer.rasterizerDiscardEnable);
        hasher.Hash((uint)Rasterizer.cullMode);
        hasher.Hash((uint)Rasterizer.frontFace);
        hasher.Hash((uint)Rasterizer.polygonMode);

        hasher.Hash(ScissorRectangle.extent.width);
        hasher.Hash(ScissorRectangle.extent.height);
        hasher.Hash(ScissorRectangle.offset.x);
        hasher.Hash(ScissorRectangle.offset.y);

        // PushConstantRange is hashed without a null check, so it must stay non-null; its default
        // below is an empty array.
        hasher.Hash(GetHash(PushConstantRange));
        return hasher.Value;
    }
    
    /// <summary>
    /// Base path of the shader pair; CreatePipeline appends ".vert.spv" and ".frag.spv" to load the
    /// vertex and fragment modules.
    /// </summary>
    public string Shader;
    /// <summary>
    /// One inner array per descriptor set; RequestPipelineLayout places the layout made from inner
    /// array i at set index i of the pipeline layout.
    /// </summary>
    public VkDescriptorSetLayoutBinding[][] DescriptorSetLayoutBindings;
    /// <summary>
    /// CreatePipeline passes this as the pipeline's only viewport; the default spans depths 0 to 1
    /// with zero width and height.
    /// </summary>
    public VkViewport Viewport = new()
    {
        x = 0,
        y = 0,
        width = 0,
        height = 0,
        minDepth = 0,
        maxDepth = 1.0f,
    };
    /// <summary>
    /// The pipeline's only scissor rectangle; its default is zero-sized at the origin.
    /// </summary>
    public VkRect2D ScissorRectangle = new()
    {
        offset = new VkOffset2D(0, 0),
        extent = VkExtent2D.Zero,
    };
    /// <summary>
    /// Defaults to filled polygons, no culling, counter-clockwise front faces, no depth bias or
    /// clamping and a line width of 1.
    /// </summary>
    public VkPipelineRasterizationStateCreateInfo Rasterizer = new()
    {
        sType = VkStructureType.PipelineRasterizationStateCreateInfo,
        depthClampEnable = false,
        rasterizerDiscardEnable = false,
        polygonMode = VkPolygonMode.Fill,
        lineWidth = 1.0f,
        cullMode = VkCullModeFlags.None,
        frontFace = VkFrontFace.CounterClockwise,
        depthBiasEnable = false
    };
    /// <summary>
    /// Defaults to one sample per pixel with sample shading and alpha-to-coverage off.
    /// </summary>
    public VkPipelineMultisampleStateCreateInfo MultiSampling = new()
    {
        sType = VkStructureType.PipelineMultisampleStateCreateInfo,
        sampleShadingEnable = false,
        rasterizationSamples = VkSampleCountFlags.Count1,
        alphaToCoverageEnable = false,
    };
    /// <summary>
    /// CreatePipeline describes vertex input only when both this and AttributeDescriptions are
    /// non-null; otherwise the pipeline has no vertex bindings or attributes.
    /// </summary>
    public VkVertexInputBindingDescription[] VertexDescriptions;
    public VkVertexInputAttributeDescription[] AttributeDescriptions;
    public VkPipelineInputAssemblyStateCreateInfo InputAssembly = new()
    {
        sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
        topology = VkPrimitiveTopology.TriangleList,
        primitiveRestartEnable = false,
    };
    
    public VkPushConstantRange[] PushConstantRange = new VkPushConstantRange[] {};
    /// <summary>
    /// Depth testing and writing default to off, and the stencil fields keep their zero values.
    /// </summary>
    public VkPipelineDepthStencilStateCreateInfo DepthStencil = new()
    {
        sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
        depthTestEnable = false,
        depthWriteEnable = false
    };
    /// <summary>
    /// CreatePipeline overwrites attachmentCount and pAttachments here through a pinned pointer
    /// with the blend states of the requested color attachments; the field is marked unsafe because
    /// pAttachments is a raw pointer.
    /// </summary>
    public unsafe VkPipelineColorBlendStateCreateInfo BlendState = new()
    {
        sType = VkStructureType.PipelineColorBlendStateCreateInfo,
        logicOpEnable = false,
        logicOp = VkLogicOp.NoOp,
        attachmentCount = 0,
        pAttachments = null,
    };
}
