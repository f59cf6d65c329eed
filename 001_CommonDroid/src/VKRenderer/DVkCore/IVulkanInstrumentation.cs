using Common.DependencyServices;
using System.Linq;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// Callback interface for managing Vulkan query pool operations
    /// </summary>
    public interface IVulkanInstrumentation : IInstrumentation
    {
        /// <summary>
        /// Creates query pools and initializes per-frame tracking for Vulkan timestamps and pipeline statistics.
        /// </summary>
        /// <param name="instance">The Vulkan instance wrapper that provides access to device and physical device</param>
        /// <param name="framesInFlightCount">The maximum number of frames that can be in flight simultaneously</param>
        void Init(DVkInstance instance, uint framesInFlightCount);

        /// <summary>
        /// Records the beginning of a frame by writing a start timestamp to the command buffer.
        /// </summary>
        /// <param name="cmdBuffer">The command buffer that will record the frame start timestamp</param>
        /// <param name="frameIndex">The index of the current frame being processed</param>
        void RecordFrameBegin(VkCommandBuffer cmdBuffer, uint frameIndex);

        /// <summary>
        /// Records the end of a frame by writing an end timestamp and beginning pipeline statistics collection.
        /// </summary>
        /// <param name="cmdBuffer">The command buffer that will record the frame end timestamp and begin statistics collection</param>
        /// <param name="frameIndex">The index of the current frame being processed</param>
        void RecordFrameEnd(VkCommandBuffer cmdBuffer, uint frameIndex);

        /// <summary>
        /// Resets the query pools for a specific frame to prepare for new measurements.
        /// </summary>
        /// <param name="cmdBuffer">The command buffer that will record the query pool resets</param>
        /// <param name="frameIndex">The index of the frame whose queries should be reset</param>
        void ResetQueries(VkCommandBuffer cmdBuffer, uint frameIndex);

        /// <summary>
        /// Retrieves and processes the results from completed queries for a specific frame.
        /// </summary>
        /// <param name="device">The Vulkan logical device from which to retrieve query results</param>
        /// <param name="frameIndex">The index of the frame whose query results should be retrieved</param>
        void RetrieveResults(VkDevice device, uint frameIndex);

        /// <summary>
        /// Releases all Vulkan query pool resources and cleans up internal data structures.
        /// </summary>
        /// <param name="device">The Vulkan logical device used to destroy the query pools</param>
        void Dispose(VkDevice device);
    }
}
