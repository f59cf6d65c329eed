/*
 * Wraps a Vulkan command pool together with a stack of primary command buffers that are allocated
 * in growing batches and reused, plus a cache that keeps one such pool per integer index. Callers
 * pop a buffer with RequestCommandBuffer and hand it back through ReturnCommandBuffer. The buffer
 * goes back on the stack only when the given fence runs its fenced actions, not at the time of the
 * call. Dispose frees the buffers currently on the stack, destroys the pool and sets the handle to
 * null, so later requests throw.
 */
using System;
using System.Collections.Concurrent;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    public class CommandPoolManager : IDisposable
    {
        private DVkInstance _dVkInstance;
        private readonly System.Collections.Generic.Dictionary<int, DVkCommandPool> _commandPools = new();

        public CommandPoolManager(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
        }

        /// <summary>
        /// Creates a pool the first time an index is seen, starting with 4 buffers instead of the
        /// default 32, and returns the same instance for that index on every later call.
        /// </summary>
        public DVkCommandPool RequestCommandPool(int index)
        {
            if (!_commandPools.ContainsKey(index))
            {
                _commandPools.Add(index, new DVkCommandPool(_dVkInstance, 4));
            }

            return _commandPools[index];
        }

        public void Dispose()
        {
            foreach (var commandPool in _commandPools)
            {
                commandPool.Value.Dispose();
            }
        }
    }

    public class DVkCommandPool : IDisposable
    {
        /// <summary>
        /// Size of the next batch, set to twice the last batch size. For example, a pool built with
        /// 4 allocates 4 now, then 8 when the stack runs empty, then 16.
        /// </summary>
        private uint _nextBufferArrayAllocationSize;
        private VkCommandPool _commandPool;

        private readonly DVkInstance _dVkInstance;
        private readonly ConcurrentStack<VkCommandBuffer> _commandBuffers;

        public DVkCommandPool(DVkInstance dVkInstance, uint minimumBufferAllocations = 32)
        {
            _dVkInstance = dVkInstance;
            _commandBuffers = new ConcurrentStack<VkCommandBuffer>();

            DVkHelpers.CreateCommandPool(dVkInstance, false, out _commandPool);
            AllocateCommandBuffers(minimumBufferAllocations);
        }

        public VkCommandBuffer RequestCommandBuffer()
        {
            if (_commandPool == VkCommandPool.Null)
            {
                throw new Exception("Failed to retrieve command buffer: command pool has been disposed!");
            }

            // Only the refill is under the lock, so two callers that both see an empty stack
            // cannot both allocate a new batch.
            lock (_commandBuffers)
            {
                if (_commandBuffers.Count == 0)
                {
                    AllocateCommandBuffers(_nextBufferArrayAllocationSize);
                }
            }

            var startTime = DateTime.Now;
            var result = VkCommandBuffer.Null;
            // The pop happens outside the lock, so another thread can empty the stack between the
            // refill and this pop. In that case the loop spins and retries for up to two seconds
            // before throwing.
            while (!_commandBuffers.TryPop(out result))
            {
                if ((DateTime.Now - startTime).TotalSeconds > 2)
                {
                    throw new Exception("Failed to acquire command buffer: timed out!");
                }
            }

            return result;
        }

        public void ReturnCommandBuffer(VkCommandBuffer commandBuffer, DVkFence fence)
        {
            // Nothing is pushed now. The push is registered on the fence, so the buffer cannot be
            // handed out again until the fence runs its fenced actions.
            fence.AddFencedAction(() => _commandBuffers.Push(commandBuffer));
        }

        ~DVkCommandPool()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_commandPool == VkCommandPool.Null)
            {
                return;
            }

            // Takes a snapshot of the stack and frees all of its buffers in one call, passing the
            // first element by ref as the start of the array.
            var commandBuffers = _commandBuffers.ToArray();
            if (commandBuffers.Length > 0)
            {
                VulkanNative.vkFreeCommandBuffers
                    (_dVkInstance.Device, _commandPool, (uint)commandBuffers.Length, ref commandBuffers[0]);
            }

            VulkanNative.vkDestroyCommandPool(_dVkInstance.Device, _commandPool, IntPtr.Zero);

            _commandBuffers.Clear();
            // A null handle marks the pool as disposed, which makes repeated Dispose calls
            // (including the finalizer's) return early and makes RequestCommandBuffer throw.
            _commandPool = VkCommandPool.Null;
        }

        /// <summary>
        /// bufferCount must be at least one, because element 0 of the array is passed to Vulkan as
        /// the output start.
        /// </summary>
        private void AllocateCommandBuffers(uint bufferCount)
        {
            var commandBuffers = new VkCommandBuffer[bufferCount];
            var allocInfo = new VkCommandBufferAllocateInfo
            {
                sType = VkStructureType.CommandBufferAllocateInfo,
                commandPool = _commandPool,
                level = VkCommandBufferLevel.Primary,
                commandBufferCount = bufferCount
            };

            // Vulkan writes all bufferCount handles into the array through the reference to its
            // first element.
            DVkHelpers.AssertSuccess(
                VulkanNative.vkAllocateCommandBuffers(_dVkInstance.Device, ref allocInfo, out commandBuffers[0]),
                "Failed to allocate command buffers!");
            foreach (var commandBuffer in commandBuffers)
            {
                _commandBuffers.Push(commandBuffer);
            }

            _nextBufferArrayAllocationSize = bufferCount * 2;
        }

        /// <summary>
        /// Lets the wrapper be passed wherever a raw VkCommandPool is expected. After Dispose this
        /// yields VkCommandPool.Null.
        /// </summary>
        public static implicit operator VkCommandPool(DVkCommandPool dVkCommandPool) => dVkCommandPool._commandPool;
    }
}
