/*
 * Lazily creates and caches one single-fence DVkFence per uint index, so repeated requests for an
 * index share one fence. Reset and Dispose apply to the cached fences.
 */
using System;
using System.Collections.Generic;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    public class FenceManager : IDisposable
    {
        private readonly DVkInstance _dVkInstance;

        private readonly Dictionary<uint, DVkFence> _fences = new Dictionary<uint, DVkFence>();

        public FenceManager(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
        }

        /// <summary>
        /// An existing index returns early, so the initialState of later calls is ignored.
        /// </summary>
        public unsafe void CreateFence(uint index, VkFenceCreateFlags initialState = VkFenceCreateFlags.Signaled)
        {
            if (_fences.ContainsKey(index))
                return;
            
            VkFenceCreateInfo createInfo = new VkFenceCreateInfo
            {
                sType = VkStructureType.FenceCreateInfo,
                flags = initialState
            };

            VkFence fence = default;
            DVkHelpers.AssertSuccess(VulkanNative.vkCreateFence(_dVkInstance.Device, &createInfo, IntPtr.Zero, out fence), "Failed to create semaphore!");
            
            // Each cached DVkFence wraps exactly one Vulkan fence.
            _fences[index] = new DVkFence(_dVkInstance, new VkFence[]{ fence });
        }
        
        public DVkFence GetFence(uint index, VkFenceCreateFlags initialState = VkFenceCreateFlags.Signaled)
        {
            if (!_fences.ContainsKey(index))
                CreateFence(index, initialState);
            
            return _fences[index];
        }
        
        /// <summary>
        /// A missing index is created in initialState and not reset: ResetFence(3) on an empty
        /// manager yields a signaled fence by default.
        /// </summary>
        public void ResetFence(uint index, VkFenceCreateFlags initialState = VkFenceCreateFlags.Signaled)
        {
            if (!_fences.ContainsKey(index))
            {
                CreateFence(index, initialState);
                return;
            }
            
            _fences[index].Reset();
        }
        
        /// <summary>
        /// Each fence's Dispose idles the device and runs its pending actions before destroying it.
        /// </summary>
        public void Dispose()
        {
            foreach (var fence in _fences.Values)
                fence.Dispose();
            
            _fences.Clear();
        }
    }
}
