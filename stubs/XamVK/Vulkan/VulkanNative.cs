// Stands in for Vulkan.VulkanNative, the loader's entry points of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;
using Vulkan.Android;

namespace Vulkan
{
	/// <summary>
	/// The entry points of the Vulkan loader. No Vulkan driver is installed here: creating an instance fails with
	/// ErrorIncompatibleDriver, enumerations report nothing, and calls that need a device (none can be had) answer
	/// ErrorInitializationFailed or do nothing.
	/// </summary>
	public static unsafe partial class VulkanNative
	{
		/// <summary>
		/// ErrorInitializationFailed is among the results the Vulkan specification allows for
		/// vkCreateDevice. It is not allowed for most calls that return it here, such as
		/// vkQueueSubmit, vkDeviceWaitIdle, vkBeginCommandBuffer, vkAllocateMemory and
		/// vkAcquireNextImageKHR. Code that branches on particular error codes therefore sees here
		/// a value that a conforming driver would not give for those calls.
		/// </summary>
		private const VkResult s_noDevice = VkResult.ErrorInitializationFailed;

		public const uint SUBPASS_EXTERNAL = ~0u;

		public static VkResult vkAcquireNextImageKHR(VkDevice device, VkSwapchainKHR swapchain, ulong timeout, VkSemaphore semaphore, VkFence fence, out uint pImageIndex)
		{
			pImageIndex = default;
			return s_noDevice;
		}

		public static VkResult vkAllocateCommandBuffers(VkDevice device, ref VkCommandBufferAllocateInfo pAllocateInfo, out VkCommandBuffer pCommandBuffers)
		{
			pCommandBuffers = default;
			return s_noDevice;
		}

		public static VkResult vkAllocateDescriptorSets(VkDevice device, VkDescriptorSetAllocateInfo* pAllocateInfo, out VkDescriptorSet pDescriptorSets)
		{
			pDescriptorSets = default;
			return s_noDevice;
		}

		public static VkResult vkAllocateMemory(VkDevice device, VkMemoryAllocateInfo* pAllocateInfo, VkAllocationCallbacks* pAllocator, out VkDeviceMemory pMemory)
		{
			pMemory = default;
			return s_noDevice;
		}

		public static VkResult vkBeginCommandBuffer(VkCommandBuffer commandBuffer, VkCommandBufferBeginInfo* pBeginInfo)
		{
			return s_noDevice;
		}

		public static VkResult vkBeginCommandBuffer(VkCommandBuffer commandBuffer, ref VkCommandBufferBeginInfo pBeginInfo)
		{
			return s_noDevice;
		}

		public static VkResult vkBindImageMemory(VkDevice device, VkImage image, VkDeviceMemory memory, ulong memoryOffset)
		{
			return s_noDevice;
		}

		public static void vkCmdBeginRenderPass(VkCommandBuffer commandBuffer, VkRenderPassBeginInfo* pRenderPassBegin, VkSubpassContents contents)
		{
		}

		public static void vkCmdBindDescriptorSets(VkCommandBuffer commandBuffer, VkPipelineBindPoint pipelineBindPoint, VkPipelineLayout layout, uint firstSet, uint descriptorSetCount, ref VkDescriptorSet pDescriptorSets, uint dynamicOffsetCount, IntPtr pDynamicOffsets)
		{
		}

		public static void vkCmdBindDescriptorSets(VkCommandBuffer commandBuffer, VkPipelineBindPoint pipelineBindPoint, VkPipelineLayout layout, uint firstSet, uint descriptorSetCount, ref VkDescriptorSet pDescriptorSets, uint dynamicOffsetCount, uint* pDynamicOffsets)
		{
		}

		public static void vkCmdBindIndexBuffer(VkCommandBuffer commandBuffer, VkBuffer buffer, ulong offset, VkIndexType indexType)
		{
		}

