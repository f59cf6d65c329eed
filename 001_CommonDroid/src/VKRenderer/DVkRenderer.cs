/*
 * Base for renderers that draw through a shared DVkInstance and expose its swapchain and size.
 * SetInstance swaps the instance and has the subclass rebuild its pipelines.
 */
#region Using Directives

using System;
using RalsaRo.Geometry2D;
using Common.Droid.VKRenderer.DVkCore;

#endregion

namespace Common.Droid.VKRenderer
{
    public abstract class DVkRenderer : IDisposable
    {
        public DVkInstance VulkanInstance;

        public DVkSwapchain VulkanSwapchain => VulkanInstance.Swapchain;

        public AABS ViewPort;

        public uint Width => VulkanInstance.Width;

        public uint Height => VulkanInstance.Height;

        protected DVkRenderer(DVkInstance instance)
        {
            VulkanInstance = instance;
        }

        public void SetInstance(DVkInstance instance)
        {
            VulkanInstance = instance;
            // Pipelines are rebuilt only if the new instance already has a swapchain to build
            // against.
            if (VulkanSwapchain != null) RecreatePipeline();
        }

        public abstract void Dispose();

        public abstract void RecreatePipeline();
    }
}
