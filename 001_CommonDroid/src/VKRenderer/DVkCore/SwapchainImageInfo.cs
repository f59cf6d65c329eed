/*
 * Preferences for creating swapchain images; by default RGBA8 UNORM, one layer, and
 * colour-attachment plus transfer-source usage.
 */
using System;
using Vulkan;

namespace Common.Droid.VKRenderer.DVkCore
{
    public class SwapchainImageInfo
    {
        public VkFormat PreferredFormat = VkFormat.R8G8B8A8Unorm;
        public UInt32 ImageLayers = 1;
        public VkImageUsageFlags ImageUsage = VkImageUsageFlags.ColorAttachment | VkImageUsageFlags.TransferSrc;
    }
}