		public static void vkCmdBindPipeline(VkCommandBuffer commandBuffer, VkPipelineBindPoint pipelineBindPoint, VkPipeline pipeline)
		{
		}

		public static void vkCmdBindVertexBuffers(VkCommandBuffer commandBuffer, uint firstBinding, uint bindingCount, VkBuffer* pBuffers, ulong* pOffsets)
		{
		}

		public static void vkCmdBindVertexBuffers(VkCommandBuffer commandBuffer, uint firstBinding, uint bindingCount, ref VkBuffer pBuffers, ref ulong pOffsets)
		{
		}

		public static void vkCmdBlitImage(VkCommandBuffer commandBuffer, VkImage srcImage, VkImageLayout srcImageLayout, VkImage dstImage, VkImageLayout dstImageLayout, uint regionCount, ref VkImageBlit pRegions, VkFilter filter)
		{
		}

		public static void vkCmdCopyBuffer(VkCommandBuffer commandBuffer, VkBuffer srcBuffer, VkBuffer dstBuffer, uint regionCount, ref VkBufferCopy pRegions)
		{
		}

		public static void vkCmdCopyBufferToImage(VkCommandBuffer commandBuffer, VkBuffer srcBuffer, VkImage dstImage, VkImageLayout dstImageLayout, uint regionCount, VkBufferImageCopy* pRegions)
		{
		}

		public static void vkCmdCopyBufferToImage(VkCommandBuffer commandBuffer, VkBuffer srcBuffer, VkImage dstImage, VkImageLayout dstImageLayout, uint regionCount, ref VkBufferImageCopy pRegions)
		{
		}

		public static void vkCmdCopyImage(VkCommandBuffer commandBuffer, VkImage srcImage, VkImageLayout srcImageLayout, VkImage dstImage, VkImageLayout dstImageLayout, uint regionCount, ref VkImageCopy pRegions)
		{
		}

		public static void vkCmdDraw(VkCommandBuffer commandBuffer, uint vertexCount, uint instanceCount, uint firstVertex, uint firstInstance)
		{
		}

		public static void vkCmdDrawIndexed(VkCommandBuffer commandBuffer, uint indexCount, uint instanceCount, uint firstIndex, int vertexOffset, uint firstInstance)
		{
		}

		public static void vkCmdEndRenderPass(VkCommandBuffer commandBuffer)
		{
		}

		public static void vkCmdNextSubpass(VkCommandBuffer commandBuffer, VkSubpassContents contents)
		{
		}

		public static void vkCmdPipelineBarrier(VkCommandBuffer commandBuffer, VkPipelineStageFlags srcStageMask, VkPipelineStageFlags dstStageMask, VkDependencyFlags dependencyFlags, uint memoryBarrierCount, IntPtr* pMemoryBarriers, uint bufferMemoryBarrierCount, IntPtr* pBufferMemoryBarriers, uint imageMemoryBarrierCount, VkImageMemoryBarrier* pImageMemoryBarriers)
		{
		}

		public static void vkCmdPipelineBarrier(VkCommandBuffer commandBuffer, VkPipelineStageFlags srcStageMask, VkPipelineStageFlags dstStageMask, VkDependencyFlags dependencyFlags, uint memoryBarrierCount, IntPtr* pMemoryBarriers, uint bufferMemoryBarrierCount, IntPtr* pBufferMemoryBarriers, uint imageMemoryBarrierCount, ref VkImageMemoryBarrier pImageMemoryBarriers)
		{
		}

		public static void vkCmdPushConstants(VkCommandBuffer commandBuffer, VkPipelineLayout layout, VkShaderStageFlags stageFlags, uint offset, uint size, void* pValues)
		{
		}

		/// <summary>
		/// Creating a surface needs only an instance, not a device, yet this call gives the same
		/// device failure code. The specification lists only out-of-memory and native-window-in-use
		/// failures for vkCreateAndroidSurfaceKHR.
		/// </summary>
		public static VkResult vkCreateAndroidSurfaceKHR(VkInstance instance, Vulkan.Android.VkAndroidSurfaceCreateInfoKHR* pCreateInfo, VkAllocationCallbacks* pAllocator, ref VkSurfaceKHR pSurface)
		{
			pSurface = default;
			return s_noDevice;
		}

