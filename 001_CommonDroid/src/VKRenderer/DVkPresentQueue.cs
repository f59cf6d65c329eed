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
        
        // Implicit cast so VulkanQueue can act as VkQueue while retaining internal readonly
        public static implicit operator VkQueue(DVkPresentQueue queue) => queue._baseQueue;
        public static implicit operator DVkQueue(DVkPresentQueue queue) => queue._baseQueue;
    }
}
