/*
 * Wraps the Vulkan native bindings in static helpers for device selection, swapchain setup,
 * resource creation and one-shot GPU work. Most creation helpers either run the usual two-call
 * enumeration or fill a create-info struct, then pass the result code to AssertSuccess, which
 * turns any result other than Success or SuboptimalKHR into an exception. The transfer helpers
 * share one pattern. BeginSingleTimeCommands allocates and begins a command buffer, commands are
 * recorded into it, and EndSingleTimeCommands ends, submits, waits on a fence and frees it, so
 * each helper returns only after the GPU work is done. Submissions lock the DVkQueue object, which
 * serializes them with other code that locks the same object. ReadPixels chains these pieces to
 * copy a swapchain image into host memory and return its bytes.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Vulkan;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Common.Droid.VKRenderer.DVkCore
{
    public static class DVkHelpers
    {
        /// <summary>
        /// Static and process-wide. When true, CheckRequiredExtensionsSupport counts the debug
        /// utils extension as available even if the instance does not report it.
        /// </summary>
        public static bool EnableValidationLayers;

        /// <summary>
        /// Source: https://stackoverflow.com/a/55802792
        /// </summary>
        public static void AssertSuccess(VkResult result, string error = "Undefined error!")
        {
            // Only Success and SuboptimalKHR return normally; SuboptimalKHR still means the
            // operation completed. Every other code throws, including positive status codes such
            // as NotReady or Timeout. The message holds the caller's text, the enum name and the
            // raw value.
            switch (result)
            {
                case VkResult.Success:
                case VkResult.SuboptimalKHR:
                    // success
                    return;
                default:
                    // Throw exception
                    throw new Exception(error + "\nResult: " + Enum.GetName(typeof(VkResult), result) + "\nRaw Result: " + result.ToString());
            }
        }

        /// <summary>
        /// Throws when any required instance extension is missing; otherwise it returns without
        /// changing anything.
        /// </summary>
        public static unsafe void CheckRequiredExtensionsSupport(List<string> extensions)
        {
            uint supportedExtensionsCount = 0u;
            // First half of the two-call pattern: with a null array the call only writes the
            // count, and the second call fills an array of that size.
            VulkanNative.vkEnumerateInstanceExtensionProperties(null, ref supportedExtensionsCount, null);
            VkExtensionProperties[] availableExtensions = new VkExtensionProperties[supportedExtensionsCount];
            VulkanNative.vkEnumerateInstanceExtensionProperties(null, ref supportedExtensionsCount, ref availableExtensions[0]);
            // extensionName is a fixed byte buffer holding a null-terminated string, so GetString
            // scans to the terminator and decodes it.
            List<string> availableExtensionNames = availableExtensions.Select(extension => GetString(extension.extensionName)).ToList();

            // Adding the name here lets a required debug utils extension pass the check even when
            // the loader does not list it.
            if (EnableValidationLayers)
                availableExtensionNames.Add(DVkStrings.VkExtDebugUtilsExtensionName);

            // Except yields the required names that are absent from the available list; when none
            // are left, the check passes. Example: required {A, B} with available {A, B, C} leaves
            // nothing and returns, while required {A, D} leaves D and falls through to the
            // exception. String comparison here is ordinal and case-sensitive.
            if (extensions.Except(availableExtensionNames).Any() == false)
                return;
            // The message lists every available name, one per line, followed by every required
            // name.
            string extensionString = availableExtensionNames.Aggregate("\nNot all extensions are supported!\nAvailable extensions:\n", (current, extension) => current + (extension + "\n"));
            extensionString = extensions.Aggregate(extensionString + "\nRequired extensions are: \n", (current, reqExtensions) => current + (reqExtensions + "\n"));
            throw new Exception(extensionString);
        }

        /// <summary>
        /// Throws unconditionally and ignores the layer list, so any call aborts the caller.
        /// </summary>
        public static void CheckValidationLayerSupport(List<string> layers)
        {
            throw new Exception("Validation layers and debugging is not supported on iOS!");
        }

        /// <summary>
        /// Extension method that judges a physical device. It fills features for the caller and
        /// chooses queue families against the surface. It returns true only when
        /// QueueFamilies.IsComplete, CheckExtensionSupport and SwapChainSupportDetails.IsAdequate
        /// all hold. QuerySwapChainSupport runs before those checks and throws instead of returning
        /// false when a query fails or the surface has no formats or present modes. A caller
        /// looping over devices can therefore get an exception rather than a rejection.
        /// </summary>
        public static bool IsSuitable(this VkPhysicalDevice device, VkSurfaceKHR surface, List<string> extensions, out VkPhysicalDeviceFeatures features, out QueueFamilies queueFamilies)
        {
            VulkanNative.vkGetPhysicalDeviceFeatures(device, out features);
            queueFamilies = FindQueueFamilies(device, surface);
            SwapChainSupportDetails swapChainSupport = QuerySwapChainSupport(device, surface);
            return queueFamilies.IsComplete() && CheckExtensionSupport(device, extensions) && swapChainSupport.IsAdequate();
        }

        /// <summary>
        /// Picks one queue family to serve both graphics and presentation. Each family scores one
        /// point for graphics, one for a nonzero timestampValidBits and one for surface support,
        /// and the sum is multiplied by the graphics bit. Families without graphics therefore score
        /// zero and are never chosen. Only a strictly higher score replaces the best so far, so
        /// ties keep the lower index. Example: family 0 has graphics and timestamps but no present
        /// (score 2) and family 1 has all three (score 3), so family 1 is chosen.
        /// </summary>
        public static unsafe QueueFamilies FindQueueFamilies(this VkPhysicalDevice device, VkSurfaceKHR surface)
        {
            QueueFamilies families = default;
            uint queueFamilyCount = 0u;
            VulkanNative.vkGetPhysicalDeviceQueueFamilyProperties(device, ref queueFamilyCount, null);
            VkQueueFamilyProperties[] queueFamilyProperties = new VkQueueFamilyProperties[queueFamilyCount];
            // Second call of the two-call pattern; it writes up to queueFamilyCount entries
            // starting at the first array element.
            VulkanNative.vkGetPhysicalDeviceQueueFamilyProperties(device, &queueFamilyCount, out queueFamilyProperties[0]);
            uint graphicsFamilyIndex = 0u;
            int graphicsFamilySupportScore = 0;
            bool isGraphicsCapable = false;
            VkBool32 isPresentCapable = VkBool32.False;
            for (uint i = 0u; i < queueFamilyCount; i++)
            {
                bool isQueueGraphicsCapable = (queueFamilyProperties[i].queueFlags & VkQueueFlags.Graphics) == VkQueueFlags.Graphics;
                bool isQueueComputeCapable = queueFamilyProperties[i].timestampValidBits != 0u;
                VkBool32 isQueuePresentCapable = VkBool32.False;
                // With a null surface no support query runs and every family counts as unable to
                // present, which is how CreateCommandPool asks for a graphics-only family.
                if (surface != VkSurfaceKHR.Null)
                    AssertSuccess(VulkanNative.vkGetPhysicalDeviceSurfaceSupportKHR(device, i, surface, out isQueuePresentCapable), "Failed to get Physical Device Surface Support!");

                int supportScore = ((isQueueGraphicsCapable ? 1 : 0) + (isQueueComputeCapable ? 1 : 0) + (isQueuePresentCapable ? 1 : 0))
                                    * (isQueueGraphicsCapable ? 1 : 0);

                if (supportScore > graphicsFamilySupportScore)
                {
                    graphicsFamilySupportScore = supportScore;
                    graphicsFamilyIndex = i;
                    isGraphicsCapable = isQueueGraphicsCapable;
                    isPresentCapable = isQueuePresentCapable;
                }

                // 3 is the highest possible score, so no later family can beat it and the search
                // stops.
                if (supportScore == 3)
                    break;
            }

            // Both families receive the same index. PresentFamily stays at its default when the
            // chosen family cannot present, even if a lower-scoring family could. When no family
            // has graphics, both stay at their defaults.
            if (isGraphicsCapable)
            {
                families.GraphicsFamily = graphicsFamilyIndex;
                families.GraphicsFamilyProperties = queueFamilyProperties[graphicsFamilyIndex];
            }

            if (isPresentCapable)
            {
                families.PresentFamily = graphicsFamilyIndex;
                families.PresentFamilyProperties = queueFamilyProperties[graphicsFamilyIndex];
            }

            return families;
        }

        /// <summary>
        /// Returns true when every required extension name appears among the names the device
        /// reports. Union removes duplicates, so with distinct reported names its count exceeds
        /// extensionCount by exactly the number of missing required names. Example: the device
        /// reports {A, B, C}, a count of 3. Requiring {A, C} gives a union of {A, B, C}, and 3
        /// &lt;= 3 is true. Requiring {A, D} gives {A, D, B, C}, and 4 &gt; 3 is false.
        /// </summary>
        public static unsafe bool CheckExtensionSupport(this VkPhysicalDevice device, List<string> deviceExtensions)
        {
            uint extensionCount = 0u;
            VulkanNative.vkEnumerateDeviceExtensionProperties(device, null, ref extensionCount, null);
            VkExtensionProperties[] extensions = new VkExtensionProperties[extensionCount];
            VulkanNative.vkEnumerateDeviceExtensionProperties(device, null, ref extensionCount, ref extensions[0]);
            List<string> extensionNames = extensions.Select(extension => GetString(extension.extensionName)).ToList();
            List<string> requiredExtensions = deviceExtensions.Union(extensionNames).ToList();
            return requiredExtensions.Union(extensionNames).Count() <= extensionCount;
        }

        /// <summary>
        /// Fills capabilities, surface formats and present modes for one device and surface pair.
        /// Each list uses the two-call pattern, with Validate checking every call. The zero checks
        /// throw before an empty array is indexed, so a returned value holds at least one format
        /// and one present mode.
        /// </summary>
        public static unsafe SwapChainSupportDetails QuerySwapChainSupport(VkPhysicalDevice device, VkSurfaceKHR surface)
        {
            SwapChainSupportDetails details = default;
            VulkanNative.vkGetPhysicalDeviceSurfaceCapabilitiesKHR(device, surface, out details.Capabilities);

            uint formatCount;
            Validate(VulkanNative.vkGetPhysicalDeviceSurfaceFormatsKHR(device, surface, &formatCount, null), device, surface);
            if (formatCount == 0)
                throw new Exception("No surface formats are supported!");
            details.Formats = new VkSurfaceFormatKHR[formatCount];
            Validate(VulkanNative.vkGetPhysicalDeviceSurfaceFormatsKHR(device, surface, &formatCount, out details.Formats[0]), device, surface);

            uint presentModeCount;
            Validate(VulkanNative.vkGetPhysicalDeviceSurfacePresentModesKHR(device, surface, &presentModeCount, null), device, surface);
            if (presentModeCount == 0)
                throw new Exception("No surface present modes are supported!");
            details.PresentModes = new VkPresentModeKHR[presentModeCount];
            Validate(VulkanNative.vkGetPhysicalDeviceSurfacePresentModesKHR(device, surface, &presentModeCount, out details.PresentModes[0]), device, surface);
            return details;
        }

        /// <summary>
        /// Accepts the same codes as AssertSuccess. Before throwing, it sets
        /// VulkanUtilities.IsVulkanUserEnabled to false and sends a crash report saying whether the
        /// device and surface handles are null. When the current Xamarin.Forms application is an
        /// ExtendedApplication, the report also says whether the app is in the foreground. The
        /// property is set before reporting, so it stays false even if the report call throws.
        /// </summary>
        public static void Validate(VkResult res, VkPhysicalDevice physicalDevice, VkSurfaceKHR surface)
        {
            switch (res)
            {
                case VkResult.Success:
                case VkResult.SuboptimalKHR:
                    // success
                    return;
                default:
                    {
                        Common.Utilities.VulkanUtilities.IsVulkanUserEnabled = false;

                        List<string> info = new List<string>();
                        info.Add("The Vulkan physical Device is NULL: " + (physicalDevice == VkPhysicalDevice.Null));
                        info.Add("The Vulkan Surface is NULL: " + (surface == VkSurfaceKHR.Null));

                        if (Xamarin.Forms.Application.Current is ExtendedApplication ext)
                        {
                            info.Add("The FieldApp is running in the foreground: " + ext.IsAppInForeground);
                        }

                        Common.Utilities.CrashReporting.ReportError("Failed to get the Surface format or surface present mode with the error code " + res, info.ToArray());
                        // Throw exception
                        throw new Exception("Failed to get the Surface format or surface present mode!");
                    }
            }
        }

        /// <summary>
        /// Returns the first entry that matches both the preferred format and the preferred color
        /// space, otherwise the first available entry. The array must hold at least one element;
        /// QuerySwapChainSupport guarantees that for its own results.
        /// </summary>
        public static VkSurfaceFormatKHR ChooseSurfaceFormat(VkSurfaceFormatKHR[] availableFormats, VkFormat preferredFormat = VkFormat.R8g8b8a8Unorm, VkColorSpaceKHR preferredColorSpace = VkColorSpaceKHR.SrgbNonlinearKHR)
        {
            foreach (VkSurfaceFormatKHR format in availableFormats)
            {
                if (format.format == preferredFormat && format.colorSpace == preferredColorSpace)
                    return format;
            }

            return availableFormats[0];
        }

        /// <summary>
        /// Ignores the available modes and always returns FIFO, the one present mode every Vulkan
        /// implementation must support.
        /// </summary>
        public static VkPresentModeKHR ChooseSwapPresentMode(VkPresentModeKHR[] availablePresentModes)
        {
            return VkPresentModeKHR.FifoKHR;
        }

        /// <summary>
        /// In most cases we'll simply want to match the window resolution.
        /// </summary>
        public static VkExtent2D ChooseSwapExtent2D(VkSurfaceCapabilitiesKHR capabilities, uint width, uint height)
        {
            // Clamps each requested dimension into the surface limits. Example: width 3000 with
            // limits 1..2048 gives 2048, while height 720 inside 1..2048 stays 720. Math.Clamp
            // throws ArgumentException if a minimum exceeds its maximum.
            VkExtent2D actualExtent = new VkExtent2D
            {
                width = Math.Clamp(width, capabilities.minImageExtent.width, capabilities.maxImageExtent.width),
                height = Math.Clamp(height, capabilities.minImageExtent.height, capabilities.maxImageExtent.height)
            };

            return actualExtent;
        }

        /// <summary>
        /// Intersects the color and depth sample counts so the result works for both kinds of
        /// attachment. It then returns the highest supported count that does not exceed the fixed
        /// target sampleCount. With the target at 4, only the 4, 2 and 1 checks can succeed. A
        /// device supporting 1, 2, 4 and 8 yields Count4, and one supporting only 1 and 2 yields
        /// Count2. Raising sampleCount enables the higher branches.
        /// </summary>
        public static VkSampleCountFlags GetMaxUsableSampleCount(VkPhysicalDevice device)
        {
            VkPhysicalDeviceProperties physicalDevice;
            VulkanNative.vkGetPhysicalDeviceProperties(device, out physicalDevice);
            VkSampleCountFlags counts = physicalDevice.limits.framebufferColorSampleCounts & physicalDevice.limits.framebufferDepthSampleCounts;
            uint sampleCount = 4;

            // if counts are supporting the desired sample count
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count64) && sampleCount >= 64u) return VkSampleCountFlags.Count64;
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count32) && sampleCount >= 32u) return VkSampleCountFlags.Count32;
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count16) && sampleCount >= 16u) return VkSampleCountFlags.Count16;
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count8) && sampleCount >= 8u) return VkSampleCountFlags.Count8;
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count4) && sampleCount >= 4u) return VkSampleCountFlags.Count4;
            if (Convert.ToBoolean(counts & VkSampleCountFlags.Count2) && sampleCount >= 2u) return VkSampleCountFlags.Count2;

            return VkSampleCountFlags.Count1;
        }

        /// <summary>
        /// Loads an embedded SPIR-V blob from this assembly and creates a shader module from it.
        /// Any exception inside, whether from a missing resource or a failed vkCreateShaderModule,
        /// is replaced by the same missing-resource message.
        /// </summary>
        public static VkShaderModule CreateShader(VkDevice device, string filename)
        {
            VkShaderModuleCreateInfo createInfo;
            VkShaderModule shaderModule;

            try
            {
                byte[] code = GetEmbeddedResourceContent(typeof(DVkHelpers).GetTypeInfo().Assembly, filename);
                unsafe
                {
                    // The array stays pinned for this block, which covers the vkCreateShaderModule
                    // call that reads the code. codeSize is counted in bytes, while pCode is typed
                    // as 32-bit words.
                    fixed (byte* ptr = code)
                    {
                        createInfo = new VkShaderModuleCreateInfo
                        {
                            sType = VkStructureType.ShaderModuleCreateInfo,
                            pCode = (uint*)ptr,
                            codeSize = new UIntPtr((uint)code.Length)
                        };
                        AssertSuccess(VulkanNative.vkCreateShaderModule(device, &createInfo, null, out shaderModule), "Unable to create shader module");
                    }
                }
            }
            catch
            {
                throw new Exception($"Could not find nor load '{filename}'! Have you compiled it and set build action to 'Embedded Resource'?");
            }

            return shaderModule;
        }

        /// <summary>
        /// Source: https://en.wikipedia.org/wiki/Bitwise_operation#AND
        /// Method that acts as a mask to determine whether or not a memory type is supported by the graphics card by taking a look at the vertex buffers memory requirements and combines that and the applications requirements. 
        /// </summary>
        public static unsafe uint FindMemoryType(VkPhysicalDevice device, uint typeFilter, VkMemoryPropertyFlags properties)
        {
            VkPhysicalDeviceMemoryProperties memProperties;
            VulkanNative.vkGetPhysicalDeviceMemoryProperties(device, out memProperties);

            // Bit i of typeFilter marks memory type i as allowed, and the type must also carry
            // every requested property flag; the lowest index meeting both wins. Example:
            // typeFilter 0b0110 allows types 1 and 2, and asking for HostVisible when only type 2
            // has it returns 2. No match throws.
            for (int i = 0; i < memProperties.memoryTypeCount; i++)
            {
                // memoryTypes is exposed as separate fields, so the i-th entry is reached by
                // pointer arithmetic from memoryTypes_0. This relies on the entries lying
                // contiguously, like the native array.
                VkMemoryType* memoryType = &memProperties.memoryTypes_0 + i;

                if (Convert.ToBoolean(typeFilter & (1 << i)) && ((*memoryType).propertyFlags & properties) == properties)
                    return (uint)i;
            }

            throw new Exception("Failed to find suitable memory type!");
        }

        /// <summary>
        /// True when at least one memory type carries every requested flag; no type filter is
        /// applied. Passing no flags returns true whenever the device reports any memory type.
        /// </summary>
        public static unsafe bool DoesSupportAllocationType(VkPhysicalDevice device, VkMemoryPropertyFlags memoryType)
        {
            VkPhysicalDeviceMemoryProperties memProperties;
            VulkanNative.vkGetPhysicalDeviceMemoryProperties(device, out memProperties);

            for (int i = 0; i < memProperties.memoryTypeCount; i++)
            {
                VkMemoryType* memTp = &memProperties.memoryTypes_0 + i;
                if (Convert.ToBoolean(((*memTp).propertyFlags & memoryType) == memoryType))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Copies size bytes from offset 0 of srcBuffer to offset 0 of dstBuffer.
        /// EndSingleTimeCommands waits on a fence by default, so the copy has finished when this
        /// returns and callers may reuse the source afterwards.
        /// </summary>
        public static void CopyBuffer(DVkInstance instance, VkCommandPool pool, DVkQueue queue, VkBuffer srcBuffer, VkBuffer dstBuffer, uint size)
        {
            // We have to create a temporary command buffer for transfer operation, at least if we want to use a separate command from the one we use for drawing.
            VkCommandBuffer cmdBuffer = BeginSingleTimeCommands(instance.Device, pool);
            // We start with Copy command.
            VkBufferCopy copyRegion = new VkBufferCopy
            {
                srcOffset = 0uL,
                dstOffset = 0uL,
                size = size
            };
            // Transfer command that issued for copying.
            VulkanNative.vkCmdCopyBuffer(cmdBuffer, srcBuffer, dstBuffer, 1u, ref copyRegion);
            EndSingleTimeCommands(instance, pool, queue, cmdBuffer);
        }

        /// <summary>
        /// Buffer views are used in shaders to access a subset of a buffer's data. 
        /// They specify a particular range of the buffer that can be read or written in the shader, 
        /// and provide a layer of abstraction between the shader code and the buffer's memory layout. 
        /// By using a buffer view, you can describe how the data in a buffer should be interpreted by 
        /// the shader, without changing the buffer's underlying memory.
        /// </summary>
        public static unsafe VkBufferView CreateBufferView(VkDevice device, AllocatedBuffer linkedBuffer, VkFormat format, ulong offset = 0u)
        {
            // The view always spans linkedBuffer.Size bytes starting at offset, whatever offset is
            // passed. linkedBuffer goes straight into the buffer field through its conversion to
            // VkBuffer.
            VkBufferViewCreateInfo viewInfo = new VkBufferViewCreateInfo
            {
                sType = VkStructureType.BufferViewCreateInfo,
                buffer = linkedBuffer,
                format = format,
                offset = offset,
                range = linkedBuffer.Size
            };
            VkBufferView view;
            AssertSuccess(VulkanNative.vkCreateBufferView(device, &viewInfo, null, out view), "Failed to create view buffer!");
            return view;
        }

        public static unsafe VkImageView CreateImageView(VkDevice device, VkImage textureImage, VkFormat format, VkImageAspectFlags aspectFlag)
        {
            // Creates a 2D view over mip level 0 and array layer 0 only, so images with more
            // levels or layers are seen only in part. The aspect flag selects color or depth data.
            VkImageViewCreateInfo viewInfo = new()
            {
                sType = VkStructureType.ImageViewCreateInfo,
                image = textureImage,
                viewType = VkImageViewType.Image2D,
                format = format,
                subresourceRange =
                {
                    aspectMask = aspectFlag,
                    baseMipLevel = 0u,
                    levelCount = 1u,
                    baseArrayLayer = 0u,
                    layerCount = 1u
                }
            };
            VkImageView view;
            AssertSuccess(VulkanNative.vkCreateImageView(device, &viewInfo, null, out view), "Failed to create image view!");
            return view;
        }

        /// <summary>
        /// Image layout transition is also useful for copying the buffer to an image.
        /// </summary>
        public static unsafe void TransitionImageLayout(DVkInstance instance, VkCommandPool pool, DVkQueue queue, VkImage image, VkFormat format, VkImageLayout oldLayout, VkImageLayout newLayout)
        {
            // Records one image barrier for the two transitions used when uploading a texture,
            // then submits it and waits for it to finish.
            VkCommandBuffer cmdBuffer = BeginSingleTimeCommands(instance.Device, pool);
            // uint.MaxValue is the queue-family-ignored value, so the barrier requests no
            // ownership transfer between queue families.
            VkImageMemoryBarrier barrier = new ()
            {
                sType = VkStructureType.ImageMemoryBarrier,
                oldLayout = oldLayout,
                newLayout = newLayout,
                srcQueueFamilyIndex = uint.MaxValue,
                dstQueueFamilyIndex = uint.MaxValue,
                image = image
            };
            VkPipelineStageFlags srcPipelineState, dstPipelineState;

            // Undefined to TransferDstOptimal: nothing earlier must be made visible, so the source
            // access mask is empty and transfer writes wait only on the listed source stage.
            // TransferDstOptimal to ShaderReadOnlyOptimal: fragment shader reads wait until the
            // transfer writes are done. An upload runs the first branch, then CopyBufferToImage,
            // then the second branch.
            if (oldLayout == VkImageLayout.Undefined && newLayout == VkImageLayout.TransferDstOptimal)
            {
                barrier.srcAccessMask = 0u;
                barrier.dstAccessMask = VkAccessFlags.TransferWrite;
                srcPipelineState = VkPipelineStageFlags.VertexInput;
                dstPipelineState = VkPipelineStageFlags.Transfer;
            }
            else if (oldLayout == VkImageLayout.TransferDstOptimal && newLayout == VkImageLayout.ShaderReadOnlyOptimal)
            {
                barrier.srcAccessMask = VkAccessFlags.TransferWrite;
                barrier.dstAccessMask = VkAccessFlags.ShaderRead;
                srcPipelineState = VkPipelineStageFlags.Transfer;
                dstPipelineState = VkPipelineStageFlags.FragmentShader;
            }
            else
            {
                throw new Exception("Unsupported layout transition!");
            }

            // The barrier always covers the color aspect of mip 0 and layer 0, so it fits
            // single-level color images.
            barrier.subresourceRange.aspectMask = VkImageAspectFlags.Color;
            barrier.subresourceRange.baseMipLevel = 0u;
            barrier.subresourceRange.levelCount = 1u;
            barrier.subresourceRange.baseArrayLayer = 0u;
            barrier.subresourceRange.layerCount = 1u;

            VulkanNative.vkCmdPipelineBarrier(cmdBuffer, srcPipelineState, dstPipelineState, 0u, 0u, null, 0u, null, 1u, ref barrier);
            EndSingleTimeCommands(instance, pool, queue, cmdBuffer);
        }

        /// <summary>
        /// Copying the buffer to the image is going to be similar to how we did it in case of the vertex buffer copying operation before.
        /// will do exactly what we did in the past with the buffer transfer.
        /// This operation will do buffer to image copy.
        /// </summary>
        public static void CopyBufferToImage(DVkInstance instance, VkCommandPool pool, DVkQueue queue, VkBuffer buffer, VkImage image, UInt32 width, UInt32 height)
        {
            // Copies from buffer offset 0 into the full width-by-height area of mip 0 and layer 0.
            // A row length and image height of zero tell Vulkan the buffer data is tightly packed
            // to the image extent. The image must already be in TransferDstOptimal, which the
            // first case of TransitionImageLayout provides.
            VkCommandBuffer cmdBuffer = BeginSingleTimeCommands(instance.Device, pool);
            VkBufferImageCopy region = new()
            {
                bufferOffset = 0u,
                bufferRowLength = 0u,
                bufferImageHeight = 0u,
            };
            region.imageSubresource.aspectMask = VkImageAspectFlags.Color;
            region.imageSubresource.mipLevel = 0u;
            region.imageSubresource.baseArrayLayer = 0u;
            region.imageSubresource.layerCount = 1u;
            region.imageOffset.x = 0;
            region.imageOffset.y = 0;
            region.imageOffset.z = 0;
            region.imageExtent.width = width;
            region.imageExtent.height = height;
            region.imageExtent.depth = 1;

            VulkanNative.vkCmdCopyBufferToImage(cmdBuffer, buffer, image, VkImageLayout.TransferDstOptimal, 1u, ref region);
            EndSingleTimeCommands(instance, pool, queue, cmdBuffer);
        }

        /// <summary>
        /// Before we do any GPU operation we need to use memory barriers and allocate a command buffer first. 
        /// prepares an image for transfer.
        /// </summary>
        public static VkCommandBuffer BeginSingleTimeCommands(VkDevice device, VkCommandPool pool)
        {
            // Allocates one primary command buffer from pool and begins it for a single
            // submission. The caller records into it and passes it, with the same pool, to
            // EndSingleTimeCommands, which ends, submits and frees it.
            VkCommandBufferAllocateInfo allocInfo = new()
            {
                sType = VkStructureType.CommandBufferAllocateInfo,
                level = VkCommandBufferLevel.Primary,
                commandPool = pool,
                commandBufferCount = 1u
            };

            VkCommandBuffer cmdBuffer;
            VulkanNative.vkAllocateCommandBuffers(device, ref allocInfo, out cmdBuffer);

            VkCommandBufferBeginInfo beginInfo = new VkCommandBufferBeginInfo
            {
                sType = VkStructureType.CommandBufferBeginInfo,
                flags = VkCommandBufferUsageFlags.OneTimeSubmit
            };

            VulkanNative.vkBeginCommandBuffer(cmdBuffer, ref beginInfo);
            return cmdBuffer;
        }

        /// <summary>
        /// Ends recording and submits the buffer on its own. With useFence set, it blocks on a new
        /// fence with no timeout and then destroys that fence. The command buffer is freed inside
        /// the lock after the submit, and pool must be the pool it was allocated from.
        /// </summary>
        public static unsafe void EndSingleTimeCommands(DVkInstance instance, VkCommandPool pool, DVkQueue queue, VkCommandBuffer commandBuffer, bool useFence = true)
        {
            VulkanNative.vkEndCommandBuffer(commandBuffer);
            VkSubmitInfo submitInfo = new VkSubmitInfo
            {
                sType = VkStructureType.SubmitInfo,
                commandBufferCount = 1u,
                pCommandBuffers = &commandBuffer
            };

            VkFence fence = VkFence.Null;
            if (useFence)
            {
                VkFenceCreateInfo fenceCreateInfo = new VkFenceCreateInfo
                {
                    sType = VkStructureType.FenceCreateInfo,
                    flags = 0u,
                };

                // The fence starts unsignaled (flags 0), so the wait below returns only once this
                // submission completes.
                VulkanNative.vkCreateFence(instance.Device, &fenceCreateInfo, IntPtr.Zero, out fence);
            }

            // A Vulkan queue must not be used by two threads at once. Locking the DVkQueue object
            // serializes this submit with other code that locks the same object, such as the
            // semaphore cleanup helpers. The fence wait also happens inside the lock, so other
            // submitters on that queue wait until this work is done.
            lock (queue)
            {
                VulkanNative.vkQueueSubmit(queue, 1u, &submitInfo, fence);

                if (useFence)
                {
                    VulkanNative.vkWaitForFences(instance.Device, 1, &fence, true, ulong.MaxValue);
                    VulkanNative.vkDestroyFence(instance.Device, fence, null);
                }

                VulkanNative.vkFreeCommandBuffers(instance.Device, pool, 1u, &commandBuffer);
            }
        }

        /// <summary>
        /// Builds numBindings bindings numbered from 0 to numBindings-1, each holding one
        /// descriptor of the same type, visible to the same stages. Example: 3 uniform-buffer
        /// bindings give bindings 0, 1 and 2. numBindings must be at least one, because the first
        /// array element is pinned.
        /// </summary>
        public static unsafe VkDescriptorSetLayout CreateDescriptorSetLayout(VkDevice device, VkDescriptorType type, uint numBindings, VkShaderStageFlags stages)
        {
            VkDescriptorSetLayoutBinding[] bindings = new VkDescriptorSetLayoutBinding[numBindings];
            for (uint i = 0u; i < numBindings; i++)
            {
                bindings[i] = new VkDescriptorSetLayoutBinding
                {
                    binding = i,
                    descriptorType = type,
                    descriptorCount = 1u,
                    stageFlags = stages
                };
            }

            // The bindings array stays pinned until after vkCreateDescriptorSetLayout reads it;
            // returning inside the fixed block unpins it.
            fixed (VkDescriptorSetLayoutBinding* pBinding = &bindings[0])
            {
                VkDescriptorSetLayoutCreateInfo layoutInfo = new VkDescriptorSetLayoutCreateInfo
                {
                    sType = VkStructureType.DescriptorSetLayoutCreateInfo,
                    bindingCount = numBindings,
                    pBindings = pBinding
                };

                VkDescriptorSetLayout layout;
                AssertSuccess(VulkanNative.vkCreateDescriptorSetLayout(device, &layoutInfo, null, out layout), "Failed to create descriptor set layout!");

                return layout;
            }
        }

        /// <summary>
        /// Creates a dedicated pool sized for exactly one set and size descriptors of the given
        /// type, then allocates that set from it. The set lives in the pool, so destroying the
        /// returned pool also frees the set; the caller owns both handles.
        /// </summary>
        public static unsafe (VkDescriptorSet, VkDescriptorPool) CreateDescriptorSet(VkDevice device, VkDescriptorSetLayout layout, VkDescriptorType type, uint size)
        {
            VkDescriptorPool pool;
            VkDescriptorPoolSize poolSize = new VkDescriptorPoolSize
            {
                type = type,
                descriptorCount = size
            };

            VkDescriptorPoolCreateInfo poolInfo = new VkDescriptorPoolCreateInfo
            {
                sType = VkStructureType.DescriptorPoolCreateInfo,
                poolSizeCount = 1u,
                pPoolSizes = &poolSize,
                maxSets = 1u
            };

            AssertSuccess(VulkanNative.vkCreateDescriptorPool(device, &poolInfo, null, out pool), "Failed to create descriptor pool!");

            VkDescriptorSet descriptorSet;
            VkDescriptorSetAllocateInfo allocInfo = new VkDescriptorSetAllocateInfo
            {
                sType = VkStructureType.DescriptorSetAllocateInfo,
                descriptorPool = pool,
                descriptorSetCount = 1u,
                pSetLayouts = &layout
            };

            AssertSuccess(VulkanNative.vkAllocateDescriptorSets(device, &allocInfo, out descriptorSet), "Failed to allocate descriptor sets!");
            return (descriptorSet, pool);
        }

        /// <summary>
        /// Only Sets[0] is allocated; the other numSets-1 entries stay default handles, and the
        /// pool's maxSets of 1 leaves no room for them. Descriptor capacity is the larger of the
        /// two counts, so 3 bindings and 2 sets give a capacity of 3.
        /// </summary>
        public static DescriptorInfo CreateDescriptorInfo(VkDevice device, VkDescriptorType type, uint numBindings, uint numSets, VkShaderStageFlags stages)
        {
            DescriptorInfo info = new DescriptorInfo
            {
                Type = type,
                Layout = CreateDescriptorSetLayout(device, type, numBindings, stages),
                Sets = new VkDescriptorSet[numSets]
            };

            (info.Sets[0], info.Pool) = CreateDescriptorSet(device, info.Layout, type, Math.Max(numBindings, numSets));
            return info;
        }

        /// <summary>
        /// Creates a pool on the graphics family that FindQueueFamilies chooses. With
        /// requirePresentSupport false the surface is skipped, so presentation plays no part in
        /// scoring; ReadPixels uses that form. The ResetCommandBuffer flag lets buffers from this
        /// pool be reset one at a time.
        /// </summary>
        public static void CreateCommandPool(DVkInstance instance, bool requirePresentSupport, out VkCommandPool pool)
        {
            QueueFamilies queueFamilies = FindQueueFamilies(instance.PhysicalDevice, requirePresentSupport ? instance.Surface : VkSurfaceKHR.Null);
            if (queueFamilies.GraphicsFamily is null)
                throw new Exception("Failed to create command pool: Graphics queue family is null");

            VkCommandPoolCreateInfo poolCreateInfo = new VkCommandPoolCreateInfo
            {
                sType = VkStructureType.CommandPoolCreateInfo,
                flags = VkCommandPoolCreateFlags.ResetCommandBuffer,
                queueFamilyIndex = queueFamilies.GraphicsFamily.Value
            };

            AssertSuccess(VulkanNative.vkCreateCommandPool(instance.Device, ref poolCreateInfo, IntPtr.Zero, out pool), "Failed to create command pool!");
        }

        /// <summary>
        /// Counts the bytes up to the first zero and decodes them as UTF-8. The pointer must
        /// reference a null-terminated string, as Vulkan's fixed-size name fields are.
        /// </summary>
        internal static unsafe string GetString(byte* stringStart)
        {
            int length = 0;
            while (stringStart[length] != 0)
                length++;

            return Encoding.UTF8.GetString(stringStart, length);
        }

        public static byte[] GetEmbeddedResourceContent(Assembly assembly, string resourceName)
        {
            // Matches resource names ending in "." plus resourceName, ignoring case under the
            // current culture, so a name like Assembly.Folder.file.spv matches file.spv. The first
            // match is used. With no match, indexing the empty array throws
            // IndexOutOfRangeException, which CreateShader replaces with its own message.
            string[] manifestResourceNames = assembly.GetManifestResourceNames().Where(x => x.EndsWith("." + resourceName, StringComparison.CurrentCultureIgnoreCase)).ToArray();

            using (Stream stream = assembly.GetManifestResourceStream(manifestResourceNames[0]))
            {
                MemoryStream memoryStream = new MemoryStream();
                // A null stream leaves the memory stream empty, so an empty array is returned.
                stream?.CopyTo(memoryStream);

                return memoryStream.ToArray();
            }
        }

        /// <summary>
        /// Treats byteSize as four-byte texels and picks a size from that count. Below 4096 texels
        /// it rounds up to a power of two; otherwise it rounds up to a multiple of 64. It then caps
        /// the result at minWidth rounded up to a multiple of 64. Example: byteSize 1000 gives 250
        /// texels, rounded to 256, and minWidth 100 rounds to 128, so 128 is returned. byteSize
        /// 20000 gives 5000 texels, rounded to 5056; with minWidth 6000 (rounded to 6016), 5056 is
        /// returned.
        /// </summary>
        public static uint FindSquareTextureSize(uint byteSize, uint minWidth)
        {
            uint estSize = byteSize / 4;

            if (estSize < (64 * 64))
            {
                // For zero texels Math.Log returns negative infinity and the power becomes 0,
                // which Math.Max lifts to 1.
                estSize = Math.Max((uint)1, (uint)Math.Pow(2, Math.Ceiling(Math.Log(estSize, 2))));
            }
            else
            {
                // Adding 63 and then clearing the low six bits rounds up to the next multiple of
                // 64: 5000 becomes 5056, and 5056 stays 5056.
                estSize = (estSize + 63) & ~((uint)(63));
            }
            return Math.Min(estSize, ((minWidth + 63) & ~((uint)63)));
        }

        /// <summary>
        /// Creates a memory barrier that allows to modify the image layout.
        /// </summary>
        public static unsafe void InsertImageMemoryBarrier(
            VkCommandBuffer cmdBuffer,
            VkImage image,
            VkAccessFlags srcAccessMask,
            VkAccessFlags dstAccessMask,
            VkImageLayout oldImageLayout,
            VkImageLayout newImageLayout,
            VkPipelineStageFlags srcStageMask,
            VkPipelineStageFlags dstStageMask,
            VkImageSubresourceRange subResourceRange)
        {
            // Records the barrier into cmdBuffer without submitting anything; the caller submits
            // it together with the rest of the buffer.
            VkImageMemoryBarrier imageMemoryBarrier = new VkImageMemoryBarrier
            {
                sType = VkStructureType.ImageMemoryBarrier,
                srcAccessMask = srcAccessMask,
                dstAccessMask = dstAccessMask,
                oldLayout = oldImageLayout,
                newLayout = newImageLayout,
                image = image,
                subresourceRange = subResourceRange
            };

            VulkanNative.vkCmdPipelineBarrier(cmdBuffer, srcStageMask, dstStageMask, 0u, 0u, null, 0u, null, 1u, &imageMemoryBarrier);
        }

        /// <summary>
        /// ReadPixels is used to take the current vulkan frame and convert it to a bitmap array.
        /// </summary>
        public static unsafe byte[] ReadPixels(DVkInstance instance, uint frame, bool invertedY, bool invertedX = false)
        {
            // Builds a temporary graphics-only command pool, destroyed at the end along with the
            // staging image and its memory. The swapchain image for frame is copied into a linear,
            // host-visible R8G8B8A8 image of the same size. After the GPU work is awaited, the
            // rows are read back through a memory mapping. The output holds four bytes per texel,
            // with rows packed back to back.
            CreateCommandPool(instance, false, out VkCommandPool commandPool);

            VkImage srcImage = instance.Swapchain.SwapchainImages[frame];

            // Linear tiling lets texels be read straight from mapped memory at the offsets
            // vkGetImageSubresourceLayout reports; optimal tiling has a layout the implementation
            // defines.
            VkImageCreateInfo dstImageCInfo = new VkImageCreateInfo
            {
                sType = VkStructureType.ImageCreateInfo,
                format = VkFormat.R8g8b8a8Unorm,
                imageType = VkImageType.Image2D,
                arrayLayers = 1u,
                mipLevels = 1u,
                initialLayout = VkImageLayout.Undefined,
                samples = VkSampleCountFlags.Count1,
                tiling = VkImageTiling.Linear,
                usage = VkImageUsageFlags.TransferDst,
            };
            dstImageCInfo.extent.width = instance.Swapchain.Width;
            dstImageCInfo.extent.height = instance.Swapchain.Height;
            dstImageCInfo.extent.depth = 1;

            AssertSuccess(VulkanNative.vkCreateImage(instance.Device, &dstImageCInfo, null, out VkImage dstImage), "Undefined error!");

            VkMemoryRequirements memRequirements;
            VulkanNative.vkGetImageMemoryRequirements(instance.Device, dstImage, &memRequirements);

            VkMemoryAllocateInfo memAllocInfo = new VkMemoryAllocateInfo
            {
                sType = VkStructureType.MemoryAllocateInfo,
                allocationSize = memRequirements.size,
                memoryTypeIndex = FindMemoryType(instance.PhysicalDevice, memRequirements.memoryTypeBits, VkMemoryPropertyFlags.HostVisible | VkMemoryPropertyFlags.HostCoherent)
            };

            AssertSuccess(VulkanNative.vkAllocateMemory(instance.Device, &memAllocInfo, null, out VkDeviceMemory dstImageMemory), "Undefined error!");
            AssertSuccess(VulkanNative.vkBindImageMemory(instance.Device, dstImage, dstImageMemory, 0u));

            VkCommandBuffer cmdBuffer = BeginSingleTimeCommands(instance.Device, commandPool);

            // Four barriers bracket the copy. First the staging image becomes a transfer
            // destination and the swapchain image leaves its present layout to become a transfer
            // source. After the copy, the staging image moves to General for reading and the
            // swapchain image returns to PresentSrcKHR so it can still be presented.
            InsertImageMemoryBarrier(
                cmdBuffer,
                dstImage,
                0u,
                VkAccessFlags.TransferWrite,
                VkImageLayout.Undefined,
                VkImageLayout.TransferDstOptimal,
                VkPipelineStageFlags.Transfer | VkPipelineStageFlags.BottomOfPipe,
                VkPipelineStageFlags.Transfer,
                new VkImageSubresourceRange(VkImageAspectFlags.Color, 0u, 1u, 0u, 1u));

            InsertImageMemoryBarrier(
                cmdBuffer,
                srcImage,
                VkAccessFlags.MemoryRead,
                VkAccessFlags.TransferRead,
                VkImageLayout.PresentSrcKHR,
                VkImageLayout.TransferSrcOptimal,
                VkPipelineStageFlags.Transfer,
                VkPipelineStageFlags.Transfer,
                new VkImageSubresourceRange(VkImageAspectFlags.Color, 0u, 1u, 0u, 1u));

            // A blit can convert between formats, so it writes R8G8B8A8 whatever the swapchain
            // format is. The plain copy moves bytes unchanged, keeping the channel order the
            // swapchain stores.
            if (instance.HasBlitSupport)
            {
                // The _1 offsets mark the far corner while the _0 offsets stay at the origin, so
                // source and destination regions match and the blit covers the full extent without
                // scaling.
                VkOffset3D blitSize = new VkOffset3D { x = (int)instance.Swapchain.Width, y = (int)instance.Swapchain.Height, z = 1 };
                VkImageBlit imageBlitRegion = new VkImageBlit();
                imageBlitRegion.srcSubresource.aspectMask = VkImageAspectFlags.Color;
                imageBlitRegion.srcSubresource.layerCount = 1u;
                imageBlitRegion.srcOffsets_1 = blitSize;
                imageBlitRegion.dstSubresource.aspectMask = VkImageAspectFlags.Color;
                imageBlitRegion.dstSubresource.layerCount = 1u;
                imageBlitRegion.dstOffsets_1 = blitSize;
                VulkanNative.vkCmdBlitImage(cmdBuffer, srcImage, VkImageLayout.TransferSrcOptimal, dstImage, VkImageLayout.TransferDstOptimal, 1u, ref imageBlitRegion, VkFilter.Nearest);
            }
            else
            {
                VkImageCopy imageCopyRegion = new VkImageCopy
                {
                    srcSubresource = { aspectMask = VkImageAspectFlags.Color, layerCount = 1u },
                    dstSubresource = { aspectMask = VkImageAspectFlags.Color, layerCount = 1u },
                    extent =
                    {
                        width = instance.Swapchain.Width,
                        height = instance.Swapchain.Height,
                        depth = 1u,
                    },
                };
                VulkanNative.vkCmdCopyImage(cmdBuffer, srcImage, VkImageLayout.TransferSrcOptimal, dstImage, VkImageLayout.TransferDstOptimal, 1u, ref imageCopyRegion);
            }

            InsertImageMemoryBarrier(
                cmdBuffer,
                dstImage,
                VkAccessFlags.TransferWrite,
                VkAccessFlags.MemoryRead,
                VkImageLayout.TransferDstOptimal,
                VkImageLayout.General,
                VkPipelineStageFlags.Transfer,
                VkPipelineStageFlags.Transfer,
                new VkImageSubresourceRange(VkImageAspectFlags.Color, 0u, 1u, 0u, 1u));

            InsertImageMemoryBarrier(
                cmdBuffer,
                srcImage,
                VkAccessFlags.TransferRead,
                VkAccessFlags.MemoryRead,
                VkImageLayout.TransferSrcOptimal,
                VkImageLayout.PresentSrcKHR,
                VkPipelineStageFlags.Transfer,
                VkPipelineStageFlags.Transfer,
                new VkImageSubresourceRange(VkImageAspectFlags.Color, 0u, 1u, 0u, 1u));

            // Submits on the present queue with a fence and blocks until the copy finishes, so the
            // mapped reads below see the finished copy.
            EndSingleTimeCommands(instance, commandPool, instance.Device.PresentQueue, cmdBuffer, true);

            VkImageSubresource subResource = new VkImageSubresource
            {
                aspectMask = VkImageAspectFlags.Color
            };

            VkSubresourceLayout subResourceLayout;
            // The layout gives the byte offset of the texel data and rowPitch, the distance
            // between rows. rowPitch can exceed Width times 4 when the driver pads rows.
            VulkanNative.vkGetImageSubresourceLayout(instance.Device, dstImage, &subResource, &subResourceLayout);

            // pixelSize is the byte length of one output row, not of one pixel: Width 1080 gives
            // 4320 bytes.
            int pixelSize = (int)instance.Swapchain.Width * 4;
            // Size of the output buffer. It assumes 4-byte texels with no padding between rows.
            // Source rows are read using rowPitch from the whole mapped allocation.
            ulong memorySize = instance.Swapchain.Height * (ulong)pixelSize;
            byte* data;
            VulkanNative.vkMapMemory(instance.Device, dstImageMemory, 0u, memRequirements.size, 0u, (void**)&data);
            // The whole allocation is mapped and data is moved to the image's first texel, so
            // source row y starts at data plus y times rowPitch.
            data += subResourceLayout.offset;

            byte[] stream = new byte[memorySize];

            // No rotation
            if (instance.Swapchain.PreRotation == 0)
            {
                // Each iteration copies one tightly packed row out of its padded source position.
                // With invertedY the destination rows are mirrored: with Height 4, source row 3
                // goes to output row 0 and row 0 to row 3. Otherwise each row keeps its index.
                for (int y = (int)instance.Swapchain.Height - 1; y >= 0; y--)
                {
                    Marshal.Copy(new IntPtr(data + (y * (long)subResourceLayout.rowPitch)), stream, (invertedY ? (int)((ulong)instance.Swapchain.Height - 1u - (ulong)y) : y) * pixelSize, pixelSize);
                }
            }
            // Pre-rotated, linear memory is rotated layout
            else
            {
                // For a pre-rotated swapchain, the source is read as Height rows of Width texels.
                // The output is built as Width rows of Height texels, so output row y (or
                // Width-1-y with invertedY) is filled from one source column.
                for (int y = 0; y < (int)instance.Swapchain.Width - 1u; y++)
                {
                    for (int x = 0; x < (int)instance.Swapchain.Height - 1u; x++)
                    {
                        long index = x * 4;
                        index += (invertedY ? ((int)instance.Swapchain.Width - 1 - y) : y) * (int)instance.Swapchain.Height * 4;

                        long offsetMemory;
                        if (invertedX)
                        {
                            // invertedX reads source row Height-1-x at texel y, which reverses the
                            // texel order along each output row.
                            offsetMemory = ((int)instance.Swapchain.Height - x - 1) * (int)subResourceLayout.rowPitch;
                            offsetMemory += y * 4;
                        }
                        else
                        {
                            // Without invertedX it reads source row x at texel Width-1-y, because
                            // pixelSize - (y*4+3) - 1 equals (Width-1-y)*4. Example: Width 3 and y
                            // 0 give byte 8, the third texel.
                            offsetMemory = x * (int)subResourceLayout.rowPitch;
                            offsetMemory += pixelSize - (y * 4 + 3) - 1;
                        }

                        // The four bytes move as one texel; channel order is kept.
                        stream[index] = *(data + offsetMemory);
                        stream[index + 1] = *(data + offsetMemory + 1);
                        stream[index + 2] = *(data + offsetMemory + 2);
                        stream[index + 3] = *(data + offsetMemory + 3);
                    }
                }
            }

            // Teardown releases everything this method created; the swapchain image itself is left
            // as it was, back in its present layout.
            VulkanNative.vkUnmapMemory(instance.Device, dstImageMemory);
            VulkanNative.vkFreeMemory(instance.Device, dstImageMemory, IntPtr.Zero);
            VulkanNative.vkDestroyImage(instance.Device, dstImage, IntPtr.Zero);
            VulkanNative.vkDestroyCommandPool(instance.Device, commandPool, IntPtr.Zero);

            return stream;
        }

        /// <summary>
        /// Will create a pass that releases the unsafe Semaphore state into the signaled state, since all Vulkan Semaphores only exist in a signaled or unsignaled state. 
        /// </summary>
        public static unsafe void CleanupUnsafeSemaphore(DVkQueue queue, VkSemaphore semaphore)
        {
            // Submits a batch with no command buffers that waits on semaphore at the bottom of the
            // pipe. A wait operation unsignals a binary semaphore, so once the batch runs the
            // semaphore can be signaled again. The wait needs the semaphore to be signaled or to
            // have a signal pending. No fence is used, so the call returns without waiting for the
            // batch.
            VkPipelineStageFlags waitDstStageMask = VkPipelineStageFlags.BottomOfPipe;
            VkSubmitInfo pass = new VkSubmitInfo
            {
                sType = VkStructureType.SubmitInfo,
                waitSemaphoreCount = 1u,
                pWaitSemaphores = &semaphore,
                pWaitDstStageMask = &waitDstStageMask
            };

            lock (queue)
            {
                VulkanNative.vkQueueSubmit(queue, 1u, &pass, VkFence.Null);
            }
        }

        /// <summary>
        /// Will create a pass that releases the unsafe Semaphore array into the signaled state, since all Vulkan Semaphores only exist in a signaled or unsignaled state. 
        /// </summary>
        public static unsafe void CleanupUnsafeSemaphores(DVkQueue queue, VkSemaphore[] semaphores)
        {
            // Sends the same empty submission as CleanupUnsafeSemaphore, but one batch waits on
            // every semaphore at once. Both arrays stay pinned until vkQueueSubmit returns, which
            // is when Vulkan has read them.
            VkPipelineStageFlags[] waitDstStageMask = Enumerable.Repeat(VkPipelineStageFlags.BottomOfPipe, semaphores.Length).ToArray();

            // The array must not be empty. Each semaphore gets its own wait-stage value.
            fixed (VkSemaphore* psem = &semaphores[0])
            fixed (VkPipelineStageFlags* pStages = &waitDstStageMask[0])
            {
                VkSubmitInfo pass = new VkSubmitInfo
                {
                    sType = VkStructureType.SubmitInfo,
                    waitSemaphoreCount = (uint)semaphores.Length,
                    pWaitSemaphores = psem,
                    pWaitDstStageMask = pStages
                };

                lock (queue)
                {
                    VulkanNative.vkQueueSubmit(queue, 1u, &pass, VkFence.Null);
                }
            }
        }

        // Source: https://github.com/LunarG/VulkanTools/blob/main/vktrace/layersvt/vk_debug_marker_layer.cpp#L636
        // Unfortunately there is no LunarG port available.
        public static VkResult SetObjectName(VkDevice device, ulong objectHandle, VkObjectType type, string name)
        {
            // Ignores every argument and returns ErrorFeatureNotPresent, so no object is named,
            // and passing the result to AssertSuccess would throw.
            return VkResult.ErrorFeatureNotPresent;
        }

        // Helper function to find a supported image format.
        // Source: https://stackoverflow.com/a/64775886
        public static VkFormat FindSupportedFormat(VkPhysicalDevice physicalDevice, VkFormat[] candidates, VkImageTiling tiling, VkFormatFeatureFlags features)
        {
            VkFormatProperties properties;
            // Tries the candidates in order and returns the first whose features for the requested
            // tiling include every requested flag, so list the candidates by preference. Example:
            // with optimal tiling and DepthStencilAttachment, a list starting with D32Sfloat
            // returns D32Sfloat if the device supports it there, otherwise the next match. A
            // tiling other than Optimal or Linear skips every candidate and ends in the exception,
            // as does an empty list.
            foreach (VkFormat format in candidates)
            {
                VulkanNative.vkGetPhysicalDeviceFormatProperties(physicalDevice, format, out properties);
                switch (tiling)
                {
                    case VkImageTiling.Optimal:
                        if ((properties.optimalTilingFeatures & features) == features)
                            return format;
                        break;
                    case VkImageTiling.Linear:
                        if (((properties.linearTilingFeatures & features)) == features)
                            return format;
                        break;
                    default:
                        continue;
                }
            }

            throw new Exception("Unable to find supported format!");
        }

        /// <summary>
        /// Imageviews will be for a 2D image.
        /// </summary>
        public static VkImageView[] CreateImageViews(VkDevice device, VkImage[] images, VkFormat imageFormat, VkImageAspectFlags imageAspectFlags = VkImageAspectFlags.Color)
        {
            // Builds one view per image through CreateImageView, keeping indices aligned, with the
            // same format and aspect for all; an empty array gives an empty result.
            VkImageView[] imageViews = new VkImageView[images.Length];
            for (int i = 0; i < images.Length; i++)
            {
                imageViews[i] = CreateImageView(device, images[i], imageFormat, imageAspectFlags);
            }

            return imageViews;
        }

        /// <summary>
        /// Calculates the new aligned offset for a new uniform member. 
        /// The member alignment is the memberAlignment.
        /// </summary>
        public static uint GetCorrectedAlignedOffset(int currentOffset, int memberAlignment = 16)
        {
            // Rounds currentOffset up to the next multiple of memberAlignment using integer
            // division. Example with alignment 16: 20 gives (35/16)*16 = 32, 32 stays 32, and 0
            // stays 0. A memberAlignment of 0 throws DivideByZeroException.
            return (uint)(((currentOffset + memberAlignment - 1) / memberAlignment) * memberAlignment);
        }
    }
}