		public static VkResult vkCreateBufferView(VkDevice device, VkBufferViewCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkBufferView pView)
		{
			pView = default;
			return s_noDevice;
		}

		public static VkResult vkCreateCommandPool(VkDevice device, ref VkCommandPoolCreateInfo pCreateInfo, IntPtr pAllocator, out VkCommandPool pCommandPool)
		{
			pCommandPool = default;
			return s_noDevice;
		}

		public static VkResult vkCreateDescriptorPool(VkDevice device, VkDescriptorPoolCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkDescriptorPool pDescriptorPool)
		{
			pDescriptorPool = default;
			return s_noDevice;
		}

		public static VkResult vkCreateDescriptorSetLayout(VkDevice device, VkDescriptorSetLayoutCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkDescriptorSetLayout pSetLayout)
		{
			pSetLayout = default;
			return s_noDevice;
		}

		public static VkResult vkCreateDescriptorSetLayout(VkDevice device, VkDescriptorSetLayoutCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, VkDescriptorSetLayout* pSetLayout)
		{
			if (pSetLayout != null) *pSetLayout = default;
			return s_noDevice;
		}

		public static VkResult vkCreateDevice(VkPhysicalDevice physicalDevice, ref VkDeviceCreateInfo pCreateInfo, VkAllocationCallbacks* pAllocator, ref VkDevice pDevice)
		{
			pDevice = default;
			return s_noDevice;
		}

		public static VkResult vkCreateFence(VkDevice device, VkFenceCreateInfo* pCreateInfo, IntPtr pAllocator, out VkFence pFence)
		{
			pFence = default;
			return s_noDevice;
		}

		public static VkResult vkCreateFramebuffer(VkDevice device, VkFramebufferCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkFramebuffer pFramebuffer)
		{
			pFramebuffer = default;
			return s_noDevice;
		}

		public static VkResult vkCreateFramebuffer(VkDevice device, ref VkFramebufferCreateInfo pCreateInfo, VkAllocationCallbacks* pAllocator, ref VkFramebuffer pFramebuffer)
		{
			pFramebuffer = default;
			return s_noDevice;
		}

		public static VkResult vkCreateGraphicsPipelines(VkDevice device, VkPipelineCache pipelineCache, uint createInfoCount, VkGraphicsPipelineCreateInfo* pCreateInfos, VkAllocationCallbacks* pAllocator, out VkPipeline pPipelines)
		{
			pPipelines = default;
			return s_noDevice;
		}

		public static VkResult vkCreateGraphicsPipelines(VkDevice device, VkPipelineCache pipelineCache, uint createInfoCount, VkGraphicsPipelineCreateInfo* pCreateInfos, VkAllocationCallbacks* pAllocator, VkPipeline* pPipelines)
		{
			if (pPipelines != null) *pPipelines = default;
			return s_noDevice;
		}

		public static VkResult vkCreateImage(VkDevice device, VkImageCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkImage pImage)
		{
			pImage = default;
			return s_noDevice;
		}

		public static VkResult vkCreateImageView(VkDevice device, VkImageViewCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkImageView pView)
		{
			pView = default;
			return s_noDevice;
		}

		public static VkResult vkCreateInstance(VkInstanceCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, ref VkInstance pInstance)
		{
			pInstance = default;
			return VkResult.ErrorIncompatibleDriver;
		}

		public static VkResult vkCreatePipelineLayout(VkDevice device, VkPipelineLayoutCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkPipelineLayout pPipelineLayout)
		{
			pPipelineLayout = default;
			return s_noDevice;
		}

