/*
 * Wraps one or more Vulkan fences that are always waited on and reset together, and carries
 * callbacks that run once the fenced GPU work has finished. Wait blocks with no practical timeout,
 * then runs and clears the queued actions; Dispose idles the whole device, runs any remaining
 * actions and destroys the fences. A wait that fails is reported with the swapchain and device
 * state and then thrown.
 */
using System;
using System.Collections.Generic;
using Common.Droid.VKRenderer.DVkCore;
using Common.Utilities;
using Vulkan;

namespace Common.Droid.VKRenderer
{
    public class DVkFence
    {
        /// <summary>
        /// Every native call pins element 0, so the array must hold at least one fence.
        /// </summary>
        private readonly VkFence[] _fences;
        public VkFence[] VkFenceArray => _fences;
        private readonly DVkInstance _dVkInstance;
        /// <summary>
        /// Actions queued with AddFencedAction; each runs exactly once, either after a Wait or on
        /// Dispose, and the list is then emptied.
        /// </summary>
        private readonly List<Action> _fencedActions = new List<Action>();
        private bool _disposed;

        public DVkFence(DVkInstance dVkInstance, VkFence[] fences)
        {
            _dVkInstance = dVkInstance;
            _fences = fences;
        }

        public unsafe void Wait()
        {
            if (_disposed)
                throw new Exception("Cannot wait on disposed fence!");

            // Waits for all fences (waitAll true), with ulong.MaxValue as the timeout; only the
            // first fence is passed on for the error report.
            fixed (VkFence* fences = &_fences[0])
                Validate(VulkanNative.vkWaitForFences(_dVkInstance.Device, (uint)_fences.Length, fences,
                    VkBool32.True, ulong.MaxValue), _dVkInstance, _fences[0]);

            // The actions run only after the wait has returned, so the GPU work they depend on has
            // completed.
            InvokeFencedActions();
        }

        public unsafe void Reset()
        {
            if (_disposed)
                throw new Exception("Cannot reset disposed fence!");

            // The reset result is not checked.
            fixed (VkFence* fences = &_fences[0])
                VulkanNative.vkResetFences(_dVkInstance.Device, (uint)_fences.Length, fences);
        }

        public void AddFencedAction(Action a)
        {
            if (_disposed)
                throw new Exception("Cannot add actions to disposed fence!");
            
            _fencedActions.Add(a);
        }
        
        /// <summary>
        /// The order matters: idle the device, run the pending actions, then destroy the fences,
        /// which are marked disposed only at the end.
        /// </summary>
        public void Dispose()
        {
            // Wait for fences to finish, then destroy.
            // Need to wait in case a FencedAction was added to the fence.
            _dVkInstance.Device.WaitForDeviceIdle();
            InvokeFencedActions();
            foreach (var fence in _fences)
                VulkanNative.vkDestroyFence(_dVkInstance.Device, fence, IntPtr.Zero);

            _disposed = true;
        }

        void InvokeFencedActions()
        {
            _fencedActions.ForEach(a => a.Invoke());
            _fencedActions.Clear();
        }

        /// <summary>
        /// Success and SuboptimalKHR are accepted. Any other result disables Vulkan use, reports
        /// the swapchain, device and app state, and throws.
        /// </summary>
        static void Validate(VkResult res, DVkInstance vulkanInstance, VkFence? fence)
        {
            switch (res)
            {
                case VkResult.Success:
                case VkResult.SuboptimalKHR:
                    return;
            }
            VulkanUtilities.IsVulkanUserEnabled = false;
            var extraInfos = new List<string>();
            extraInfos.Add("There are " + vulkanInstance.Swapchain.SwapchainImages.Length + " images in the swapchain."); 
            extraInfos.Add("The size of the Swapchain image is " + vulkanInstance.Swapchain.IdentityDisplayExtent.width + " / " + vulkanInstance.Swapchain.IdentityDisplayExtent.height);
            extraInfos.Add("The size of the Vulkan instance is " + vulkanInstance.Width + " / " + vulkanInstance.Height);
            extraInfos.Add("The Swapchain image is rotated by " + vulkanInstance.Swapchain.PreRotation + " degree ");
            extraInfos.Add("The Vulkan physical device is NULL: " + (vulkanInstance.PhysicalDevice == VkPhysicalDevice.Null));
            extraInfos.Add("The Vulkan logical device is NULL: " + (vulkanInstance.Device == VkDevice.Null));
            extraInfos.Add("The Fence is NULL: " + (fence == VkFence.Null));
            if (Xamarin.Forms.Application.Current is ExtendedApplication app)
                extraInfos.Add("The FieldApp is running in the foreground: " + app.IsAppInForeground);
            CrashReporting.ReportError("Failed to wait or reset the Fences with the error code: " + res, extraInfos.ToArray());
            throw new Exception("Failed to wait or reset the Fences!");
        }
    }
}
