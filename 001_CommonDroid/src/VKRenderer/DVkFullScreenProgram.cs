/*
 * Creates a graphics pipeline that has no vertex buffers, no descriptor sets and no push
 * constants, from a shader pair named by Shader, with optional blend and depth state. The
 * constructor stores the settings and builds the pipeline at once. SetupPipeline can be called
 * again to rebuild it, first waiting for the device queues and releasing the old pipeline. Dispose
 * also waits for the queues before releasing, so no pending command buffer still uses the
 * pipeline.
 */
using System;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static Vulkan.VulkanNative;
using static Common.Droid.VKRenderer.DVkCore.DVkHelpers;

namespace Common.Droid.VKRenderer;

internal class DVkFullScreenProgram : IDisposable
{
    private readonly DVkInstance _instance;
    public DVkPipeline Pipeline;
    public VkPrimitiveTopology Topology;
    public string Shader;

    private readonly VkPipelineColorBlendAttachmentState? _blendAttachment;
    private readonly VkPipelineDepthStencilStateCreateInfo? _depthStencil;

    internal DVkFullScreenProgram(DVkInstance instance, string shader,
        VkPrimitiveTopology topology, VkPipelineColorBlendAttachmentState? blend = null,
        VkPipelineDepthStencilStateCreateInfo? depth = null)
    {
        _instance = instance;
        Topology = topology;
        Shader = shader;
        _blendAttachment = blend;
        _depthStencil = depth;
        SetupPipeline();
    }

    public unsafe void SetupPipeline()
    {
        // On the first call from the constructor Pipeline is still null, so this only waits for
        // the queues.
        Dispose();
        // The entry-point string must stay alive until the pipeline is created, since the stage
        // infos point at it. It is released only after CreatePipeline.
        FixedUtf8String entryPoint = "main";

        (NativeList<VkPipelineShaderStageCreateInfo> shaderStages, VkShaderModule vertModule, VkShaderModule fragModule)
            = CreateShaderStages(_instance.Device, Shader, entryPoint);

        // Both lists stay empty, so the pipeline reads no vertex attributes and the vertex shader
        // has to produce positions without vertex buffers.
        var vertexDescriptions = new NativeList<VkVertexInputBindingDescription>();
        var attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>();

        var vertexInput = CreateVertexInputCreateInfo(vertexDescriptions, attributeDescriptions);
        var inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
        {
            sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
            topology = VkPrimitiveTopology.TriangleList,
            primitiveRestartEnable = false,
        };
        CreatePipeline(shaderStages, vertexInput, inputAssembly);

        entryPoint.Dispose();
        shaderStages.Dispose();
        vertexDescriptions.Dispose();
        attributeDescriptions.Dispose();
        // Vulkan allows shader modules to be destroyed once the pipeline built from them exists.
        vkDestroyShaderModule(_instance.Device, fragModule, null);
        vkDestroyShaderModule(_instance.Device, vertModule, null);
    }

    private unsafe VkPipelineVertexInputStateCreateInfo CreateVertexInputCreateInfo(
        NativeList<VkVertexInputBindingDescription> vertexDescriptions,
        NativeList<VkVertexInputAttributeDescription> attributeDescriptions)
    {
        // Zero counts get null pointers rather than the address of an empty list.
        var vertexInput = new VkPipelineVertexInputStateCreateInfo()
        {
            sType = VkStructureType.PipelineVertexInputStateCreateInfo,
            vertexBindingDescriptionCount = vertexDescriptions.Count,
            vertexAttributeDescriptionCount = attributeDescriptions.Count,
            pVertexBindingDescriptions = vertexDescriptions.Count == 0
                ? null
                : (VkVertexInputBindingDescription*)vertexDescriptions.Data.ToPointer(),
            pVertexAttributeDescriptions = attributeDescriptions.Count == 0
                ? null
                : (VkVertexInputAttributeDescription*)attributeDescriptions.Data.ToPointer()
        };

        return vertexInput;
    }

    private unsafe void CreatePipeline(NativeList<VkPipelineShaderStageCreateInfo> shaderStages,
        VkPipelineVertexInputStateCreateInfo vertexInput,
        VkPipelineInputAssemblyStateCreateInfo inputAssembly)
    {
        // The layout has no push-constant ranges and no descriptor sets, so shaders using this
        // program can read neither.
        _pipelineLayoutInfo = new VkPipelineLayoutCreateInfo
        {
            sType = VkStructureType.PipelineLayoutCreateInfo,
            pushConstantRangeCount = 0,
            pPushConstantRanges = null
        };
        // This also releases any earlier pipeline when CreatePipeline is reached without a prior
        // Dispose.
        Pipeline?.Dispose();
        Pipeline = new DVkPipeline(_instance, _pipelineLayoutInfo, shaderStages, vertexInput, inputAssembly,
            _blendAttachment, _depthStencil);
    }

    private VkPipelineLayoutCreateInfo _pipelineLayoutInfo;

    private unsafe (NativeList<VkPipelineShaderStageCreateInfo> shaderStages, VkShaderModule vertModule,
        VkShaderModule fragModule)
        CreateShaderStages(VkDevice device, string shader, FixedUtf8String entryPoint,
            bool includeFragmentShader = false)
    {
        // Loads "<shader>.vert.spv" and "<shader>.frag.spv". Both modules are returned even when
        // only one stage is listed, so the caller can destroy both.
        var vertModule = CreateShader(_instance.Device, $"{shader}.vert.spv");
        var fragModule = CreateShader(_instance.Device, $"{shader}.frag.spv");

        NativeList<VkPipelineShaderStageCreateInfo> shaderStages = new()
        {
            new VkPipelineShaderStageCreateInfo
            {
                sType = VkStructureType.PipelineShaderStageCreateInfo,
                stage = VkShaderStageFlags.Vertex,
                module = vertModule,
                pName = entryPoint
            }
        };

        // The fragment stage is added only when includeFragmentShader is true, and SetupPipeline
        // leaves it at the default false.
        if (includeFragmentShader)
        {
            shaderStages.Add(new VkPipelineShaderStageCreateInfo
            {
                sType = VkStructureType.PipelineShaderStageCreateInfo,
                stage = VkShaderStageFlags.Fragment,
                module = fragModule,
                pName = entryPoint
            });
        }

        return (shaderStages, vertModule, fragModule);
    }

    public void Dispose()
    {
        _instance.Device.WaitForQueuesToIdle();

        Pipeline?.Dispose();
    }
}
