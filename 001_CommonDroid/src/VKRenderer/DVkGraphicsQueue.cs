/*
 * Wraps the device's graphics queue together with pools of fences and semaphores keyed by a
 * caller-chosen signal index. Submit takes the fence and semaphore for that index, sends the
 * command buffers, and returns both, so the caller can hand the semaphore to presentation and wait
 * on the fence on the CPU. Access to the underlying queue is serialised with a lock on the base
 * queue. Dispose, and also ResetAllSyncObjects, release both pools.
 */
using System;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    public class DVkGraphicsQueue : IDisposable
    {
        private readonly DVkInstance _dVkInstance;
        private readonly DVkQueue _baseQueue;

        private readonly FenceManager _fenceManager;
        private readonly SemaphoreManager _semaphoreManager;

        /// <summary>
        /// queueIndex defaults to 0, the first queue of the family.
        /// </summary>
        public DVkGraphicsQueue(DVkInstance dVkInstance, DVkDevice device, uint queueFamilyIndex,
            uint queueIndex = 0)
        {
            _dVkInstance = dVkInstance;
            _baseQueue = new DVkQueue(device, queueFamilyIndex, queueIndex);
            
            _fenceManager = new FenceManager(_dVkInstance);
            _semaphoreManager = new SemaphoreManager(_dVkInstance);
        }

        public VkSemaphore[] GetSemaphore(uint signalIndex)
            => _semaphoreManager.GetSemaphore(signalIndex);

        /// <summary>
        /// The fence is created on first request for an index; initialState applies only to that
        /// creation.
        /// </summary>
        public DVkFence GetFence(uint signalIndex, VkFenceCreateFlags initialState = VkFenceCreateFlags.Signaled)
            => _fenceManager.GetFence(signalIndex, initialState);

        /// <summary>
        /// commandBuffers must be non-empty, because element 0 is pinned. Only the first semaphore
        /// in the returned array is signalled.
        /// </summary>
        public unsafe (VkSemaphore[], DVkFence) Submit(VkCommandBuffer[] commandBuffers, uint signalIndex, VkSemaphore[] waitSemaphores)
        {
            var signalFence = GetFence(signalIndex);
            var signalSemaphore = GetSemaphore(signalIndex);
            // With no wait semaphores, the mask pointer is set but waitSemaphoreCount stays 0, so
            // it is not read.
            var flags = VkPipelineStageFlags.ColorAttachmentOutput;

            fixed (VkSemaphore* semaphorePtr = &signalSemaphore[0])
            fixed (VkCommandBuffer* commandBufferPtr = &commandBuffers[0])
            {
                var submitInfo = new VkSubmitInfo
                {
                    sType = VkStructureType.SubmitInfo,
                    signalSemaphoreCount = 1,
                    pSignalSemaphores = semaphorePtr,
                    commandBufferCount = (uint)commandBuffers.Length,
                    pCommandBuffers = commandBufferPtr,
                    pWaitDstStageMask = &flags
                };

                // Builds one stage mask per wait semaphore, all ColorAttachmentOutput; two
                // semaphores give [ColorAttachmentOutput, ColorAttachmentOutput].
                if (waitSemaphores != null && waitSemaphores.Length > 0)
                {
                    var waitStages = new VkPipelineStageFlags[waitSemaphores.Length];
                    for (var i = 0; i < waitStages.Length; i++)
                        waitStages[i] = flags;

                    fixed (VkSemaphore* waitSemaphorePtr = &waitSemaphores[0])
                    fixed (VkPipelineStageFlags* waitStagePtr = &waitStages[0])
                    {
                        submitInfo.waitSemaphoreCount = (uint)waitSemaphores.Length;
                        submitInfo.pWaitSemaphores = waitSemaphorePtr;
                        submitInfo.pWaitDstStageMask = waitStagePtr;

                        // The submit happens inside the fixed blocks so every pointer in
                        // submitInfo is still pinned; the lock keeps other threads off the queue.
                        lock (_baseQueue)
                            DVkHelpers.AssertSuccess(VulkanNative.vkQueueSubmit(_baseQueue, 1, &submitInfo, signalFence.VkFenceArray[0]), "Failed to submit to graphics queue!");
                    }
                }
                else
                {
                    lock (_baseQueue)
                        DVkHelpers.AssertSuccess(VulkanNative.vkQueueSubmit(_baseQueue, 1, &submitInfo, signalFence.VkFenceArray[0]), "Failed to submit to graphics queue!");
                }
                
                // The fence is not reset here; Vulkan requires an unsignaled fence at submit, so a
                // fence created signaled must first go through ResetFence.
                return (signalSemaphore, signalFence);
            }
        }
        
        public void ResetSemaphore(uint index)
            => _semaphoreManager.ResetSemaphore(_baseQueue!, index);
        
        public void ResetFence(uint index)
            => _fenceManager.ResetFence(index);
        
        /// <summary>
        /// The fence manager clears its dictionary on Dispose, so later GetFence calls create new
        /// fences.
        /// </summary>
        public void ResetAllSyncObjects()
        {
            _fenceManager.Dispose();
            _semaphoreManager.Dispose();
        }

        public void Dispose()
        {
            _fenceManager.Dispose();
            _semaphoreManager.Dispose();
        }
        
        // Implicit cast so VulkanQueue can act as VkQueue while retaining internal readonly
        public static implicit operator VkQueue(DVkGraphicsQueue queue) => queue._baseQueue;
        /// <summary>
        /// Also exposes the wrapped DVkQueue for callers that need the wrapper instead of the raw
        /// handle.
        /// </summary>
        public static implicit operator DVkQueue(DVkGraphicsQueue queue) => queue._baseQueue;
    }
}
