/*
 * Records a draw of three vertices, one instance and no vertex buffer with a DVkFullScreenProgram.
 * Its blend state writes no color channels, and its depth compare is Always with writes enabled.
 * Render does nothing while VulkanSwapchain is null. RecreatePipeline rebuilds the program in
 * place.
 */
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer;

public class DVkFullScreenQuadRenderer : DVkRenderer
{
    private readonly DVkFullScreenProgram _program;

    public DVkFullScreenQuadRenderer(DVkInstance instance) : base(instance)
    {
        _program = new DVkFullScreenProgram(instance, "FullScreenQuadShader", VkPrimitiveTopology.TriangleList,
            new VkPipelineColorBlendAttachmentState
            {
                colorWriteMask = 0,
                blendEnable = false,
            }, new VkPipelineDepthStencilStateCreateInfo
            {
                sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
                depthTestEnable = true,
                depthWriteEnable = true,
                depthCompareOp = VkCompareOp.Always,
                depthBoundsTestEnable = false,
                minDepthBounds = 0.0f,
                maxDepthBounds = 1.0f,
                stencilTestEnable = false
            });
    }

    public void Render(VkCommandBuffer commandBuffer)
    {
        if (VulkanSwapchain == null)
        {
            return;
        }

        vkCmdBindPipeline(commandBuffer, VkPipelineBindPoint.Graphics, _program.Pipeline);
        // Three vertices make one triangle, and their positions must come from the vertex shader
        // alone.
        vkCmdDraw(commandBuffer, 3, 1, 0, 0);
    }

    public override void RecreatePipeline()
    {
        // The null check guards calls made before the constructor has assigned _program.
        _program?.SetupPipeline();
    }

    public override void Dispose()
    {
        _program?.Dispose();
    }
}
