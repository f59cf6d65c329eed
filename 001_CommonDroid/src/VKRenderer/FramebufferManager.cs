/*
 * Caches framebuffers keyed by a render pass hash that includes the swapchain image index and the
 * frame-in-flight index. RequestFramebuffer returns the cached framebuffer, or builds one from
 * image views requested from the device's ImageManager. Each request resets an entry's idle
 * counter to 0, and each Prune call ages every entry, destroying entries that have sat idle too
 * long and are not marked in use. A framebuffer stays in use from MarkInUseFramebuffer until the
 * given fence runs its actions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    public class FramebufferManager : IDisposable
    {
        /// <summary>
        /// The number of Prune calls an entry may go unrequested; see the count worked out in
        /// Prune.
        /// </summary>
        private const int MaxFramebufferIdleLifetime = 30;
        
        private readonly DVkInstance _dVkInstance;
        
        private readonly Dictionary<ulong, VkFramebuffer> _framebuffers = new Dictionary<ulong, VkFramebuffer>();
        private readonly Dictionary<ulong, int> _framebufferRecentlyUsedIndicator = new Dictionary<ulong, int>();
        /// <summary>
        /// Hashes held until a fence action removes them, which happens after a Wait on that fence
        /// or on its Dispose.
        /// </summary>
        private readonly HashSet<ulong> _inUseFramebuffers = new HashSet<ulong>();
        
        public FramebufferManager(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
        }
        
        public (ulong, VkFramebuffer) RequestFramebuffer(uint frameInFlightIndex, uint swapchainImageIndex,
            DVkRenderPass renderPass)
        {
            // A render pass with no subpasses or no attachments yields (0, VkFramebuffer.Null) and
            // nothing is cached.
            if (!renderPass.Base.Subpasses.Any() || !renderPass.Base.OrderedAttachments.Any()) 
                return (ulong.MinValue, VkFramebuffer.Null);

            var hash = renderPass.GetHash(swapchainImageIndex, frameInFlightIndex);
            
            if (_framebuffers.ContainsKey(hash))
            {
                _framebufferRecentlyUsedIndicator[hash] = 0;
                return (hash, _framebuffers[hash]);
            }

            // Builds one view per ordered attachment, in order, with the Depth aspect for formats
            // in DepthFormats and Color otherwise; the images are created on first request.
            var deviceImageViews = renderPass.Base.OrderedAttachments.Select(dVkAttachment =>
                _dVkInstance.Device.ImageManager.RequestImageView(
                    frameInFlightIndex,
                    swapchainImageIndex,
                    dVkAttachment.RenderPassAttachment.ImageResource.PhysicalImageResource,
                    ImageManager.DepthFormats.Contains(dVkAttachment.RenderPassAttachment.ImageResource
                        .PhysicalImageResource.Format)
                        ? VkImageAspectFlags.Depth
                        : VkImageAspectFlags.Color)).ToArray();

            var physicalResource = renderPass.Base.OrderedAttachments.First()!.RenderPassAttachment.ImageResource
                .PhysicalImageResource;
            var width = physicalResource.AttachmentSizeType == AttachmentSizeType.Absolute
                ? renderPass.Base.OrderedAttachments.First()!.RenderPassAttachment.ImageResource.PhysicalImageResource
                    .Width
                : renderPass.Base.OrderedAttachments.First()!.RenderPassAttachment.ImageResource.PhysicalImageResource
                      .Width * _dVkInstance.Swapchain.Width;
            var height = physicalResource.AttachmentSizeType == AttachmentSizeType.Absolute
                ? renderPass.Base.OrderedAttachments.First()!.RenderPassAttachment.ImageResource.PhysicalImageResource
                    .Height
                : renderPass.Base.OrderedAttachments.First()!.RenderPassAttachment.ImageResource.PhysicalImageResource
                      .Height * _dVkInstance.Swapchain.Height;
            
            // Add cannot hit a duplicate, because the key was checked above.
            _framebuffers.Add(hash, CreateFramebuffer(renderPass.VkRenderPass, deviceImageViews, (uint)width, (uint)height));
            _framebufferRecentlyUsedIndicator.Add(hash, 0);
            return (hash, _framebuffers[hash]);
        }
        
        public void MarkInUseFramebuffer(ulong framebufferHash, DVkFence fence)
        {
            _inUseFramebuffers.Add(framebufferHash);
            fence.AddFencedAction(() =>
            {
                _inUseFramebuffers.Remove(framebufferHash);
            });
        }

        public void Prune()
        {
            lock (_framebuffers)
            {
                // Iterates over a snapshot of the keys so entries can be removed inside the loop.
                foreach (var hash in _framebuffers.Keys.ToArray())
                {
                    // The old count is compared before the increment. After a request the count is
                    // 0, and Prune calls 1 to 31 see 0 to 30, so the entry is destroyed on the
                    // 32nd idle call. An in-use entry keeps counting and goes on the first Prune
                    // after it is released.
                    var pruneCondition = _framebufferRecentlyUsedIndicator[hash]++ > MaxFramebufferIdleLifetime;

                    if (!pruneCondition || !_framebuffers.ContainsKey(hash)) 
                        continue;

                    // Ensure framebuffer is not in use.
                    if (_inUseFramebuffers.Contains(hash))
                        pruneCondition = false;

                    if (!pruneCondition)
                        continue;
                    
                    VulkanNative.vkDestroyFramebuffer(_dVkInstance.Device, _framebuffers[hash], IntPtr.Zero);
                    _framebufferRecentlyUsedIndicator.Remove(hash);
                    _framebuffers.Remove(hash);
                }
            }
        }
        
        private unsafe VkFramebuffer CreateFramebuffer(VkRenderPass physicalRenderPass,
            VkImageView[] physicalAttachments, uint width, uint height)
        {
            fixed (VkImageView* physicalAttachmentViewPtr = &physicalAttachments[0])
            {
                VkFramebufferCreateInfo framebufferCreateInfo = new VkFramebufferCreateInfo
                {
                    sType = VkStructureType.FramebufferCreateInfo,
                    renderPass = physicalRenderPass,
                    attachmentCount = (uint)physicalAttachments.Length,
                    pAttachments = physicalAttachmentViewPtr,
                    width = width,
                    height = height,
                    layers = 1
                };

                VkFramebuffer framebuffer = default;
                var res = VulkanNative.vkCreateFramebuffer(_dVkInstance.Device, ref framebufferCreateInfo, null, ref framebuffer);
                DVkHelpers.AssertSuccess(res, "Failed to create framebuffers!");
                
                return framebuffer;
            }
        }
        
        /// <summary>
        /// Waits for the device to idle before destroying anything. Image views are left to
        /// ImageManager, which created them.
        /// </summary>
        public void Dispose()
        {
            _dVkInstance.Device.WaitForDeviceIdle();
            
            foreach (var framebuffer in _framebuffers.Values)
                VulkanNative.vkDestroyFramebuffer(_dVkInstance.Device, framebuffer, IntPtr.Zero);
            _framebuffers.Clear();
            _framebufferRecentlyUsedIndicator.Clear();
            _inUseFramebuffers.Clear();
        }
    }
}