		public static VkResult vkCreatePipelineLayout(VkDevice device, VkPipelineLayoutCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, VkPipelineLayout* pPipelineLayout)
		{
			if (pPipelineLayout != null) *pPipelineLayout = default;
			return s_noDevice;
		}

		public static VkResult vkCreateRenderPass(VkDevice device, VkRenderPassCreateInfo* pCreateInfo, IntPtr pAllocator, ref VkRenderPass pRenderPass)
		{
			pRenderPass = default;
			return s_noDevice;
		}

		public static VkResult vkCreateRenderPass(VkDevice device, VkRenderPassCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkRenderPass pRenderPass)
		{
			pRenderPass = default;
			return s_noDevice;
		}

		public static VkResult vkCreateSampler(VkDevice device, ref VkSamplerCreateInfo pCreateInfo, IntPtr pAllocator, out VkSampler pSampler)
		{
			pSampler = default;
			return s_noDevice;
		}

		public static VkResult vkCreateSemaphore(VkDevice device, VkSemaphoreCreateInfo* pCreateInfo, IntPtr pAllocator, VkSemaphore* pSemaphore)
		{
			if (pSemaphore != null) *pSemaphore = default;
			return s_noDevice;
		}

		public static VkResult vkCreateShaderModule(VkDevice device, VkShaderModuleCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkShaderModule pShaderModule)
		{
			pShaderModule = default;
			return s_noDevice;
		}

		public static VkResult vkCreateSwapchainKHR(VkDevice device, VkSwapchainCreateInfoKHR* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkSwapchainKHR pSwapchain)
		{
			pSwapchain = default;
			return s_noDevice;
		}

		public static void vkDestroyBufferView(VkDevice device, VkBufferView bufferView, IntPtr pAllocator)
		{
		}

		public static void vkDestroyCommandPool(VkDevice device, VkCommandPool commandPool, IntPtr pAllocator)
		{
		}

		public static void vkDestroyDescriptorPool(VkDevice device, VkDescriptorPool descriptorPool, IntPtr pAllocator)
		{
		}

		public static void vkDestroyDescriptorSetLayout(VkDevice device, VkDescriptorSetLayout descriptorSetLayout, IntPtr pAllocator)
		{
		}

		public static void vkDestroyDevice(VkDevice device, IntPtr pAllocator)
		{
		}

		public static void vkDestroyFence(VkDevice device, VkFence fence, IntPtr pAllocator)
		{
		}

		public static void vkDestroyFence(VkDevice device, VkFence fence, VkAllocationCallbacks* pAllocator)
		{
		}

		public static void vkDestroyFramebuffer(VkDevice device, VkFramebuffer framebuffer, IntPtr pAllocator)
		{
		}

		public static void vkDestroyImage(VkDevice device, VkImage image, IntPtr pAllocator)
		{
		}

		public static void vkDestroyImageView(VkDevice device, VkImageView imageView, IntPtr pAllocator)
		{
		}

		public static void vkDestroyInstance(VkInstance instance, VkAllocationCallbacks* pAllocator)
		{
		}

		public static void vkDestroyPipeline(VkDevice device, VkPipeline pipeline, IntPtr pAllocator)
		{
		}

		public static void vkDestroyPipelineLayout(VkDevice device, VkPipelineLayout pipelineLayout, IntPtr pAllocator)
		{
		}

		public static void vkDestroyRenderPass(VkDevice device, VkRenderPass renderPass, IntPtr pAllocator)
		{
		}

		public static void vkDestroySampler(VkDevice device, VkSampler sampler, IntPtr pAllocator)
		{
		}

		public static void vkDestroySemaphore(VkDevice device, VkSemaphore semaphore, IntPtr pAllocator)
		{
		}

		public static void vkDestroyShaderModule(VkDevice device, VkShaderModule shaderModule, VkAllocationCallbacks* pAllocator)
		{
		}

		public static void vkDestroySurfaceKHR(VkInstance instance, VkSurfaceKHR surface, VkAllocationCallbacks* pAllocator)
		{
		}

