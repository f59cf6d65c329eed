/*
 * Creates the Vulkan logical device for a physical device and surface, with one queue per distinct
 * graphics or present queue family, and wraps the graphics and present queues. After the device
 * exists it builds the command pool, pipeline, framebuffer and image managers, each given the
 * renderer instance rather than this object. Dispose tears the graphics queue's sync objects and
 * all four managers down before the device itself, because their Vulkan handles belong to it.
 * Callers can also block until the whole device, or just its two queues, have finished their work.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Owns the logical device handle and converts implicitly to VkDevice, so it can be passed
    /// straight to VulkanNative calls.
    /// </summary>
    public class DVkDevice : IDisposable
    {
        public VkDevice Device { get; }

        public CommandPoolManager CommandPoolManager { get; }
        public PipelineManager PipelineManager { get; }
        public FramebufferManager FramebufferManager { get; }
        public ImageManager ImageManager { get; }
        public DVkGraphicsQueue GraphicsQueue { get; }
        public DVkPresentQueue PresentQueue { get; }
        
        public unsafe DVkDevice(DVkInstance dVkInstance, VkPhysicalDevice physicalDevice, VkSurfaceKHR surface,
            VkPhysicalDeviceFeatures features, List<string> validationLayers)
        {
            // Both family indices are read with the null-forgiving operator, so the chosen
            // physical device must expose a graphics and a present family for this surface.
            var queueFamilies = physicalDevice.FindQueueFamilies(surface);

            var queueCreateInfos = new NativeList<VkDeviceQueueCreateInfo>();
            // The set drops a duplicate index: when graphics and present share family 0, only one
            // queue create info is built, since Vulkan rejects repeated family indices.
            var uniqueQueueFamilies = new HashSet<uint>
            {
                queueFamilies.GraphicsFamily!.Value,
                queueFamilies.PresentFamily!.Value
            };

            // Every queue create info points at this one local float, which stays alive on the
            // stack until vkCreateDevice returns.
            float queuePriority = 1.0f;
            foreach (var queueFamily in uniqueQueueFamilies)
            {
                var queueCreateInfo = new VkDeviceQueueCreateInfo
                {
                    sType = VkStructureType.DeviceQueueCreateInfo,
                    queueFamilyIndex = queueFamily,
                    queueCount = 1,
                    pQueuePriorities = &queuePriority
                };

                queueCreateInfos.Add(queueCreateInfo);
            }

            // Only these two features are copied from the requested set; every other feature stays
            // disabled.
            var deviceFeatures = new VkPhysicalDeviceFeatures
            {
                wideLines = features.wideLines,
                robustBufferAccess = features.robustBufferAccess
            };

            var createInfo = new VkDeviceCreateInfo();
            
            byte* deviceExtensions = DVkStrings.VkKhrSwapchainExtensionName.StringPtr;
            
            var layers = validationLayers.ToNativeList();
            fixed (VkDeviceQueueCreateInfo* queueCreateInfosPtr = &queueCreateInfos[0])
            {
                createInfo.sType = VkStructureType.DeviceCreateInfo;
                createInfo.pQueueCreateInfos = queueCreateInfosPtr;
                createInfo.queueCreateInfoCount = (uint)queueCreateInfos.Count;
                createInfo.pEnabledFeatures = &deviceFeatures;
                createInfo.enabledExtensionCount = 1;
                createInfo.ppEnabledExtensionNames = &deviceExtensions;
                // With validation off, the layer count stays zero and the native layer list is
                // built but not used.
                if (DVkHelpers.EnableValidationLayers)
                {
                    createInfo.enabledLayerCount = layers.Count;
                    createInfo.ppEnabledLayerNames = (byte**)layers.Data;
                }
            }

            VkDevice tmpDevice = default;
            DVkHelpers.AssertSuccess(VulkanNative.vkCreateDevice(physicalDevice, ref createInfo, null, ref tmpDevice), "Failed to create logical device!");
            
            // The native lists are freed only after vkCreateDevice, since the create info points
            // into them.
            queueCreateInfos.Dispose();
            layers.Dispose();
            
            // Device is assigned before the queues are built, because they are handed this object.
            Device = tmpDevice;

            GraphicsQueue = new DVkGraphicsQueue(dVkInstance, this, queueFamilies.GraphicsFamily!.Value);
            PresentQueue = new DVkPresentQueue(this, queueFamilies.PresentFamily!.Value);

            CommandPoolManager = new CommandPoolManager(dVkInstance);
            PipelineManager = new PipelineManager(dVkInstance);
            FramebufferManager = new FramebufferManager(dVkInstance);
            ImageManager = new ImageManager(dVkInstance);
        }

        public void Dispose()
        {
            GraphicsQueue.Dispose();
            CommandPoolManager.Dispose();
            PipelineManager.Dispose();
            FramebufferManager.Dispose();
            ImageManager.Dispose();
            // The device is destroyed last, after every object created from it has been released.
            VulkanNative.vkDestroyDevice(Device, IntPtr.Zero);
        }

        public void WaitForDeviceIdle()
        {
            VulkanNative.vkDeviceWaitIdle(Device);
        }

        /// <summary>
        /// Takes the graphics wrapper's lock and then the present wrapper's, always in that order,
        /// and waits on each queue through its implicit VkQueue conversion.
        /// </summary>
        public void WaitForQueuesToIdle()
        {
            lock (GraphicsQueue)
            {
                lock (PresentQueue)
                {
                    VulkanNative.vkQueueWaitIdle(PresentQueue);
                    VulkanNative.vkQueueWaitIdle(GraphicsQueue);
                }
            }
        }

        public static implicit operator VkDevice(DVkDevice dVkDevice) => dVkDevice.Device;

        /// <summary>
        /// The raw handle of the logical device, as the allocator's create info takes it.
        /// </summary>
        public IntPtr Handle => Device.Handle;

        /// <summary>
        /// The create info is taken by value, so its address points at a copy that is valid for the
        /// whole call.
        /// </summary>
        public unsafe VkResult CreateRenderPass(VkRenderPassCreateInfo createInfo, out VkRenderPass renderPass)
        {
            return VulkanNative.vkCreateRenderPass(Device, &createInfo, null, out renderPass);
        }

        public unsafe VkResult CreateFramebuffer(VkFramebufferCreateInfo createInfo, out VkFramebuffer framebuffer)
        {
            return VulkanNative.vkCreateFramebuffer(Device, &createInfo, null, out framebuffer);
        }
    }
}
