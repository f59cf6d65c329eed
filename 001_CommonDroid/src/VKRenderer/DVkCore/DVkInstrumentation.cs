/*
 * Times each frame on the GPU. Init creates a query pool with two timestamp slots per frame in
 * flight. For each frame, the command buffer must reset that frame's pair, write the begin stamp,
 * then write the end stamp. RetrieveResults later reads the pair, turns the tick difference into a
 * TimeSpan and appends it to a rolling list of at most 100 entries. The flags in _frameRecorded
 * tie these calls together, and the list is guarded by a lock shared by the writer and the
 * getters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// Measures the GPU time of each frame with two timestamp queries per frame in flight (one at
    /// the start, one at the end of the frame's commands) and keeps the most recent results.
    /// </summary>
    public class DVkInstrumentation : IVulkanInstrumentation
    {
        private const int MaxRecordedFrames = 100;
        private const uint QueriesPerFrame = 2;

        private VkQueryPool _timestampPool = VkQueryPool.Null;
        private bool[] _frameRecorded = Array.Empty<bool>();
        private float _timestampPeriod;
        private ulong _timestampMask;
        private readonly List<TimeSpan> _renderTimes = new();

        public unsafe void Init(DVkInstance instance, uint framesInFlightCount)
        {
            vkGetPhysicalDeviceProperties(instance.PhysicalDevice, out var properties);
            // Nanoseconds per timestamp tick.
            _timestampPeriod = properties.limits.timestampPeriod;

            // Only the valid bits of a timestamp count; the rest are undefined.
            var validBits = instance.QueueFamilies.GraphicsFamilyProperties.timestampValidBits;
            // With 36 valid bits the mask is 2^36 - 1; the 64-bit case is handled apart because
            // shifting a ulong by 64 wraps to a shift of 0.
            _timestampMask = validBits >= 64 ? ulong.MaxValue : (1UL << (int)validBits) - 1;

            var createInfo = new VkQueryPoolCreateInfo
            {
                sType = VkStructureType.QueryPoolCreateInfo,
                queryType = VkQueryType.Timestamp,
                queryCount = framesInFlightCount * QueriesPerFrame
            };

            DVkHelpers.AssertSuccess(vkCreateQueryPool(instance.Device, &createInfo, null, out _timestampPool), "Failed to create timestamp query pool!");
            _frameRecorded = new bool[framesInFlightCount];
        }

        public void ResetQueries(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
            vkCmdResetQueryPool(cmdBuffer, _timestampPool, frameIndex * QueriesPerFrame, QueriesPerFrame);
            // Clearing the flag here keeps RetrieveResults from reading a pair that has just been
            // reset but not written yet.
            _frameRecorded[frameIndex] = false;
        }

        public void RecordFrameBegin(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
            vkCmdWriteTimestamp(cmdBuffer, VkPipelineStageFlags.TopOfPipe, _timestampPool, frameIndex * QueriesPerFrame);
        }

        public void RecordFrameEnd(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
            vkCmdWriteTimestamp(cmdBuffer, VkPipelineStageFlags.BottomOfPipe, _timestampPool, frameIndex * QueriesPerFrame + 1);
            // The flag marks the end stamp as recorded into the command buffer, not as executed by
            // the GPU.
            _frameRecorded[frameIndex] = true;
        }

        public unsafe void RetrieveResults(VkDevice device, uint frameIndex)
        {
            // A frame that never reached its end timestamp has no result to read.
            if (!_frameRecorded[frameIndex])
            {
                return;
            }

            var timestamps = stackalloc ulong[(int)QueriesPerFrame];
            var result = vkGetQueryPoolResults(device, _timestampPool, frameIndex * QueriesPerFrame, QueriesPerFrame,
                (UIntPtr)(QueriesPerFrame * sizeof(ulong)), timestamps, sizeof(ulong), VkQueryResultFlags._64);

            // The flag is cleared before the result check, so a pair whose results are not
            // available yet is dropped and never read again; without a wait flag the call returns
            // a non-success code in that case.
            _frameRecorded[frameIndex] = false;
            if (result != VkResult.Success)
            {
                return;
            }

            // Masking before and after the subtraction keeps the difference right when the counter
            // wraps within the valid bits.
            var ticks = ((timestamps[1] & _timestampMask) - (timestamps[0] & _timestampMask)) & _timestampMask;
            var nanoseconds = ticks * (double)_timestampPeriod;

            lock (_renderTimes)
            {
                // TimeSpan ticks are 100 ns: 2,000,000 GPU ticks at a period of 1.0 ns give
                // 2,000,000 ns, which is 20,000 ticks, or 2 ms.
                _renderTimes.Add(TimeSpan.FromTicks((long)(nanoseconds / 100)));
                if (_renderTimes.Count > MaxRecordedFrames)
                {
                    _renderTimes.RemoveAt(0);
                }
            }
        }

        public unsafe void Dispose(VkDevice device)
        {
            if (_timestampPool != VkQueryPool.Null)
            {
                vkDestroyQueryPool(device, _timestampPool, null);
                _timestampPool = VkQueryPool.Null;
            }

            lock (_renderTimes)
            {
                _renderTimes.Clear();
            }
        }

        public TimeSpan GetMostRecentRenderTime()
        {
            lock (_renderTimes)
            {
                return _renderTimes.Count > 0 ? _renderTimes[^1] : TimeSpan.Zero;
            }
        }

        public TimeSpan GetPercentileRenderTime(float percentile)
        {
            lock (_renderTimes)
            {
                if (_renderTimes.Count == 0)
                {
                    return TimeSpan.Zero;
                }

                var sorted = _renderTimes.OrderBy(t => t).ToList();
                // Nearest-rank percentile: with 10 times and percentile 0.5, Ceiling(5) - 1 = 4
                // picks the fifth smallest; percentile 0 gives -1, which the clamp below turns
                // into the smallest.
                var index = (int)Math.Ceiling(Math.Clamp(percentile, 0f, 1f) * sorted.Count) - 1;
                return sorted[Math.Clamp(index, 0, sorted.Count - 1)];
            }
        }
    }
}