		public static void vkDestroySwapchainKHR(VkDevice device, VkSwapchainKHR swapchain, IntPtr pAllocator)
		{
		}

		public static VkResult vkDeviceWaitIdle(VkDevice device)
		{
			return s_noDevice;
		}

		public static VkResult vkEndCommandBuffer(VkCommandBuffer commandBuffer)
		{
			return s_noDevice;
		}

		public static VkResult vkEnumerateDeviceExtensionProperties(VkPhysicalDevice physicalDevice, byte* pLayerName, ref uint pPropertyCount, VkExtensionProperties* pProperties)
		{
			pPropertyCount = default;
			return VkResult.Success;
		}

		public static VkResult vkEnumerateDeviceExtensionProperties(VkPhysicalDevice physicalDevice, byte* pLayerName, ref uint pPropertyCount, ref VkExtensionProperties pProperties)
		{
			pPropertyCount = default;
			return VkResult.Success;
		}

		public static VkResult vkEnumerateInstanceExtensionProperties(byte* pLayerName, ref uint pPropertyCount, VkExtensionProperties* pProperties)
		{
			pPropertyCount = default;
			return VkResult.Success;
		}

		public static VkResult vkEnumerateInstanceExtensionProperties(byte* pLayerName, ref uint pPropertyCount, ref VkExtensionProperties pProperties)
		{
			pPropertyCount = default;
			return VkResult.Success;
		}

		public static VkResult vkEnumeratePhysicalDevices(VkInstance instance, uint* pPhysicalDeviceCount, VkPhysicalDevice* pPhysicalDevices)
		{
			if (pPhysicalDeviceCount != null) *pPhysicalDeviceCount = 0;
			return VkResult.Success;
		}

		public static VkResult vkEnumeratePhysicalDevices(VkInstance instance, uint* pPhysicalDeviceCount, ref VkPhysicalDevice pPhysicalDevices)
		{
			if (pPhysicalDeviceCount != null) *pPhysicalDeviceCount = 0;
			return VkResult.Success;
		}

		public static void vkFreeCommandBuffers(VkDevice device, VkCommandPool commandPool, uint commandBufferCount, VkCommandBuffer* pCommandBuffers)
		{
		}

		public static void vkFreeCommandBuffers(VkDevice device, VkCommandPool commandPool, uint commandBufferCount, ref VkCommandBuffer pCommandBuffers)
		{
		}

		public static void vkFreeMemory(VkDevice device, VkDeviceMemory memory, IntPtr pAllocator)
		{
		}

		public static void vkGetDeviceQueue(VkDevice device, uint queueFamilyIndex, uint queueIndex, out VkQueue pQueue)
		{
			pQueue = default;
		}

		public static void vkGetImageMemoryRequirements(VkDevice device, VkImage image, VkMemoryRequirements* pMemoryRequirements)
		{
			if (pMemoryRequirements != null) *pMemoryRequirements = default;
		}

		public static void vkGetImageSubresourceLayout(VkDevice device, VkImage image, VkImageSubresource* pSubresource, VkSubresourceLayout* pLayout)
		{
			if (pLayout != null) *pLayout = default;
		}

		/// <summary>
		/// Gives a null pointer for every name, even when the instance is null. The real loader
		/// returns valid pointers for the global commands (vkCreateInstance,
		/// vkEnumerateInstanceExtensionProperties, vkEnumerateInstanceLayerProperties,
		/// vkEnumerateInstanceVersion and vkGetInstanceProcAddr itself) in that case.
		/// </summary>
		public static IntPtr vkGetInstanceProcAddr(VkInstance instance, byte* pName)
		{
			if (pName != null) *pName = default;
			return IntPtr.Zero;
		}

