using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Holds the present queue only; it keeps no sync objects and owns nothing that needs disposal.
    /// </summary>
    public class DVkPresentQueue
    {
        private readonly DVkQueue _baseQueue;

        public DVkPresentQueue(DVkDevice device, uint queueFamilyIndex, uint queueIndex = 0)
        {
            _baseQueue = new DVkQueue(device, queueFamilyIndex, queueIndex);
        }
        
        /// <summary>
        /// Presents the swapchain image once the wait semaphores are signalled; the result tells
        /// the caller whether the swapchain is out of date.
        /// </summary>
        public unsafe VkResult Submit(DVkSwapchain swapchain, uint imageIndex, VkSemaphore[] waitSemaphores)
        {
            VkSwapchainKHR vkSwapchain = swapchain;
            var presentInfo = new VkPresentInfoKHR
            {
                sType = VkStructureType.PresentInfoKHR,
                swapchainCount = 1,
                pSwapchains = &vkSwapchain,
                pImageIndices = &imageIndex
            };

            fixed (VkSemaphore* waitSemaphorePtr = waitSemaphores)
            {
                presentInfo.waitSemaphoreCount = (uint)(waitSemaphores?.Length ?? 0);
                presentInfo.pWaitSemaphores = waitSemaphorePtr;

                // Locked like the graphics queue's submit: the queue needs external sync.
                lock (_baseQueue)
                    return VulkanNative.vkQueuePresentKHR(_baseQueue, &presentInfo);
            }
        }

        // Implicit cast so VulkanQueue can act as VkQueue while retaining internal readonly
        public static implicit operator VkQueue(DVkPresentQueue queue) => queue._baseQueue;
        public static implicit operator DVkQueue(DVkPresentQueue queue) => queue._baseQueue;
    }
}
