using System;
using Vulkan;

namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// Used while instrumentation is off or the graphics queue has no timestamps: records no
    /// queries, holds no Vulkan objects and reports no render time.
    /// </summary>
    public class VulkanInstrumentationDummy : IVulkanInstrumentation
    {
        public void Init(DVkInstance instance, uint framesInFlightCount)
        {
        }

        public void RecordFrameBegin(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
        }

        public void RecordFrameEnd(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
        }

        public void ResetQueries(VkCommandBuffer cmdBuffer, uint frameIndex)
        {
        }

        public void RetrieveResults(VkDevice device, uint frameIndex)
        {
        }

        public void Dispose(VkDevice device)
        {
        }

        // Nothing is measured, so no frame has a render time.
        public TimeSpan GetMostRecentRenderTime() => TimeSpan.Zero;

        public TimeSpan GetPercentileRenderTime(float percentile) => TimeSpan.Zero;
    }
}