		/// <summary>
		/// The vkGetPhysicalDevice getters return void, so they cannot report failure. Here they
		/// hand back all-zero structs: memoryTypeCount and memoryHeapCount read 0, every feature
		/// flag is off, and format properties carry no supported features. With a real driver and a
		/// valid handle, these are filled with the device's values.
		/// </summary>
		public static void vkGetPhysicalDeviceFeatures(VkPhysicalDevice physicalDevice, out VkPhysicalDeviceFeatures pFeatures)
		{
			pFeatures = default;
		}

		public static void vkGetPhysicalDeviceFormatProperties(VkPhysicalDevice physicalDevice, VkFormat format, out VkFormatProperties pFormatProperties)
		{
			pFormatProperties = default;
		}

		public static void vkGetPhysicalDeviceMemoryProperties(VkPhysicalDevice physicalDevice, out VkPhysicalDeviceMemoryProperties pMemoryProperties)
		{
			pMemoryProperties = default;
		}

		public static void vkGetPhysicalDeviceProperties(VkPhysicalDevice physicalDevice, out VkPhysicalDeviceProperties pProperties)
		{
			pProperties = default;
		}

		public static void vkGetPhysicalDeviceQueueFamilyProperties(VkPhysicalDevice physicalDevice, uint* pQueueFamilyPropertyCount, out VkQueueFamilyProperties pQueueFamilyProperties)
		{
			if (pQueueFamilyPropertyCount != null) *pQueueFamilyPropertyCount = 0;
			pQueueFamilyProperties = default;
		}

		/// <summary>
		/// Where a non-null array pointer is passed, the queue family, surface format, present mode
		/// and swapchain image overloads report a count of 0 but still clear the array's first
		/// element. The real loader writes no more elements than the count it reports, so with a
		/// count of 0 it writes none.
		/// </summary>
		public static void vkGetPhysicalDeviceQueueFamilyProperties(VkPhysicalDevice physicalDevice, ref uint pQueueFamilyPropertyCount, VkQueueFamilyProperties* pQueueFamilyProperties)
		{
			pQueueFamilyPropertyCount = default;
			if (pQueueFamilyProperties != null) *pQueueFamilyProperties = default;
		}

		public static VkResult vkGetPhysicalDeviceSurfaceCapabilitiesKHR(VkPhysicalDevice physicalDevice, VkSurfaceKHR surface, out VkSurfaceCapabilitiesKHR pSurfaceCapabilities)
		{
			pSurfaceCapabilities = default;
			return s_noDevice;
		}

		public static VkResult vkGetPhysicalDeviceSurfaceFormatsKHR(VkPhysicalDevice physicalDevice, VkSurfaceKHR surface, uint* pSurfaceFormatCount, out VkSurfaceFormatKHR pSurfaceFormats)
		{
			if (pSurfaceFormatCount != null) *pSurfaceFormatCount = 0;
			pSurfaceFormats = default;
			return s_noDevice;
		}

		public static VkResult vkGetPhysicalDeviceSurfaceFormatsKHR(VkPhysicalDevice physicalDevice, VkSurfaceKHR surface, uint* pSurfaceFormatCount, VkSurfaceFormatKHR* pSurfaceFormats)
		{
			if (pSurfaceFormatCount != null) *pSurfaceFormatCount = 0;
			if (pSurfaceFormats != null) *pSurfaceFormats = default;
			return s_noDevice;
		}

		public static VkResult vkGetPhysicalDeviceSurfacePresentModesKHR(VkPhysicalDevice physicalDevice, VkSurfaceKHR surface, uint* pPresentModeCount, out VkPresentModeKHR pPresentModes)
		{
			if (pPresentModeCount != null) *pPresentModeCount = 0;
			pPresentModes = default;
			return s_noDevice;
		}

		public static VkResult vkGetPhysicalDeviceSurfacePresentModesKHR(VkPhysicalDevice physicalDevice, VkSurfaceKHR surface, uint* pPresentModeCount, VkPresentModeKHR* pPresentModes)
		{
			if (pPresentModeCount != null) *pPresentModeCount = 0;
			if (pPresentModes != null) *pPresentModes = default;
			return s_noDevice;
		}

