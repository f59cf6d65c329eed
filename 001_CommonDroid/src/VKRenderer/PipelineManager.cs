/*
 * Caches Vulkan graphics pipelines, pipeline layouts and descriptor set layouts in three
 * dictionaries keyed by 64-bit hashes, creating each object only on its first request.
 * RequestPipeline keys on the PipelineInfo hash plus each color attachment's blend-state hash and,
 * on a miss, calls CreatePipeline, which calls RequestPipelineLayout, which in turn requests one
 * descriptor set layout per set, so pipelines with matching bindings share layouts. Entries are
 * matched by hash alone and kept until Dispose, which waits for the device to go idle and destroys
 * every cached object. All objects live on the device of the instance given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Utilities;
using Vulkan;
using static Common.Droid.VKRenderer.DVkCore.DVkHelpers;

namespace Common.Droid.VKRenderer;

/// <summary>
/// Basically a cache for pipelines, whenever we need a new pipeline, the pipeline manager is asked for a pipeline.
/// This manager keeps track of all created pipelines and descriptor set layouts.
/// </summary>
public class PipelineManager : IDisposable
{
    /// <summary>
    /// Supplies the VkDevice used for every create and destroy call.
    /// </summary>
    private readonly DVkCore.DVkInstance _dVkInstance;
    /// <summary>
    /// Pipelines keyed by the combined key built in RequestPipeline.
    /// </summary>
    private readonly Dictionary<ulong, VkPipeline> _pipelines = new();
    /// <summary>
    /// Pipeline layouts keyed by the hashes of their descriptor sets followed by the hash of their
    /// push-constant ranges.
    /// </summary>
    private readonly Dictionary<ulong, VkPipelineLayout> _pipelineLayouts = new();
    /// <summary>
    /// Descriptor set layouts keyed by PipelineInfo.GetHash of one set's bindings.
    /// </summary>
    private readonly Dictionary<ulong, VkDescriptorSetLayout> _descriptorSetLayouts = new();

    public PipelineManager(DVkCore.DVkInstance dVkInstance)
    {
        _dVkInstance = dVkInstance;
    }

    /// <summary>
    /// Requests a new pipeline, returns the pipeline if it exists, or creates a new one.
    /// </summary>
    public VkPipeline RequestPipeline(PipelineInfo pipelineCreateInfo, IEnumerable<RenderPassAttachment> colorAttachments, VkRenderPass renderPass, int subpassIndex)
    {
        // The key starts from the configuration hash for this subpass and then adds each
        // attachment's blend-state hash in enumeration order, so the count and order of color
        // attachments are part of the key.
        var hasher = new Hasher();
        hasher.Hash(pipelineCreateInfo.GetHash(subpassIndex));
        foreach (var v in colorAttachments)
        {
            hasher.Hash(v.GetBlendStateHash());
        }

        // On a miss the pipeline is built and stored; later requests with the same key return the
        // stored handle without calling Vulkan.
        if (!_pipelines.ContainsKey(hasher.Value))
        {
            _pipelines[hasher.Value] = CreatePipeline(pipelineCreateInfo, renderPass, colorAttachments, subpassIndex);
        }

        return _pipelines[hasher.Value];
    }

    /// <summary>
    /// Requests a new descriptor set layout, returns the descriptor set layout if it exists, or creates a new one.
    /// </summary>
    public unsafe VkDescriptorSetLayout RequestDescriptorSetLayout(VkDescriptorSetLayoutBinding[] descriptorSetLayoutBindings)
    {
        var hash = PipelineInfo.GetHash(descriptorSetLayoutBindings);
        if (_descriptorSetLayouts.ContainsKey(hash))
        {
            return _descriptorSetLayouts[hash];
        }
        
        VkDescriptorSetLayout result = new VkDescriptorSetLayout();
        // The array must hold at least one binding, since element 0 is pinned; pinning keeps the
        // garbage collector from moving the array while Vulkan reads it through pBindings.
        fixed (VkDescriptorSetLayoutBinding* descriptorSetLayoutBindingsPtr = &descriptorSetLayoutBindings[0])
        {
            var descriptorSetLayoutInfo = new VkDescriptorSetLayoutCreateInfo
            {
                sType = VkStructureType.DescriptorSetLayoutCreateInfo,
                bindingCount = (uint)descriptorSetLayoutBindings.Length,
                pBindings = descriptorSetLayoutBindingsPtr
            };
            // vkCreateDescriptorSetLayout writes the new handle into result, and its VkResult is
            // checked by AssertSuccess with the given message.
            AssertSuccess(VulkanNative.vkCreateDescriptorSetLayout((VkDevice)_dVkInstance.Device, &descriptorSetLayoutInfo, null, &result), "Failed to create descriptor set layout!");
        }

        _descriptorSetLayouts[hash] = result;
        return result;
    }

    /// <summary>
    /// Requests a new pipeline layout, returns the pipeline layout if it exists, or creates a new one.
    /// </summary>
    public unsafe VkPipelineLayout RequestPipelineLayout(PipelineInfo pipelineCreateInfo)
    {
        // Descriptor set layouts are requested first, in set order, so element i is the layout for
        // set i; missing ones are created here even when the pipeline layout itself turns out to
        // be cached.
        var descriptorSetLayout = new VkDescriptorSetLayout[pipelineCreateInfo.DescriptorSetLayoutBindings?.Length ?? 0];
        for (var i = 0; i < descriptorSetLayout.Length; i++)
        {
            descriptorSetLayout[i] = RequestDescriptorSetLayout(pipelineCreateInfo.DescriptorSetLayoutBindings[i]);
        }

        var setLayoutBindings = pipelineCreateInfo.DescriptorSetLayoutBindings;
        // For example, two sets and no push constants feed three values: the two set hashes, then
        // the hash of the empty range array.
        var hasher = new Hasher();
        if (setLayoutBindings != null && setLayoutBindings.Length > 0)
        {
            foreach (var setLayoutBinding in setLayoutBindings)
            {
                hasher.Hash(PipelineInfo.GetHash(setLayoutBinding));
            }
        }
        hasher.Hash(PipelineInfo.GetHash(pipelineCreateInfo.PushConstantRange));

        if (_pipelineLayouts.ContainsKey(hasher.Value))
        {
            return _pipelineLayouts[hasher.Value];
        }

        var result = new VkPipelineLayout();
        var pipelineLayoutInfo = new VkPipelineLayoutCreateInfo
            {
                sType = VkStructureType.PipelineLayoutCreateInfo,
            };
        // The pointers stored in pipelineLayoutInfo stay pinned until vkCreatePipelineLayout returns.
        fixed (VkPushConstantRange* pushConstantsPtr = pipelineCreateInfo.PushConstantRange)
        fixed (VkDescriptorSetLayout* descriptorSetLayoutPtr = descriptorSetLayout)
        {
            // A fixed statement over a null or empty array yields a null pointer, so count and
            // pointer are set only when there is data and otherwise stay zero and null.
            if (pipelineCreateInfo.PushConstantRange != null && pipelineCreateInfo.PushConstantRange.Length > 0)
            {
                pipelineLayoutInfo.pushConstantRangeCount = (uint)pipelineCreateInfo.PushConstantRange.Length;
                pipelineLayoutInfo.pPushConstantRanges = pushConstantsPtr;
            }
            if (descriptorSetLayout.Length > 0)
            {
                pipelineLayoutInfo.setLayoutCount = (uint)descriptorSetLayout.Length;
                pipelineLayoutInfo.pSetLayouts = descriptorSetLayoutPtr;
            }

            AssertSuccess(VulkanNative.vkCreatePipelineLayout((VkDevice)_dVkInstance.Device, &pipelineLayoutInfo, null, &result), "Failed to create pipeline layout!");
        }
        _pipelineLayouts[hasher.Value] = result;
        return result;
    }

    private VkPipeline CreatePipeline(PipelineInfo pipelineInfo, VkRenderPass renderPass, IEnumerable<RenderPassAttachment> colorAttachments, int subpassIndex)
    {
        // One blend state per color attachment in enumeration order; the sequence must be
        // non-empty because element 0 is pinned below.
        var colorBlendAttachmentStates = colorAttachments.Select(x => x.ColorBlendAttachmentState).ToArray();
        // Both shader stages use "main" as their entry point. The encoded bytes carry an explicit
        // null terminator, because GetBytes does not add one.
        var mainFunctionNameBytes = Encoding.UTF8.GetBytes("main\0");

        // Loads the SPIR-V pair derived from the shader path; the modules are needed only until
        // the pipeline has been created.
        var vertexModule = CreateShader((VkDevice)_dVkInstance.Device, $"{pipelineInfo.Shader}.vert.spv");
        var fragmentModule = CreateShader((VkDevice)_dVkInstance.Device, $"{pipelineInfo.Shader}.frag.spv");

        VkPipeline result;
        unsafe
        {
            // Pinning fields of the PipelineInfo instance pins that object, so every pointer
            // placed in the create infos stays valid while vkCreateGraphicsPipelines reads it.
            fixed (byte* mainFunctionNamePtr = &mainFunctionNameBytes[0])
            fixed (VkPipelineInputAssemblyStateCreateInfo* inputAssemblyPointer = &pipelineInfo.InputAssembly)
            fixed (VkViewport* viewportPointer = &pipelineInfo.Viewport)
            fixed (VkRect2D* scissorPointer = &pipelineInfo.ScissorRectangle)
            fixed (VkPipelineRasterizationStateCreateInfo* rasterizerPointer = &pipelineInfo.Rasterizer)
            fixed (VkPipelineMultisampleStateCreateInfo* multisamplingPointer = &pipelineInfo.MultiSampling)
            fixed (VkPipelineColorBlendStateCreateInfo* colorBlendStatePointer = &pipelineInfo.BlendState)
            fixed (VkPipelineColorBlendAttachmentState* colorBlendAttachmentStatesPointer = &colorBlendAttachmentStates[0])
            fixed (VkPipelineDepthStencilStateCreateInfo* depthStencilPointer = &pipelineInfo.DepthStencil)
            fixed (VkVertexInputBindingDescription* inputBindingDescriptionPointer = pipelineInfo.VertexDescriptions)
            fixed (VkVertexInputAttributeDescription* inputAttributeDescriptionsPointer = pipelineInfo.AttributeDescriptions)
            {
                // This writes into pipelineInfo.BlendState itself, so the values remain on the
                // caller's PipelineInfo; GetHash does not read these two fields, so the
                // PipelineInfo key is unchanged by them.
                colorBlendStatePointer->attachmentCount = (uint)colorBlendAttachmentStates.Length;
                colorBlendStatePointer->pAttachments = colorBlendAttachmentStatesPointer;

                var pipelineShaderStageCreateInfo = new VkPipelineShaderStageCreateInfo[]
                {
                    new VkPipelineShaderStageCreateInfo
                    {
                        sType = VkStructureType.PipelineShaderStageCreateInfo,
                        stage = VkShaderStageFlags.Vertex,
                        module = vertexModule,
                        pName = mainFunctionNamePtr,
                    },
                    new VkPipelineShaderStageCreateInfo
                    {
                        sType = VkStructureType.PipelineShaderStageCreateInfo,
                        stage = VkShaderStageFlags.Fragment,
                        module = fragmentModule,
                        pName = mainFunctionNamePtr
                    }
                };

                var vertexInputInfo = new VkPipelineVertexInputStateCreateInfo()
                {
                    sType = VkStructureType.PipelineVertexInputStateCreateInfo
                };
                if (pipelineInfo.VertexDescriptions != null && pipelineInfo.AttributeDescriptions != null)
                {
                    vertexInputInfo.vertexBindingDescriptionCount = (uint)pipelineInfo.VertexDescriptions.Length;
                    vertexInputInfo.vertexAttributeDescriptionCount = (uint)pipelineInfo.AttributeDescriptions.Length;
                    vertexInputInfo.pVertexBindingDescriptions = inputBindingDescriptionPointer;
                    vertexInputInfo.pVertexAttributeDescriptions = inputAttributeDescriptionsPointer;
                }

                // Exactly one viewport and one scissor, taken from the PipelineInfo fields, are
                // baked into the pipeline, since no dynamic state is given.
                var viewportStateCreateInfo = new VkPipelineViewportStateCreateInfo()
                {
                    sType = VkStructureType.PipelineViewportStateCreateInfo,
                    viewportCount = 1,
                    scissorCount = 1,
                    pViewports = viewportPointer,
                    pScissors = scissorPointer
                };

                // Returns the cached layout when the descriptor sets and push constants match an
                // earlier request.
                var pipelineLayout = RequestPipelineLayout(pipelineInfo);

                fixed (VkPipelineShaderStageCreateInfo* pipelineShaderStageCreateInfoPointer = &pipelineShaderStageCreateInfo[0])
                {
                    var graphicsPipelineCreateInfo = new VkGraphicsPipelineCreateInfo
                    {
                        sType = VkStructureType.GraphicsPipelineCreateInfo,
                        stageCount = (uint)pipelineShaderStageCreateInfo.Length,
                        pStages = pipelineShaderStageCreateInfoPointer,
                        pVertexInputState = &vertexInputInfo,
                        pInputAssemblyState = inputAssemblyPointer,
                        pViewportState = &viewportStateCreateInfo,
                        pRasterizationState = rasterizerPointer,
                        pMultisampleState = multisamplingPointer,
                        pColorBlendState = colorBlendStatePointer,
                        pDepthStencilState = depthStencilPointer,
                        layout = pipelineLayout,
                        renderPass = renderPass,
                        subpass = (uint)subpassIndex
                    };

                    // Creates a single pipeline without a pipeline cache; the shader modules are
                    // destroyed right after, which Vulkan permits once the pipeline exists.
                    AssertSuccess(VulkanNative.vkCreateGraphicsPipelines((VkDevice)_dVkInstance.Device, VkPipelineCache.Null, 1, &graphicsPipelineCreateInfo, null, &result), "Failed to create graphics pipeline!");
                    VulkanNative.vkDestroyShaderModule((VkDevice)_dVkInstance.Device, fragmentModule, null);
                    VulkanNative.vkDestroyShaderModule((VkDevice)_dVkInstance.Device, vertexModule, null);
                    return result;
                }
            }
        }
    }

    public void Dispose()
    {
        // Waits for the device to go idle so that no cached object is still used by queued work
        // when destroyed; pipelines go first, then the layouts they were built with, then the
        // descriptor set layouts.
        VulkanNative.vkDeviceWaitIdle((VkDevice)_dVkInstance.Device);
        foreach (var pipeline in _pipelines.Values)
        {
            VulkanNative.vkDestroyPipeline((VkDevice)_dVkInstance.Device, pipeline, IntPtr.Zero);
        }
        foreach (var pipelineLayout in _pipelineLayouts.Values)
        {
            VulkanNative.vkDestroyPipelineLayout((VkDevice)_dVkInstance.Device, pipelineLayout, IntPtr.Zero);
        }
        foreach (var descriptorSet in _descriptorSetLayouts.Values)
        {
            VulkanNative.vkDestroyDescriptorSetLayout((VkDevice)_dVkInstance.Device, descriptorSet, IntPtr.Zero);
        }
    }
}
