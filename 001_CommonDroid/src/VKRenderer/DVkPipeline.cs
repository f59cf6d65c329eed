/*
 * Builds one Vulkan graphics pipeline and its layout for subpass 0 of the instance's swapchain
 * render pass. The fixed state is a viewport and scissor covering the whole swapchain, filled
 * polygons with no culling, and the instance's MSAA sample count. Each fixed-state struct sits in
 * a FixedVar field, and the create-info structs take the addresses through Pointer, so these
 * fields must stay alive while the pipeline is created. Callers may replace the default blend
 * attachment and depth state in the constructor. Dispose frees the holders and destroys both
 * handles.
 */
#region Using Directives

using System;
using System.Runtime;
using Vulkan;
using static Vulkan.VulkanNative;
using Common.Droid.VKRenderer.DVkCore;

#endregion

namespace Common.Droid.VKRenderer
{
    public class DVkPipeline : IDisposable
    {
        /// <summary>
        /// Supplies the device, swapchain size, feature flags, sample count and render pass, and is
        /// kept so Dispose can destroy the handles on the same device.
        /// </summary>
        private readonly DVkInstance _instance;

        /// <summary>
        /// These holders back the pointers inside the create-info structs and are released only in
        /// FreeSharedContent.
        /// </summary>
        private FixedVar<VkViewport> _viewport;
        private FixedVar<VkRect2D> _scissorRectangle;
        private FixedVar<VkPipelineViewportStateCreateInfo> _viewportState;
        private FixedVar<VkPipelineMultisampleStateCreateInfo> _multisampling;
        private FixedVar<VkPipelineColorBlendStateCreateInfo> _colorBlending;
        private FixedVar<VkPipelineRasterizationStateCreateInfo> _rasterizer;
        private FixedVar<VkPipelineDepthStencilStateCreateInfo> _depthStencil;
        private FixedVar<VkPipelineColorBlendAttachmentState> _colorBlendAttachment;

        /// <summary>
        /// Filled by vkCreatePipelineLayout in CreateGraphicsPipeline and destroyed in Dispose.
        /// </summary>
        public VkPipelineLayout PipelineLayout;

        /// <summary>
        /// Filled by vkCreateGraphicsPipelines and destroyed in Dispose.
        /// </summary>
        public VkPipeline GraphicsPipeline;

        /// <summary>
        /// Makes Dispose run once; CreateGraphicsPipeline rebuilds the freed holders when it is
        /// set.
        /// </summary>
        public bool IsDisposed;

        /// <summary>
        /// Default depth state has testing and writing off, so later draws overwrite earlier ones;
        /// a depth argument to the constructor replaces it.
        /// </summary>
        private readonly VkPipelineDepthStencilStateCreateInfo _depthStencilParameters =
            new()
            {
                sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
                depthTestEnable = false,
                depthWriteEnable = false
            };

        /// <summary>
        /// Default attachment writes R, G, B and A with blending off, so a fragment replaces the
        /// target pixel instead of mixing with it.
        /// </summary>
        private readonly VkPipelineColorBlendAttachmentState _colorBlendAttachmentParameters =
            new()
            {
                colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B |
                                 VkColorComponentFlags.A,
                blendEnable = false
            };

        public DVkPipeline(DVkInstance instance, VkPipelineLayoutCreateInfo layoutInfo,
            NativeList<VkPipelineShaderStageCreateInfo> shaderStages, VkPipelineVertexInputStateCreateInfo vertexInput,
            VkPipelineInputAssemblyStateCreateInfo assembly, VkPipelineColorBlendAttachmentState? blend = null,
            VkPipelineDepthStencilStateCreateInfo? depth = null)
        {
            _instance = instance;

            // The overrides must be assigned before SetupSharedPipelineContent copies them into
            // holders; after that point they would not reach the pipeline.
            if (blend.HasValue)
                _colorBlendAttachmentParameters = blend.Value;
            if (depth.HasValue) _depthStencilParameters = depth.Value;

            // Order matters: CreateGraphicsPipeline reads the Pointer of every holder that this
            // call fills.
            SetupSharedPipelineContent();
            CreateGraphicsPipeline(instance, layoutInfo, shaderStages, vertexInput, assembly);
        }

