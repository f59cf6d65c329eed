/*
 * Records draws for a batch of textured quads into a caller's command buffer using one
 * alpha-blended pipeline. The constructor configures a DVkQuadProgram with the QuadShader shaders,
 * a triangle list, blending and an optional read-only depth test. RecreatePipeline rebuilds that
 * program and Dispose releases it. For each quad, Render pushes a rotation matrix plus the quad's
 * corner positions and UV corners as push constants, binds the quad's texture and issues a
 * six-vertex draw.
 */
using System.Numerics;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer
{
    public class QuadRenderer : DVkRenderer
    {
        private readonly DVkQuadProgram
            _spotProgram;

        public QuadRenderer(DVkInstance instance, bool enableDepthTesting) : base(instance)
        {
            DVkInstance instance1 = instance;
            var shaderName = "QuadShader";
            var primitiveTopology = VkPrimitiveTopology.TriangleList;
            // Colour is blended by source alpha, and alpha takes the source value. For example,
            // with a source alpha of 0.25 the resulting colour is 0.25 × source + 0.75 ×
            // destination.
            var blend = new VkPipelineColorBlendAttachmentState?(new VkPipelineColorBlendAttachmentState
            {
                colorWriteMask = VkColorComponentFlags.R | VkColorComponentFlags.G | VkColorComponentFlags.B |
                                 VkColorComponentFlags.A,
                blendEnable = true,
                srcColorBlendFactor = VkBlendFactor.SrcAlpha,
                dstColorBlendFactor = VkBlendFactor.OneMinusSrcAlpha,
                colorBlendOp = VkBlendOp.Add,
                srcAlphaBlendFactor = VkBlendFactor.One,
                dstAlphaBlendFactor = VkBlendFactor.Zero,
                alphaBlendOp = VkBlendOp.Add
            });
            // Depth is compared with LessOrEqual only when enableDepthTesting is set, and it is
            // never written, so quads do not hide later quads through the depth buffer.
            this._spotProgram = new DVkQuadProgram(
                instance1,
                shaderName,
                primitiveTopology,
                blend: blend,
                depth: new VkPipelineDepthStencilStateCreateInfo?(new VkPipelineDepthStencilStateCreateInfo
                {
                    sType = VkStructureType.PipelineDepthStencilStateCreateInfo,
                    depthTestEnable = enableDepthTesting,
                    depthWriteEnable = false,
                    depthCompareOp = VkCompareOp.LessOrEqual,
                    depthBoundsTestEnable = false,
                    minDepthBounds = 0.0f,
                    maxDepthBounds = 1f,
                    stencilTestEnable = false
                })
            );
        }

        public override void Dispose()
        {
            _spotProgram?.Dispose();
        }

        public override void RecreatePipeline()
        {
            _spotProgram?.SetupPipeline();
        }


        public void Render(Common.DependencyServices.TexturedQuad[] quads, VkCommandBuffer cmdBuffer)
        {
            // Nothing is recorded until a swapchain exists.
            if (VulkanSwapchain == null) return;

            RenderNoShader(quads, _spotProgram, false, cmdBuffer);
        }

        internal unsafe void RenderNoShader(Common.DependencyServices.TexturedQuad[] texturedQuads,
            DVkQuadProgram currentProgram, bool pointSampled, VkCommandBuffer cmdBuffer)
        {
            // The pipeline is bound once for the whole batch; push constants, texture binding and
            // the draw are then recorded per quad.
            vkCmdBindPipeline(cmdBuffer, VkPipelineBindPoint.Graphics, (VkPipeline) currentProgram.Pipeline);

            foreach (var quad in texturedQuads)
            {
                // The swapchain's PreRotation is applied as an angle in radians around Z and is
                // the same for every quad.
                var rotationMatrix = Matrix4x4.CreateRotationZ(VulkanInstance.Swapchain.PreRotation);

                var pc = new QuadVertPushConstant
                {
                    MVP = rotationMatrix,
                    Positions = new Vector4(quad.x1, quad.y1, quad.x2, quad.y2),
                    UvCoords = new Vector4(quad.u1, quad.v1, quad.u2, quad.v2)
                };

                // Offset 0, the size and the Vertex stage match the range declared in
                // DVkQuadProgram; the pipeline wrapper is cast to its layout here.
                vkCmdPushConstants(cmdBuffer, (VkPipelineLayout) currentProgram.Pipeline,
                    VkShaderStageFlags.Vertex, 0, QuadVertPushConstant.Size, (void*) &pc);

                // The quad's texture has to be a VkTexture, because its Source is bound through
                // the texture manager against the same layout.
                var vkTexture = quad.texture as VkTexture;

                VulkanInstance.TextureManager.BindTexture(vkTexture.Source, cmdBuffer,
                    (VkPipelineLayout) currentProgram.Pipeline);

                // Six vertices and one instance with no vertex buffer make two triangles of the
                // triangle list, and the vertex shader has to derive their corners from the pushed
                // rectangle.
                vkCmdDraw(cmdBuffer, 6, 1, 0, 0);
            }
        }
    }
}
