/*
 * Builds and owns one Vulkan graphics pipeline for a single mesh kind. It loads a vertex and
 * fragment SPIR-V pair named after the shader string, and the mesh type picks the vertex layout,
 * descriptor set layouts and topology. The constructor calls SetupPipeline, which first runs
 * SetupProgramVariables to release and rebuild the native lists and layout handles, then builds
 * create-info structs that point into those lists and hands them to DVkPipeline. SetupPipeline can
 * be called again, and it disposes the previous pipeline first. Use records binds into a command
 * buffer, and Dispose releases the pipeline, lists and layouts.
 */
using System;
using Vulkan;
using Common.Droid.VKRenderer.DVkCore;
using static Vulkan.VulkanNative;
using static Common.Droid.VKRenderer.DVkCore.DVkHelpers;
using BimServer.Rendering.DC2;

namespace Common.Droid.VKRenderer
{
    public class DVkProgram: IDisposable
    {
        /// <summary>
        /// Replaced on every SetupPipeline call; the renderer reads it to push constants and bind
        /// extra descriptor sets against its layout.
        /// </summary>
        public DVkPipeline Pipeline;

        private FixedUtf8String _entryPoint;
        /// <summary>
        /// Held as native lists in fields, not locals, because vertexInputInfo and
        /// _pipelineLayoutInfo carry raw pointers into their data while DVkPipeline is built.
        /// </summary>
        private NativeList<VkVertexInputBindingDescription> _vertexDescriptions;
        private NativeList<VkVertexInputAttributeDescription> _attributeDescriptions;
        /// <summary>
        /// Its pSetLayouts points into _descriptorSetLayouts' native data.
        /// </summary>
        private VkPipelineLayoutCreateInfo _pipelineLayoutInfo;
        private NativeList<VkDescriptorSetLayout> _descriptorSetLayouts;

        private readonly DVkInstance _instance;
        private readonly DC2MeshType _meshType;
        private readonly string _shader;

        public DVkProgram(DVkInstance instance, DC2MeshType meshType, string shader)
        {
            _instance = instance;
            _meshType = meshType;
            _shader = shader;
            
            SetupPipeline();
        }

        public unsafe void SetupPipeline()
        {
	        SetupProgramVariables(_instance, _meshType);


            // The file names append a stage suffix to the base name, e.g. "Dc2LineShader" gives
            // "Dc2LineShader.vert.spv"; both modules are destroyed at the end of this method,
            // after the pipeline exists.
            var vertShaderModule = CreateShader(_instance.Device, _shader + ".vert.spv");
            var fragShaderModule = CreateShader(_instance.Device, _shader + ".frag.spv");

            var shaderStages = new NativeList<VkPipelineShaderStageCreateInfo>
            {
                new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Vertex,
                    module = vertShaderModule,
                    pName = _entryPoint
                },
                new VkPipelineShaderStageCreateInfo
                {
                    sType = VkStructureType.PipelineShaderStageCreateInfo,
                    stage = VkShaderStageFlags.Fragment,
                    module = fragShaderModule,
                    pName = _entryPoint
                },
            };
	        
	        
	        // The counts and pointers come from the lists SetupProgramVariables just built for the
	        // current mesh type.
	        var vertexInputInfo = new VkPipelineVertexInputStateCreateInfo
	        {
		        sType = VkStructureType.PipelineVertexInputStateCreateInfo,
		        vertexBindingDescriptionCount = _vertexDescriptions.Count,
		        vertexAttributeDescriptionCount = _attributeDescriptions.Count,
		        pVertexBindingDescriptions = (VkVertexInputBindingDescription*) _vertexDescriptions.Data.ToPointer(),
		        pVertexAttributeDescriptions = (VkVertexInputAttributeDescription*) _attributeDescriptions.Data.ToPointer()
	        };

	        var inputAssemblyInfo = new VkPipelineInputAssemblyStateCreateInfo
	        {
		        sType = VkStructureType.PipelineInputAssemblyStateCreateInfo,
		        topology = _meshType == DC2MeshType.Lines ? VkPrimitiveTopology.LineList : VkPrimitiveTopology.TriangleList,
		        primitiveRestartEnable = false
	        };

	        
	        //Push Constants for MVP Matrix
	        var vkPushConstantRanges = new NativeList<VkPushConstantRange>
	        {
		        new VkPushConstantRange
		        {
			        // A single vertex-stage range covering the whole DC2PushConstant from offset
			        // 0, which is what DrawMesh in the renderer pushes.
			        offset = 0,
			        size = DC2PushConstant.Size,
			        stageFlags = VkShaderStageFlags.Vertex
		        }
	        };
	        
	        _pipelineLayoutInfo = new VkPipelineLayoutCreateInfo
	        {
		        sType = VkStructureType.PipelineLayoutCreateInfo,
		        pushConstantRangeCount = vkPushConstantRanges.Count,
		        pPushConstantRanges = (VkPushConstantRange*) vkPushConstantRanges.Data.ToPointer(),
		        setLayoutCount = _descriptorSetLayouts.Count,
		        pSetLayouts = (VkDescriptorSetLayout*) _descriptorSetLayouts.Data.ToPointer()
	        };
	        
	        