        private unsafe void SetupSharedPipelineContent()
        {
            IsDisposed = false;

            // The viewport size is read once here and no dynamic state is declared, so a new
            // swapchain size needs a new pipeline.
            _viewport = new VkViewport()
            {
                x = 0.0f,
                y = 0.0f,
                width = _instance.Swapchain.Width,
                height = _instance.Swapchain.Height,
                minDepth = 0.0f,
                maxDepth = 1.0f
            };

            _scissorRectangle = new VkRect2D
            {
                offset = new VkOffset2D(0, 0),
                extent = _instance.Swapchain.SwapChainExtent
            };

            // pViewports and pScissors point into the two holders above, so those must be assigned
            // first.
            _viewportState = new VkPipelineViewportStateCreateInfo
            {
                sType = VkStructureType.PipelineViewportStateCreateInfo,
                viewportCount = 1,
                scissorCount = 1,
                pViewports = _viewport.Pointer,
                pScissors = _scissorRectangle.Pointer
            };

            _rasterizer = new VkPipelineRasterizationStateCreateInfo
            {
                sType = VkStructureType.PipelineRasterizationStateCreateInfo,
                depthClampEnable = false,
                rasterizerDiscardEnable = false,
                polygonMode = VkPolygonMode.Fill,
                lineWidth = _instance.Features.wideLines ? 2f : 1f, // Line thickness
                cullMode = VkCullModeFlags.None,
                frontFace = VkFrontFace.CounterClockwise,
                depthBiasEnable = false
            };

            _multisampling = new VkPipelineMultisampleStateCreateInfo
            {
                sType = VkStructureType.PipelineMultisampleStateCreateInfo,
                sampleShadingEnable = false,
                rasterizationSamples = _instance.MsaaSamples
            };

            // Copies the chosen attachment into a holder so that _colorBlending can point at it.
            _colorBlendAttachment = _colorBlendAttachmentParameters;

            _colorBlending = new VkPipelineColorBlendStateCreateInfo
            {
                sType = VkStructureType.PipelineColorBlendStateCreateInfo,
                logicOpEnable = false,
                attachmentCount = 1,
                pAttachments = _colorBlendAttachment.Pointer
            };

            _depthStencil = _depthStencilParameters;
        }

        private unsafe void CreateGraphicsPipeline(DVkInstance vulkanInstance, VkPipelineLayoutCreateInfo layoutInfo,
            NativeList<VkPipelineShaderStageCreateInfo> shaderStages, VkPipelineVertexInputStateCreateInfo vertexInput,
            VkPipelineInputAssemblyStateCreateInfo assembly)
        {
            // Rebuilds the holders freed by Dispose before their pointers go into pipelineInfo.
            if (IsDisposed)
            {
                SetupSharedPipelineContent();
            }

            // The layout is created first because pipelineInfo.layout needs its handle.
            vkCreatePipelineLayout(vulkanInstance.Device, &layoutInfo, null, out PipelineLayout);
            // pVertexInputState and pInputAssemblyState point at this method's parameter copies,
            // and pStages points into the caller's list; all of them only need to stay valid
            // during the create call below.
            VkGraphicsPipelineCreateInfo pipelineInfo = new VkGraphicsPipelineCreateInfo
            {
                sType = VkStructureType.GraphicsPipelineCreateInfo,
                stageCount = shaderStages.Count,
                pStages = (VkPipelineShaderStageCreateInfo*)shaderStages.Data.ToPointer(),
                pVertexInputState = &vertexInput,
                pInputAssemblyState = &assembly,
                pViewportState = _viewportState.Pointer,
                pRasterizationState = _rasterizer.Pointer,
                pMultisampleState = _multisampling.Pointer,
                pColorBlendState = _colorBlending.Pointer,
                pDepthStencilState = _depthStencil.Pointer,
                layout = PipelineLayout,
                renderPass = vulkanInstance.SwapchainResourcesDeprecated.RenderPass,
                subpass = 0
            };
            // Creates one pipeline with no cache; AssertSuccess reports any non-success result
            // with the given message.
            DVkHelpers.AssertSuccess(vkCreateGraphicsPipelines(vulkanInstance.Device, VkPipelineCache.Null, 1,
                &pipelineInfo, null, out GraphicsPipeline), "failed to create graphics pipeline!");
        }

        /// <summary>
        /// Free managed resources that are only shared in this class instance.
        /// </summary>
        private void FreeSharedContent()
        {
            // The null-conditional calls let cleanup run even for holders that were never set up.
            _viewport?.Dispose();
            _scissorRectangle?.Dispose();
            _colorBlendAttachment?.Dispose();
            _viewportState?.Dispose();
            _multisampling?.Dispose();
            _colorBlending?.Dispose();
            _depthStencil?.Dispose();
            _rasterizer?.Dispose();
        }

        /// <summary>
        /// Lets a DVkPipeline be passed directly where a VkPipeline handle is expected.
        /// </summary>
        public static implicit operator VkPipeline(DVkPipeline pipeline)
        {
            return pipeline.GraphicsPipeline;
        }

        /// <summary>
        /// Lets a DVkPipeline be passed as a layout, for example to DVkTextureManager.BindTexture.
        /// </summary>
        public static implicit operator VkPipelineLayout(DVkPipeline pipeline)
        {
            return pipeline.PipelineLayout;
        }

        public void Dispose()
        {
            // A second call returns here, so the Vulkan handles are destroyed only once.
            if (IsDisposed) return;
            IsDisposed = true;
            FreeSharedContent();
            // IntPtr.Zero means no custom allocation callbacks, which matches the null passed when
            // the handles were created.
            vkDestroyPipeline(_instance.Device, GraphicsPipeline, IntPtr.Zero);
            vkDestroyPipelineLayout(_instance.Device, PipelineLayout, IntPtr.Zero);
        }
    }
}