		public static VkResult vkGetPhysicalDeviceSurfaceSupportKHR(VkPhysicalDevice physicalDevice, uint queueFamilyIndex, VkSurfaceKHR surface, out VkBool32 pSupported)
		{
			pSupported = default;
			return s_noDevice;
		}

		public static VkResult vkGetSwapchainImagesKHR(VkDevice device, VkSwapchainKHR swapchain, uint* pSwapchainImageCount, out VkImage pSwapchainImages)
		{
			if (pSwapchainImageCount != null) *pSwapchainImageCount = 0;
			pSwapchainImages = default;
			return s_noDevice;
		}

		public static VkResult vkGetSwapchainImagesKHR(VkDevice device, VkSwapchainKHR swapchain, uint* pSwapchainImageCount, VkImage* pSwapchainImages)
		{
			if (pSwapchainImageCount != null) *pSwapchainImageCount = 0;
			if (pSwapchainImages != null) *pSwapchainImages = default;
			return s_noDevice;
		}

		public static VkResult vkMapMemory(VkDevice device, VkDeviceMemory memory, ulong offset, ulong size, uint flags, void** ppData)
		{
			if (ppData != null) *ppData = default;
			return s_noDevice;
		}

		public static void vkCmdResetQueryPool(VkCommandBuffer commandBuffer, VkQueryPool queryPool, uint firstQuery, uint queryCount)
		{
		}

		public static void vkCmdWriteTimestamp(VkCommandBuffer commandBuffer, VkPipelineStageFlags pipelineStage, VkQueryPool queryPool, uint query)
		{
		}

		public static VkResult vkCreateQueryPool(VkDevice device, VkQueryPoolCreateInfo* pCreateInfo, VkAllocationCallbacks* pAllocator, out VkQueryPool pQueryPool)
		{
			pQueryPool = default;
			return s_noDevice;
		}

		public static void vkDestroyQueryPool(VkDevice device, VkQueryPool queryPool, VkAllocationCallbacks* pAllocator)
		{
		}

		public static VkResult vkGetQueryPoolResults(VkDevice device, VkQueryPool queryPool, uint firstQuery, uint queryCount, UIntPtr dataSize, void* pData, ulong stride, VkQueryResultFlags flags)
		{
			return s_noDevice;
		}

		public static VkResult vkQueuePresentKHR(VkQueue queue, VkPresentInfoKHR* pPresentInfo)
		{
			return s_noDevice;
		}

		public static VkResult vkQueueSubmit(VkQueue queue, uint submitCount, VkSubmitInfo* pSubmits, VkFence fence)
		{
			return s_noDevice;
		}

		public static VkResult vkQueueWaitIdle(VkQueue queue)
		{
			return s_noDevice;
		}

		public static VkResult vkResetCommandBuffer(VkCommandBuffer commandBuffer, VkCommandBufferResetFlags flags)
		{
			return s_noDevice;
		}

		public static VkResult vkResetFences(VkDevice device, uint fenceCount, VkFence* pFences)
		{
			return s_noDevice;
		}

		public static void vkUnmapMemory(VkDevice device, VkDeviceMemory memory)
		{
		}

		public static void vkUpdateDescriptorSets(VkDevice device, uint descriptorWriteCount, ref VkWriteDescriptorSet pDescriptorWrites, uint descriptorCopyCount, IntPtr pDescriptorCopies)
		{
		}

		public static void vkUpdateDescriptorSets(VkDevice device, uint descriptorWriteCount, ref VkWriteDescriptorSet pDescriptorWrites, uint descriptorCopyCount, IntPtr* pDescriptorCopies)
		{
		}

		public static VkResult vkWaitForFences(VkDevice device, uint fenceCount, VkFence* pFences, VkBool32 waitAll, ulong timeout)
		{
			return s_noDevice;
		}
	}
}
