/*
 * Collects logical render passes, turns them into scheduled Vulkan render passes whenever their
 * combined hash changes, and records one command buffer per frame that runs every scheduled pass
 * and its subpasses. Callers add or remove passes, optionally promote an image to be the swapchain
 * target, then call Build. Build waits for the device to go idle, requests new passes from the
 * render pass manager, disposes attachment images the new passes no longer use, destroys the old
 * VkRenderPass handles and applies any pending swapchain promotion. Submit reads the scheduled
 * list, requests framebuffers and pipelines, submits on the graphics queue and ties command
 * buffers and framebuffers to the returned fence. Init must run before any member that touches the
 * device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;
using Common.Droid.VKRenderer.DVkCore;
using Common.Resources;
using Common.Utilities;
using Vulkan;
using Xamarin.Forms;

namespace Common.Droid.VKRenderer
{
    public class RenderGraph : IRenderGraph, IDisposable
    {
        private DVkInstance _dVkInstance;
        private RenderPassManager _renderPassManager;

        /// <summary>
        /// Output of the last Build, replaced as a whole each time; Submit records nothing while it
        /// is empty.
        /// </summary>
        private List<DVkRenderPass> _scheduledRenderPasses = new List<DVkRenderPass>();
        /// <summary>
        /// Logical passes supplied by callers; their hashes drive both rebuild detection and
        /// removal lookups.
        /// </summary>
        private readonly List<RenderPass> _renderPasses = new List<RenderPass>();

        private PhysicalImageResource _swapchainImageResource;
        /// <summary>
        /// Set by PromotePhysicalImageResourceToSwapchain and consumed, then cleared, by the next
        /// Build that gets past its hash check.
        /// </summary>
        private PhysicalImageResource _newSwapchainImageResource;

        public PhysicalImageResource SwapchainImageResource => _swapchainImageResource;

        /// <summary>
        /// Starts at 0, and GetHash also returns 0 for an empty list, so Build on an empty graph
        /// right after Init returns immediately.
        /// </summary>
        private ulong _currentBuildHash;

        public void Init(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
            _renderPassManager = new RenderPassManager(_dVkInstance);
            _currentBuildHash = 0;
        }

        /// <summary>
        /// Must run while _scheduledRenderPasses still holds the old passes. It first collects, for
        /// every attachment of the new passes, the image hash for each swapchain image index and
        /// each of two framebuffer slots; with 3 swapchain images that is 6 hashes per attachment.
        /// It then disposes the image of any old attachment whose matching hash is missing from
        /// that set.
        /// </summary>
        private void CleanupResources(List<DVkRenderPass> newScheduledRenderPasses)
        {
            _dVkInstance.TextureManager.DeregisterTexture(ResourceManager.Type.Texture.ToString());
            var doNotCleanup = newScheduledRenderPasses.SelectMany(renderPass =>
            {
                var list = new List<ulong>();
                foreach (var attachment in renderPass.Base.OrderedAttachments)
                {
                    for (uint frameInFlight = 0; frameInFlight < _dVkInstance.Swapchain.SwapchainImages.Length; frameInFlight++)
                    {
                        for (uint frameBuffer = 0; frameBuffer < 2; frameBuffer++)
                        {
                            list.Add(attachment.RenderPassAttachment.ImageResource.PhysicalImageResource.GetHash(frameInFlight, frameBuffer));
                        }
                    }
                }

                return list;
            }).ToHashSet();

            foreach (var attachment in _scheduledRenderPasses.SelectMany(renderPass => renderPass.Base.OrderedAttachments))
            {
                for (uint frameInFlight = 0; frameInFlight < _dVkInstance.Swapchain.SwapchainImages.Length; frameInFlight++)
                {
                    for (uint frameBuffer = 0; frameBuffer < 2; frameBuffer++)
                    {
                        if (!doNotCleanup.Contains(attachment.RenderPassAttachment.ImageResource.PhysicalImageResource.GetHash(frameInFlight, frameBuffer)))
                        {
                            _dVkInstance.Device.ImageManager.DisposeImage(attachment.RenderPassAttachment.ImageResource.PhysicalImageResource);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folds each pass's GetHash(0, 0) into one Hasher in list order.
        /// </summary>
        private ulong GetHash()
        {
            if (!_renderPasses.Any())
            {
                return 0;
            }

            Hasher hasher = new Hasher();
            _renderPasses.ForEach(x => hasher.Hash(x.GetHash(0, 0)));
            return hasher.Value;
        }

        public void Build()
        {
            var hash = GetHash();
            // A pending swapchain promotion is applied only further down, so it waits until the
            // pass hash actually changes.
            if (hash == _currentBuildHash)
                return;

            // Block until done
            _dVkInstance.Device.WaitForDeviceIdle();

            _currentBuildHash = hash;

            var newScheduledRenderPasses = _renderPassManager.RequestRenderPasses(_renderPasses);

            // Runs before the old list is replaced, because cleanup compares the old attachments
            // against the new ones.
            CleanupResources(newScheduledRenderPasses);

            // Cleanup already scheduled render passes, we do this when clearing this way, or when a new one is scheduled.
            _scheduledRenderPasses.ForEach(renderPass =>
                VulkanNative.vkDestroyRenderPass(_dVkInstance.Device, renderPass.VkRenderPass, IntPtr.Zero));

            _scheduledRenderPasses = newScheduledRenderPasses;

            if (_newSwapchainImageResource != null)
            {
                // We create the swapchain here, so we can get some sizing information and match the render target format
                _dVkInstance.Swapchain.CreateOrRecreateSwapchainFromImageResource(_newSwapchainImageResource);

                if (_swapchainImageResource != null)
                {
                    // Clearing the flag lets the old resource be promoted again later, since
                    // promotion returns early while IsSwapchain is set.
                    _swapchainImageResource.IsSwapchain = false;
                }

                _swapchainImageResource = _newSwapchainImageResource;
                _newSwapchainImageResource = null;
            }
        }

        /// <summary>
        /// Returns (null, null) without touching the device when nothing has been built; otherwise
        /// returns the queue's signal semaphores and the fence that marks completion of this
        /// frame's work.
        /// </summary>
        public unsafe (VkSemaphore[] signalSemaphores, DVkFence renderingCompleteFence) Submit(Rectangle viewport, uint frameInFlightIndex, uint swapchainImageIndex,
            VkSemaphore[] waitSemaphores,
            Drawing2DInfo contextObject)
        {
            if (!_scheduledRenderPasses.Any()) return (null, null);

            // Each frame in flight has its own pool, so the buffer is reset before recording to
            // reuse it.
            var commandPool = _dVkInstance.Device.CommandPoolManager.RequestCommandPool((int)frameInFlightIndex);
            var commandBuffer = commandPool.RequestCommandBuffer();

            DVkInstance.ValidateCommandBufferReset(VulkanNative.vkResetCommandBuffer(commandBuffer, 0), _dVkInstance);

            var commandBufferBeginInfo = new VkCommandBufferBeginInfo
            {
                sType = VkStructureType.CommandBufferBeginInfo,
                flags = (VkCommandBufferUsageFlags) 0,
                pInheritanceInfo = null
            };
            DVkHelpers.AssertSuccess(VulkanNative.vkBeginCommandBuffer(commandBuffer, ref commandBufferBeginInfo), "Failed to begin command buffer!");

            contextObject.FrameInFlightIndex = frameInFlightIndex;
            contextObject.SwapchainImageIndex = swapchainImageIndex;

            // Framebuffer hashes are gathered here and marked in use only after submission, once
            // the fence exists.
            List<ulong> framebuffersUsedInFlight = new List<ulong>();

            // Begin each render pass
            foreach (var renderPass in _scheduledRenderPasses)
            {
                var (framebufferHash, framebuffer) = _dVkInstance.Device.FramebufferManager.RequestFramebuffer(frameInFlightIndex, swapchainImageIndex, renderPass);
                framebuffersUsedInFlight.Add(framebufferHash);

                // Vulkan reads clear values by attachment index, so index 0 gets opaque white and
                // index 1 gets depth 1.0 with stencil 0.
                var clearValues = new[]
                {
                    new VkClearValue {color = new VkClearColorValue(1.0f, 1.0f, 1.0f, 1.0f) },
                    new VkClearValue { depthStencil = new VkClearDepthStencilValue(1.0f, 0) }
                };

                // Pinning keeps pClearValues valid while vkCmdBeginRenderPass reads it.
                fixed (VkClearValue* pClearValues = &clearValues[0])
                {
                    var renderPassBeginInfo = new VkRenderPassBeginInfo
                    {
                        sType = VkStructureType.RenderPassBeginInfo,
                        renderPass = renderPass.VkRenderPass,
                        framebuffer = framebuffer,
                        renderArea = new VkRect2D(new VkOffset2D(0, 0), _dVkInstance.Swapchain.SwapChainExtent),
                        clearValueCount = (uint) clearValues.Length,
                        pClearValues = pClearValues
                    };

                    VulkanNative.vkCmdBeginRenderPass(commandBuffer, &renderPassBeginInfo, VkSubpassContents.Inline);
                }

                // Walk through the subpasses
                for (var i = 0; i < renderPass.Base.Subpasses.Count; i++)
                {
                    var subpass = renderPass.Base.Subpasses[i];

                    // The subpass's PipelineInfo is changed in place before the pipeline request,
                    // so the lookup sees the caller's viewport and the current swapchain extent as
                    // scissor.
                    subpass.PipelineInfo.Viewport.width = (float) viewport.Width;
                    subpass.PipelineInfo.Viewport.height = (float) viewport.Height;
                    subpass.PipelineInfo.Viewport.x = (float) viewport.X;
                    subpass.PipelineInfo.Viewport.y = (float) viewport.Y;
                    subpass.PipelineInfo.ScissorRectangle.extent = _dVkInstance.Swapchain.SwapChainExtent;

                    // The pipeline is requested per render pass and subpass index i, alongside the
                    // color attachments.
                    var pipeline = _dVkInstance.Device.PipelineManager.RequestPipeline(subpass.PipelineInfo, subpass.ColorAttachments, renderPass.VkRenderPass, i);
                    var pipelineLayout = _dVkInstance.Device.PipelineManager.RequestPipelineLayout(subpass.PipelineInfo);

                    subpass.CommandBuffer(pipeline, pipelineLayout, commandBuffer, contextObject);

                    // vkCmdNextSubpass goes only between subpasses; three subpasses produce two
                    // calls.
                    if (i + 1 == renderPass.Base.Subpasses.Count)
                        break;

                    VulkanNative.vkCmdNextSubpass(commandBuffer, VkSubpassContents.Inline);
                }

                VulkanNative.vkCmdEndRenderPass(commandBuffer);
            }

            DVkHelpers.AssertSuccess(VulkanNative.vkEndCommandBuffer(commandBuffer), "Failed to end command buffer!");

            var commandBuffers = new[] {commandBuffer};

            // The submission waits on the caller's waitSemaphores.
            var (signalSemaphores, renderingCompleteFence) = _dVkInstance.Device.GraphicsQueue.Submit(commandBuffers, frameInFlightIndex, waitSemaphores);

            foreach (var buffer in commandBuffers)
            {
                // Buffers go back to their pool tied to the fence, so they are not reused while
                // the GPU still runs them.
                _dVkInstance.Device.CommandPoolManager.RequestCommandPool((int)frameInFlightIndex).ReturnCommandBuffer(buffer, renderingCompleteFence);
            }

            foreach (var frameBuffers in framebuffersUsedInFlight)
            {
                _dVkInstance.Device.FramebufferManager.MarkInUseFramebuffer(frameBuffers, renderingCompleteFence);
            }

            // Pruning comes after this frame's framebuffers are marked, so they stay tied to the
            // new fence.
            _dVkInstance.Device.FramebufferManager.Prune();

            return (signalSemaphores, renderingCompleteFence);
        }

        /// <summary>
        /// Switches the resource to swapchain-relative sizing with width and height 1.0. It only
        /// takes effect at the next Build whose pass hash differs from the last one.
        /// </summary>
        public void PromotePhysicalImageResourceToSwapchain(PhysicalImageResource physicalImageResource)
        {
            if (physicalImageResource.IsSwapchain)
                return;
            physicalImageResource.AttachmentSizeType = AttachmentSizeType.SwapchainRelative;
            physicalImageResource.Width = 1.0f;
            physicalImageResource.Height = 1.0f;
            physicalImageResource.IsSwapchain = true;

            _newSwapchainImageResource = physicalImageResource;
        }

        public void AddRenderPass(RenderPass renderPass)
        {
            _renderPasses.Add(renderPass);
        }

        public void RemoveRenderPass(RenderPass renderPass)
        {
            // Matches by GetHash(0, 0) and removes the first match only. Graph dependencies are
            // reset on the argument even when no match is found.
            var index = _renderPasses.FindIndex(x => x.GetHash(0, 0) == renderPass.GetHash(0, 0));
            renderPass.ResetGraphDependencies();
            if (index >= 0)
                _renderPasses.RemoveAt(index);
        }

        public bool Exists(RenderPass renderPass)
        {
            return _renderPasses.Any(x => x.GetHash(0, 0) == renderPass.GetHash(0, 0));
        }

        public void Clear()
        {
            // Only the logical list is emptied; scheduled passes and their images stay until a
            // Build sees the hash fall to 0.
            _renderPasses.Clear();
        }

        public bool Any()
        {
            return _renderPasses.Any();
        }

        public void Dispose()
        {
            // Cleanup
            _scheduledRenderPasses.ForEach(renderPass => VulkanNative.vkDestroyRenderPass(_dVkInstance.Device, renderPass.VkRenderPass, IntPtr.Zero));
            // Scheduled VkRenderPass handles are destroyed first, then the manager that created
            // them is disposed.
            _renderPassManager.Dispose();
        }
    }
}