	        // Disposes the pipeline from an earlier call so a rebuild replaces it.
	        Pipeline?.Dispose();
	        // The colour blend is standard alpha blending (src times srcAlpha plus dst times one
	        // minus srcAlpha), and the alpha channel takes the source alpha as is. LessOrEqual
	        // lets a later draw at equal depth still pass.
	        Pipeline = new DVkPipeline(_instance, _pipelineLayoutInfo, shaderStages, vertexInputInfo, inputAssemblyInfo, 
		        new VkPipelineColorBlendAttachmentState
		        {
			        colorWriteMask = VkColorComponentFlags.A | VkColorComponentFlags.B | VkColorComponentFlags.G | VkColorComponentFlags.R,
			        blendEnable = true,
			        srcColorBlendFactor = VkBlendFactor.SrcAlpha,
			        dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
			        colorBlendOp = VkBlendOp.Add,
			        srcAlphaBlendFactor = VkBlendFactor.One,
			        dstAlphaBlendFactor = VkBlendFactor.Zero,
			        alphaBlendOp = VkBlendOp.Add
		        },
		        new VkPipelineDepthStencilStateCreateInfo
		        {
			        sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
			        depthTestEnable = true,
			        depthWriteEnable = true,
			        depthCompareOp = VkCompareOp.LessOrEqual,
			        depthBoundsTestEnable = false,
			        minDepthBounds = 0,
			        maxDepthBounds = 1,
			        stencilTestEnable = false
		        }
	        );

	        // The shader modules and the push-constant list are only needed during pipeline
	        // creation, so they are released here.
	        shaderStages.Dispose();
	        vkPushConstantRanges.Dispose();
	        vkDestroyShaderModule(_instance.Device, fragShaderModule, null);
	        vkDestroyShaderModule(_instance.Device, vertShaderModule, null);
        }

        /// <summary>
        /// First tears down whatever a previous call built: each descriptor set layout handle is
        /// destroyed on the device before the list holding them is disposed, then fresh values are
        /// created.
        /// </summary>
        private void SetupProgramVariables(DVkInstance instance, DC2MeshType meshType)
        {
	        _entryPoint?.Dispose();
	        _vertexDescriptions?.Dispose();
	        _attributeDescriptions?.Dispose();
	        
	        if(_descriptorSetLayouts!= null)
		        foreach (var descriptorSetLayout in _descriptorSetLayouts)
		        {
			        vkDestroyDescriptorSetLayout(_instance.Device, descriptorSetLayout, IntPtr.Zero);
		        }
	        _descriptorSetLayouts?.Dispose();

	        _entryPoint = "main";
	        
	        // Every type starts with the GPUTables layout as set 0. Faces appends a texture-table
	        // layout as set 1, matching the set-1 bind in the renderer. Textures destroys set 0
	        // and puts the TexturedMesh layout in its place, so it keeps one set. Lines and Glyphs
	        // keep only the GPUTables layout.
	        _descriptorSetLayouts = new NativeList<VkDescriptorSetLayout>(new []{ GPUTables.GetDescriptorSetLayout(instance) });
	        
	        switch (meshType)
	        {
		        case DC2MeshType.Lines:
			        _vertexDescriptions = new NativeList<VkVertexInputBindingDescription>(NonIndexedMesh.VertexBindingDescription);
			        _attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>(NonIndexedMesh.AttributeDescriptions);
			        break;
		        case DC2MeshType.Faces:

			        _vertexDescriptions = new NativeList<VkVertexInputBindingDescription>(IndexedMeshWithVertexBufferTableExpanded.VertexBindingDescription);
			        _attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>(IndexedMeshWithVertexBufferTableExpanded.AttributeDescriptions);
			        _descriptorSetLayouts.Add(IndexedMeshWithVertexBufferTableExpanded.CreateDescriptorSetLayoutForTexture(instance));
			        break;
		        case DC2MeshType.Glyphs:
			        _vertexDescriptions = new NativeList<VkVertexInputBindingDescription>(IndexedInstancedMesh.VertexBindingDescription);
			        _attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>(IndexedInstancedMesh.AttributeDescriptions);
			        break;
		        case DC2MeshType.Textures:
			        _vertexDescriptions = new NativeList<VkVertexInputBindingDescription>(TexturedMesh.VertexBindingDescription);
			        _attributeDescriptions = new NativeList<VkVertexInputAttributeDescription>(TexturedMesh.AttributeDescriptions);
			        vkDestroyDescriptorSetLayout(_instance.Device, _descriptorSetLayouts[0], IntPtr.Zero);
			        _descriptorSetLayouts.RemoveAt(0);
			        _descriptorSetLayouts.Add(TexturedMesh.CreateDescriptorSetLayoutForTexture(instance));
			        break;
		        default:
			        throw new ArgumentOutOfRangeException(nameof(meshType), meshType, null);
	        }
        }

        /// <summary>
        /// Binds the pipeline. When bindColors is true it also binds the table's first descriptor
        /// set as set 0, and the table must then be a GPUTables or the cast throws. The texture
        /// program passes false because its set 0 is bound by the texture manager.
        /// </summary>
        public void Use(VkCommandBuffer cmdBuffer, IDC2GPU table, bool bindColors = true)
        {
	        vkCmdBindPipeline(cmdBuffer, VkPipelineBindPoint.Graphics, Pipeline);

	        if (bindColors)
		        vkCmdBindDescriptorSets(cmdBuffer, VkPipelineBindPoint.Graphics, Pipeline, 0, 1, ref ((GPUTables) table).DescriptorInfo.Sets[0], 0, IntPtr.Zero);
        }


	    public void Dispose()
	    {
		    Pipeline?.Dispose();
		    _entryPoint?.Dispose();
		    _vertexDescriptions?.Dispose();
		    _attributeDescriptions?.Dispose();
		    // When the field is null it loops over an empty list instead.
		    foreach (var descriptorSetLayout in _descriptorSetLayouts ?? new NativeList<VkDescriptorSetLayout>())
		    {
			    vkDestroyDescriptorSetLayout(_instance.Device, descriptorSetLayout, IntPtr.Zero);
		    }
		    _descriptorSetLayouts?.Dispose();
	    }
    }
}
