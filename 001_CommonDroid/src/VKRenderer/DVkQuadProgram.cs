/*
 * Builds and owns one Vulkan graphics pipeline for textured quads, together with the descriptor
 * set layout and entry-point string it refers to. The constructor records the shader base name,
 * topology and optional blend and depth state, then calls SetupPipeline. SetupPipeline tears down
 * whatever an earlier call created and rebuilds everything, so it can be called again whenever the
 * pipeline has to be recreated. Shader modules and temporary native lists live only while the
 * pipeline is being created. The descriptor set layouts, entry point and pipeline stay until
 * Dispose.
 */
using System;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer
{
    internal class DVkQuadProgram : IDisposable
    {
        private readonly DVkInstance _instance;
        public DVkPipeline Pipeline;
        public VkPrimitiveTopology Topology;
        public string ShaderName;


        /// <summary>
        /// Native UTF-8 copy of the shader entry name that both stage infos point at, so it is kept
        /// in a field and released in Dispose.
        /// </summary>
        private FixedUtf8String _entryPoint;
        private VkPipelineLayoutCreateInfo _pipelineLayoutInfo;
        private NativeList<VkDescriptorSetLayout> _descriptorSetLayouts;
        /// <summary>
        /// Both are fixed at construction and reused unchanged on every rebuild; null is passed
        /// straight through to DVkPipeline.
        /// </summary>
        private readonly VkPipelineColorBlendAttachmentState? _blendAttachment;
        private readonly VkPipelineDepthStencilStateCreateInfo? _depthStencil;

        internal DVkQuadProgram(DVkInstance instance,
            string shaderName,
            VkPrimitiveTopology topology,
            VkPipelineColorBlendAttachmentState? blend = null,
            VkPipelineDepthStencilStateCreateInfo? depth = null)
        {
            _instance = instance;
            Topology = topology;
            ShaderName = shaderName;
            _blendAttachment = blend;
            _depthStencil = depth;
            SetupPipeline();
        }

        public unsafe void SetupPipeline()
        {
            // Releases the previous pipeline, entry point and descriptor set layouts first. On the
            // first call from the constructor they are all still null, so the null checks in
            // Dispose make it a no-op.
            Dispose();
            _entryPoint = "main"; //they ALL use the same entrypoint

            //this are fixed ordered descriptors, see MaterialLayout
            _descriptorSetLayouts = new NativeList<VkDescriptorSetLayout>(new[]
            {
                DVkHelpers.CreateDescriptorSetLayout(_instance.Device, VkDescriptorType.CombinedImageSampler, 1, VkShaderStageFlags.Fragment),
            });

            // SPIR-V files are found from the base name: "QuadShader" becomes QuadShader.vert.spv
            // and QuadShader.frag.spv.
            var vertexShader = DVkHelpers.CreateShader(_instance.Device, ShaderName+".vert.spv");
            var fragmentShader = DVkHelpers.CreateShader(_instance.Device, ShaderName+".frag.spv");
            var shaderStageInfo = new NativeList<VkPipelineShaderStageCreateInfo>
            {
                new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Vertex,
                    module = vertexShader,
                    pName = _entryPoint
                },
                new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Fragment,
                    module = fragmentShader,
                    pName = _entryPoint
                }
            };

            // No vertex bindings or attributes are declared, so draws with this pipeline use no
            // vertex buffer.
            var vertexInfo = new VkPipelineVertexInputStateCreateInfo
            {
                sType = VkStructureType.PipelineVertexInputStateCreateInfo
            };

            var inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
            {
                sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
                topology = Topology,
                primitiveRestartEnable =false
            };

            // A single range, visible only to the vertex stage and sized to QuadVertPushConstant;
            // the renderer's vkCmdPushConstants call must use the same offset, size and stage
            // flags.
            var pushConstantsNative = new NativeList<VkPushConstantRange>
            {
                new VkPushConstantRange
                {
                    offset = 0, size = QuadVertPushConstant.Size, stageFlags = VkShaderStageFlags.Vertex
                }
            };
            _pipelineLayoutInfo = new VkPipelineLayoutCreateInfo
            {
                sType = VkStructureType.PipelineLayoutCreateInfo,
                pushConstantRangeCount = pushConstantsNative.Count,
                pPushConstantRanges = (VkPushConstantRange*) pushConstantsNative.Data.ToPointer()
            };

            if (_descriptorSetLayouts != null)
            {
                _pipelineLayoutInfo.setLayoutCount = _descriptorSetLayouts.Count;
                _pipelineLayoutInfo.pSetLayouts = (VkDescriptorSetLayout*) _descriptorSetLayouts.Data.ToPointer();
            }


            Pipeline?.Dispose();

            Pipeline = new DVkPipeline(_instance, _pipelineLayoutInfo, shaderStageInfo, vertexInfo, inputAssembly,
                _blendAttachment, _depthStencil);

            // The shader modules and temporary lists are released only after the pipeline exists,
            // because pipeline creation reads them; a created pipeline no longer needs its shader
            // modules.
            shaderStageInfo.Dispose();
            pushConstantsNative.Dispose();
            vkDestroyShaderModule(_instance.Device, fragmentShader, null);
            vkDestroyShaderModule(_instance.Device, vertexShader, null);
        }

        /// <summary>
        /// The pipeline is released before the descriptor set layouts it was built against, and the
        /// layout handles are destroyed before the native list that holds them is freed.
        /// </summary>
        public void Dispose()
        {
            Pipeline?.Dispose();
            _entryPoint?.Dispose();
            if (_descriptorSetLayouts != null)
            {
                foreach (var item in _descriptorSetLayouts)
                    vkDestroyDescriptorSetLayout(_instance.Device, item, IntPtr.Zero);
            }

            _descriptorSetLayouts?.Dispose();
        }
    }
}
