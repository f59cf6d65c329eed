/*
 * Builds and owns the Vulkan graphics pipeline that draws colored meshes, choosing one of three
 * layouts by shader name. The constructor calls SetupPipelineForLine for "LineShader",
 * SetupPipelineForColoredCircle for "CircleShader", and SetupPipeline for any other name. Each
 * setup method first disposes the current pipeline and loads the named .vert.spv and .frag.spv
 * modules. It then builds vertex-input, input-assembly and push-constant descriptions in native
 * lists, hands them to CreatePipeline, and frees the temporaries afterwards. The line and circle
 * layouts take no vertex input and read points through a vertex-stage storage buffer, which
 * matches the Lines and Circles mesh classes.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    internal class DVkColoredMeshProgram : IDisposable
    {
        private readonly DVkCore.DVkInstance _instance;
        /// <summary>
        /// Replaced on each setup call. Dispose waits for the device queues to go idle before
        /// releasing it.
        /// </summary>
        public DVkPipeline Pipeline;
        public VkPrimitiveTopology Topology;
        public string Shader;
        /// <summary>
        /// Byte sizes of the vertex and fragment push-constant ranges; the fragment range begins
        /// right after the vertex range.
        /// </summary>
        public uint SizePushVertexStage { get; private set; }
        public uint SizePushFragmentStage { get; private set; }
        /// <summary>
        /// Kept as a field, but its pointers refer to native lists that the setup methods free
        /// after CreatePipeline returns.
        /// </summary>
        private VkPipelineLayoutCreateInfo _pipelineLayoutInfo;
        /// <summary>
        /// Optional blend and depth-stencil states, passed unchanged to every pipeline this object
        /// builds.
        /// </summary>
        private readonly VkPipelineColorBlendAttachmentState? _blendAttachment;
        private readonly VkPipelineDepthStencilStateCreateInfo? _depthStencil;

        internal DVkColoredMeshProgram(DVkCore.DVkInstance instance, string shader, VkPrimitiveTopology topology, VkPipelineColorBlendAttachmentState? blend = null, VkPipelineDepthStencilStateCreateInfo? depth = null, bool includeFragmentShader = true)
        {
            _instance = instance;
            Topology = topology;
            Shader = shader;
            this._blendAttachment = blend;
            this._depthStencil = depth;

            // Names are matched exactly. Any other name, including PolygonShader and
            // MeasureShader, goes through SetupPipeline.
            if (shader == "LineShader")
            {
                SetupPipelineForLine(includeFragmentShader);
                return;
            }
            
            if (shader == "CircleShader")
            {
                SetupPipelineForColoredCircle(includeFragmentShader);
                return;
            }
            SetupPipeline(includeFragmentShader);
        }

        public unsafe void SetupPipeline(bool includeFragmentShader = true)
        {
            // Releases the current pipeline first, so that this method can be called again to
            // rebuild.
            Dispose();
            // Native UTF-8 entry-point name whose pointer goes into each shader stage, so it must
            // live until the pipeline is created.
            DVkCore.FixedUtf8String entryPoint = "main";

            // Binding 0 supplies one 12-byte Vector3 per vertex, read at location 0 as three
            // 32-bit floats.
            NativeList<VkVertexInputBindingDescription> vertexDescriptions = new NativeList<VkVertexInputBindingDescription>
            {
                new VkVertexInputBindingDescription
                {
                    binding = 0,
                    inputRate = VkVertexInputRate.Vertex,
                    stride = (uint)sizeof(Vector3)
                }
            };
            NativeList<VkVertexInputAttributeDescription> attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>
            {
                new VkVertexInputAttributeDescription
                {
                    format = VkFormat.R32G32B32Sfloat,
                    binding = 0,
                    location = 0,
                    offset = 0
                }
            };
            NativeList<VkDescriptorSetLayout> setLayouts = null;
            // Every shader except PolygonShader gets a second per-vertex stream of 16-byte Vector4
            // values at location 1. It also gets one descriptor set layout holding a combined
            // image sampler for the fragment stage.
            if (Shader != "PolygonShader")
            {
                vertexDescriptions.Add(new VkVertexInputBindingDescription
                {
                    binding = 1,
                    inputRate = VkVertexInputRate.Vertex,
                    stride = (uint)sizeof(Vector4)
                });
                attributeDescriptions.Add(new VkVertexInputAttributeDescription
                {
                    format = VkFormat.R32G32B32A32Sfloat,
                    binding = 1,
                    location = 1,
                    offset = 0
                });

                setLayouts = new NativeList<VkDescriptorSetLayout>(new[] {
                DVkCore.DVkHelpers.CreateDescriptorSetLayout(_instance.Device, VkDescriptorType.CombinedImageSampler, 1, VkShaderStageFlags.Fragment)
                });
            }

            var (shaderStages, vertShader, fragShader) = CreateShaderStages(_instance.Device, Shader, entryPoint, includeFragmentShader);

            // The create-info points into the native lists, so they are disposed only after the
            // pipeline is built.
            VkPipelineVertexInputStateCreateInfo inputCreateInfo = CreateVertexInputCreateInfo(vertexDescriptions, attributeDescriptions);

            VkPipelineInputAssemblyStateCreateInfo inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
            {
                sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
                topology = Topology,
                primitiveRestartEnable = false
            };

            // PolygonShader and MeasureShader use a 48-byte vertex range, and other shaders use
            // ColoredMeshPushConstantVert.Size. The fragment size is
            // ColoredMeshPushConstantFrag.Size for triangle lists and 16 bytes for any other
            // topology.
            SizePushVertexStage = Shader == "PolygonShader" || Shader == "MeasureShader" ? 48u : (uint)ColoredMeshPushConstantVert.Size;
            SizePushFragmentStage = (Topology == VkPrimitiveTopology.TriangleList) ? 
                (uint)ColoredMeshPushConstantFrag.Size 
                : 16u;

            NativeList<VkPushConstantRange> pushConstants = CreatePushConstantRange();
            
            CreatePipeline(pushConstants, shaderStages, inputCreateInfo, inputAssembly, setLayouts);

            entryPoint.Dispose();

            shaderStages.Dispose();
            pushConstants.Dispose();
            vertexDescriptions.Dispose();
            attributeDescriptions.Dispose();
            
            // The fragment module is created and destroyed even when includeFragmentShader leaves
            // it out of the stage list.
            VulkanNative.vkDestroyShaderModule(_instance.Device, fragShader, null);
            VulkanNative.vkDestroyShaderModule(_instance.Device, vertShader, null);

            // setLayouts is null for PolygonShader, and in that case the pipeline layout has no
            // descriptor sets.
            if (setLayouts != null)
            {
                foreach (var setLayout in setLayouts)
                {
                    VulkanNative.vkDestroyDescriptorSetLayout(_instance.Device, setLayout, IntPtr.Zero);
                }
            }
            setLayouts?.Dispose();
        }

        public unsafe void SetupPipelineForLine(bool includeFragmentShader = true)
        {
            Dispose();
            DVkCore.FixedUtf8String entryPoint = "main";

            // One storage buffer at binding 0 for the vertex stage, matching the descriptor that
            // Lines writes.
            NativeList<VkDescriptorSetLayout> setLayouts = new NativeList<VkDescriptorSetLayout>(new[] { DVkCore.DVkHelpers.CreateDescriptorSetLayout(_instance.Device, VkDescriptorType.StorageBuffer, 1, VkShaderStageFlags.Vertex) });

            var (shaderStages, vertShader, fragShader) = CreateShaderStages(_instance.Device, Shader, entryPoint, includeFragmentShader);

            // Empty lists give a vertex input state with no bindings, so the shader gets point
            // data only from the storage buffer.
            NativeList<VkVertexInputBindingDescription> vertexDescriptions = new NativeList<VkVertexInputBindingDescription>();
            NativeList<VkVertexInputAttributeDescription> attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>();

            VkPipelineVertexInputStateCreateInfo inputCreateInfo = CreateVertexInputCreateInfo(vertexDescriptions, attributeDescriptions);

            // Triangle strip with primitive restart enabled, so each uint.MaxValue entry in the
            // Lines index buffer starts a new strip.
            VkPipelineInputAssemblyStateCreateInfo inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
            {
                sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
                topology = VkPrimitiveTopology.TriangleStrip,
                primitiveRestartEnable = true
            };

            // Fixed 64-byte vertex and 16-byte fragment ranges. With the fragment range at offset
            // 64, the block spans 80 bytes.
            SizePushVertexStage = 64u;
            SizePushFragmentStage = 16u;

            NativeList<VkPushConstantRange> pushConstants = CreatePushConstantRange();

            CreatePipeline(pushConstants, shaderStages, inputCreateInfo, inputAssembly, setLayouts);

            entryPoint.Dispose();

            shaderStages.Dispose();
            pushConstants.Dispose();
            vertexDescriptions.Dispose();
            attributeDescriptions.Dispose();

            VulkanNative.vkDestroyShaderModule(_instance.Device, fragShader, null);
            VulkanNative.vkDestroyShaderModule(_instance.Device, vertShader, null);

            foreach (var setLayout in setLayouts)
            {
                VulkanNative.vkDestroyDescriptorSetLayout(_instance.Device, setLayout, IntPtr.Zero);
            }

            setLayouts.Dispose();
        }

        public unsafe void SetupPipelineForColoredCircle(bool includeFragmentShader = true)
        {
            Dispose();
            DVkCore.FixedUtf8String entryPoint = "main";

            // The same storage-buffer layout as the line pipeline, matching the descriptor that
            // Circles writes.
            NativeList<VkDescriptorSetLayout> setLayouts = new NativeList<VkDescriptorSetLayout>(new[] { DVkCore.DVkHelpers.CreateDescriptorSetLayout(_instance.Device, VkDescriptorType.StorageBuffer, 1, VkShaderStageFlags.Vertex) });

            var (shaderStages, vertShader, fragShader) = CreateShaderStages(_instance.Device, Shader, entryPoint, includeFragmentShader);

            NativeList<VkVertexInputBindingDescription> vertexDescriptions = new NativeList<VkVertexInputBindingDescription>();
            NativeList<VkVertexInputAttributeDescription> attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>();

            VkPipelineVertexInputStateCreateInfo inputCreateInfo = CreateVertexInputCreateInfo(vertexDescriptions, attributeDescriptions);

            // A plain triangle list with no restart: Circles draws six vertices per point, which
            // form two triangles.
            VkPipelineInputAssemblyStateCreateInfo inputAssembly = new VkPipelineInputAssemblyStateCreateInfo
            {
                sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
                topology = VkPrimitiveTopology.TriangleList,
                primitiveRestartEnable = false
            };

            // A 64-byte vertex range plus a 32-byte fragment range at offset 64, 96 bytes in
            // total.
            SizePushVertexStage = 64u;
            SizePushFragmentStage = 32u;

            NativeList<VkPushConstantRange> pushConstants = CreatePushConstantRange();

            CreatePipeline(pushConstants, shaderStages, inputCreateInfo, inputAssembly, setLayouts);

            entryPoint.Dispose();

            shaderStages.Dispose();
            pushConstants.Dispose();
            vertexDescriptions.Dispose();
            attributeDescriptions.Dispose();

            VulkanNative.vkDestroyShaderModule(_instance.Device, fragShader, null);
            VulkanNative.vkDestroyShaderModule(_instance.Device, vertShader, null);

            foreach (var setLayout in setLayouts)
            {
                VulkanNative.vkDestroyDescriptorSetLayout(_instance.Device, setLayout, IntPtr.Zero);
            }

            setLayouts.Dispose();
        }

        /// <summary>
        /// Turns empty lists into null pointers with zero counts. The line and circle pipelines use
        /// this to declare that they have no vertex input.
        /// </summary>
        private unsafe VkPipelineVertexInputStateCreateInfo CreateVertexInputCreateInfo(NativeList<VkVertexInputBindingDescription> vertexDescriptions, NativeList<VkVertexInputAttributeDescription> attributeDescriptions)
        {
            VkPipelineVertexInputStateCreateInfo inputCreateInfo = new VkPipelineVertexInputStateCreateInfo
            {
                sType = VkStructureType.PipelineVertexInputStateCreateInfo,
                vertexBindingDescriptionCount = vertexDescriptions.Count,
                vertexAttributeDescriptionCount = attributeDescriptions.Count,
                pVertexBindingDescriptions = (VkVertexInputBindingDescription*)
                    (vertexDescriptions.Count == 0 ? null : vertexDescriptions.Data.ToPointer()),
                pVertexAttributeDescriptions = (VkVertexInputAttributeDescription*)(attributeDescriptions.Count == 0
                    ? null
                    : attributeDescriptions.Data.ToPointer())
            };

            return inputCreateInfo;
        }

        /// <summary>
        /// Assembles the layout info from the push-constant ranges and the optional set layouts. It
        /// then replaces Pipeline with a new DVkPipeline built from all the given states.
        /// </summary>
        private unsafe void CreatePipeline(
            NativeList<VkPushConstantRange> pushConstants,
            NativeList<VkPipelineShaderStageCreateInfo> shaderStages,
            VkPipelineVertexInputStateCreateInfo vertexInput,
            VkPipelineInputAssemblyStateCreateInfo inputAssembly,
            NativeList<VkDescriptorSetLayout> descriptorSetLayouts)
        {
            _pipelineLayoutInfo = new VkPipelineLayoutCreateInfo
            {
                sType = VkStructureType.PipelineLayoutCreateInfo,
                pushConstantRangeCount = pushConstants.Count,
                pPushConstantRanges = (VkPushConstantRange*)pushConstants.Data.ToPointer()
            };

            // With no set layouts, setLayoutCount stays at zero from the default-initialized
            // struct.
            if (descriptorSetLayouts != null)
            {
                _pipelineLayoutInfo.setLayoutCount = descriptorSetLayouts.Count;
                _pipelineLayoutInfo.pSetLayouts = (VkDescriptorSetLayout*)descriptorSetLayouts.Data.ToPointer();
            }

            Pipeline?.Dispose();
            Pipeline = new DVkPipeline(_instance, _pipelineLayoutInfo, shaderStages, vertexInput, inputAssembly, _blendAttachment, _depthStencil);
        }

        /// <summary>
        /// Loads both modules from files named shader + ".vert.spv" and shader + ".frag.spv". It
        /// returns them so the caller can destroy them once the pipeline exists.
        /// </summary>
        private unsafe (NativeList<VkPipelineShaderStageCreateInfo>, VkShaderModule, VkShaderModule) CreateShaderStages(VkDevice device, string shader, DVkCore.FixedUtf8String entryPoint, bool includeFragmentShader)
        {
            VkShaderModule vertShader = DVkCore.DVkHelpers.CreateShader(_instance.Device, shader + ".vert.spv");
            VkShaderModule fragShader = DVkCore.DVkHelpers.CreateShader(_instance.Device, shader + ".frag.spv");

            NativeList<VkPipelineShaderStageCreateInfo> shaders = new NativeList<VkPipelineShaderStageCreateInfo> {
                new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Vertex,
                    module = vertShader,
                    pName = entryPoint
                }
            };
            
            // Without the fragment stage, the list holds only the vertex stage.
            if (includeFragmentShader)
            {
                shaders.Add(new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Fragment,
                    module = fragShader,
                    pName = entryPoint
                });
            }
            return (shaders, vertShader, fragShader);
        }

        /// <summary>
        /// SizePushVertexStage and SizePushFragmentStage must already be set. The vertex range
        /// starts at offset 0 and the fragment range at SizePushVertexStage. Example: PolygonShader
        /// with a non-triangle-list topology gives a vertex range over bytes 0..47 and a fragment
        /// range over bytes 48..63.
        /// </summary>
        private NativeList<VkPushConstantRange> CreatePushConstantRange()
        {
            NativeList<VkPushConstantRange> pushConstants = new NativeList<VkPushConstantRange>
            {
                new VkPushConstantRange
                {
                    offset = 0,
                    size = SizePushVertexStage,
                    stageFlags = VkShaderStageFlags.Vertex
                },
                new VkPushConstantRange
                {
                    offset = SizePushVertexStage,
                    size = SizePushFragmentStage,
                    stageFlags = VkShaderStageFlags.Fragment
                }
            };
            return pushConstants;
        }

        /// <summary>
        /// Calls the device's WaitForQueuesToIdle before releasing the pipeline. Every setup method
        /// calls this first, so each rebuild waits on the device.
        /// </summary>
        public void Dispose()
        {
            _instance.Device.WaitForQueuesToIdle();
            Pipeline?.Dispose();
        }
    }
}
