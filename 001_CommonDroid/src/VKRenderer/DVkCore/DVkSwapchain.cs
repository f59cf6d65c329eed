/*
 * Owns the Vulkan swapchain for the renderer. It builds the swapchain from the surface's
 * capabilities and the preferences in SwapchainImageInfo, rebuilds it on request, hands out images
 * for rendering and tears it down. Creation and recreation share one path: it first idles the
 * device queues and disposes the semaphore, image and framebuffer managers, then creates the new
 * swapchain with the previous handle as oldSwapchain, and destroys that handle afterwards. The
 * surface's current transform sets PreRotation and decides whether width and height are swapped.
 * AcquireNextImage pairs each acquire with a semaphore keyed by signalIndex, and Validate turns
 * image-query failures into a crash report and an exception.
 */
using System;
using System.Collections.Generic;
using Common.Utilities;
using Vulkan;
using Vulkan.Xlib;
using static Vulkan.VulkanNative;
using Application = Xamarin.Forms.Application;

namespace Common.Droid.VKRenderer.DVkCore
{
    public class DVkSwapchain
    {
        /// <summary>
        /// Supplies the device, physical device, surface and requested width and height that every
        /// creation or recreation reads.
        /// </summary>
        private readonly DVkInstance _dVkInstance;
        /// <summary>
        /// Provides a semaphore per signal index for image acquisition; PrepareSwapchainDisposal
        /// disposes it on every recreation and on Dispose.
        /// </summary>
        private readonly SemaphoreManager _semaphoreManager;
        //Preferences, can be adjusted at run-time to manually recreate the swapchain
        public SwapchainImageInfo SwapchainImageInfo = new SwapchainImageInfo();

        /// <summary>
        /// Current handle; it is VkSwapchainKHR.Null after Dispose, and while live it is passed as
        /// oldSwapchain on the next recreation.
        /// </summary>
        public VkSwapchainKHR VkSwapchainKHR;
        public VkFormat SwapChainImageFormat;
        /// <summary>
        /// Extent the swapchain images were created with, with width and height already swapped for
        /// 90 and 270 degree transforms; Width and Height read from this.
        /// </summary>
        public VkExtent2D SwapChainExtent;
        /// <summary>
        /// Extent chosen before any rotation swap, used in Validate's diagnostic messages.
        /// </summary>
        public VkExtent2D IdentityDisplayExtent;
        public VkImage[] SwapchainImages;
        /// <summary>
        /// Rotation in radians set by SetOrientation: 0, -π/2 or -3π/2.
        /// </summary>
        public float PreRotation;

        public uint Width => SwapChainExtent.width;
        public uint Height => SwapChainExtent.height;

        /// <summary>
        /// Creates no swapchain; one of the CreateOrRecreate methods has to run before
        /// AcquireNextImage can be used.
        /// </summary>
        public DVkSwapchain(DVkInstance instance)
        {
            _dVkInstance = instance;
            _semaphoreManager = new SemaphoreManager(_dVkInstance);
        }

        /// <summary>
        /// Rebuilds with the object currently held in SwapchainImageInfo, so edits made to that
        /// object take effect here.
        /// </summary>
        public void CreateOrRecreateSwapChain()
        {
            CreateOrRecreateSwapChain(this.SwapchainImageInfo);
        }

        /// <summary>
        /// Replaces the preferences with a new object built from the resource's format, layer count
        /// and usage flags, so the swapchain images follow that resource's description.
        /// </summary>
        public void CreateOrRecreateSwapchainFromImageResource(PhysicalImageResource physicalImageResource)
        {
            this.SwapchainImageInfo = new SwapchainImageInfo()
            {
                PreferredFormat = physicalImageResource.Format,
                ImageLayers = physicalImageResource.Layers,
                ImageUsage = physicalImageResource.UsageFlags
            };
            
            CreateOrRecreateSwapChain(this.SwapchainImageInfo);
        }

        /// <summary>
        /// Teardown of everything tied to the current swapchain images; it runs before every
        /// recreation and from Dispose, and it leaves the swapchain handle itself alive.
        /// </summary>
        private void PrepareSwapchainDisposal()
        {
            //must wait until all the queue work is done, otherwise there may be some "VkFence waiting" that prevents the function to resume
            _dVkInstance.Device.WaitForQueuesToIdle();
            _semaphoreManager.Dispose();
            // We need to reset, otherwise the old fences may wait forever
            _dVkInstance.Device.GraphicsQueue.ResetAllSyncObjects();

            // Released only after the queues are idle, so no submitted work still uses these
            // managers.
            _dVkInstance.Device.ImageManager.Dispose();
            _dVkInstance.Device.FramebufferManager.Dispose();
        }
        /// <summary>
        /// True between Dispose and the next successful creation; it tells
        /// CreateOrRecreateSwapChain that VkSwapchainKHR was already destroyed.
        /// </summary>
        bool _isDisposed = false;

        /// <summary>
        /// Repeated calls return immediately. The managers are released before the swapchain handle
        /// is destroyed and nulled.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
                return;

            _isDisposed = true;
            PrepareSwapchainDisposal();

            //Destroy swapchain
            vkDestroySwapchainKHR(_dVkInstance.Device, VkSwapchainKHR, IntPtr.Zero);
            VkSwapchainKHR = VkSwapchainKHR.Null;
        }

        /// <summary>
        /// Waits with no timeout (ulong.MaxValue) and no fence, and signals only the first
        /// semaphore for signalIndex. The raw VkResult is returned instead of being validated, so
        /// the caller can react to results such as out-of-date or suboptimal.
        /// </summary>
        public unsafe (VkResult Result, VkSemaphore[] Semaphore, uint ImageIndex) AcquireNextImage(uint signalIndex)
        {
            var semaphore = _semaphoreManager.GetSemaphore(signalIndex);
            uint imageIndex = uint.MaxValue;
            var result = vkAcquireNextImageKHR(_dVkInstance.Device, VkSwapchainKHR, ulong.MaxValue, semaphore[0], VkFence.Null, out imageIndex);

            return (result, semaphore, imageIndex);
        }
        /// <summary>
        /// Passes the graphics queue to the semaphore manager for the same signalIndex that
        /// AcquireNextImage uses.
        /// </summary>
        public void ResetSemaphore(uint signalIndex)
        {
            _semaphoreManager.ResetSemaphore((DVkQueue)_dVkInstance.Device.GraphicsQueue, signalIndex);
        }

        /// <summary>
        /// Lets the wrapper be passed directly to native calls that expect a VkSwapchainKHR.
        /// </summary>
        public static implicit operator VkSwapchainKHR(DVkSwapchain dvkSwapchain)
        {
            return dvkSwapchain.VkSwapchainKHR;
        }

        /// <summary>
        /// Needs the instance's device, physical device and surface to exist. A live swapchain is
        /// retired through oldSwapchain and destroyed only after the new swapchain and its images
        /// were obtained.
        /// </summary>
        public unsafe void CreateOrRecreateSwapChain(SwapchainImageInfo swapchainImageInfo)
        {
            PrepareSwapchainDisposal();
            this.SwapchainImageInfo = swapchainImageInfo;

            SwapChainSupportDetails swapChainSupport = DVkHelpers.QuerySwapChainSupport(_dVkInstance.PhysicalDevice, _dVkInstance.Surface);
            VkExtent2D extent = DVkHelpers.ChooseSwapExtent2D(swapChainSupport.Capabilities, _dVkInstance.Width, _dVkInstance.Height);
            // Stored before SetOrientation, so it keeps the width and height as chosen, before any
            // swap.
            IdentityDisplayExtent = extent;
            SetOrientation(swapChainSupport.Capabilities.currentTransform, ref extent);

            // The transform is also kept on the instance, next to the PreRotation kept here.
            _dVkInstance.TransformFlag = swapChainSupport.Capabilities.currentTransform;

            VkSurfaceFormatKHR surfaceFormat =
                DVkHelpers.ChooseSurfaceFormat(swapChainSupport.Formats, SwapchainImageInfo.PreferredFormat, VkColorSpaceKHR.SrgbNonlinear);
            VkPresentModeKHR presentMode = DVkHelpers.ChooseSwapPresentMode(swapChainSupport.PresentModes);
            // Requests three images within the surface's limits. For example, minImageCount 2 and
            // maxImageCount 8 give 3, and minImageCount 4 gives 4.
            UInt32 imageCount = Math.Clamp(3, swapChainSupport.Capabilities.minImageCount, swapChainSupport.Capabilities.maxImageCount);

            // After Dispose the previous handle was already destroyed and nulled, so none is
            // passed for reuse.
            VkSwapchainKHR oldSwapchain = _isDisposed ? VkSwapchainKHR.Null : VkSwapchainKHR;

            // preTransform equals the current transform, so the image content counts as already
            // oriented for the display, and rendering relies on PreRotation and the swapped
            // extent. clipped lets the driver skip pixels that other surfaces hide.
            VkSwapchainCreateInfoKHR createInfo = new VkSwapchainCreateInfoKHR()
            {
                sType = VkStructureType.SwapchainCreateInfoKHR,
                surface = _dVkInstance.Surface,
                minImageCount = imageCount,
                imageFormat = surfaceFormat.format,
                imageColorSpace = surfaceFormat.colorSpace,
                imageExtent = extent,
                imageArrayLayers = SwapchainImageInfo.ImageLayers,
                imageUsage = SwapchainImageInfo.ImageUsage,
                preTransform = swapChainSupport.Capabilities.currentTransform,
                compositeAlpha = VkCompositeAlphaFlagsKHR.InheritKHR,
                presentMode = presentMode,
                clipped = true,
                oldSwapchain = oldSwapchain
            };

            QueueFamilies indices = DVkHelpers.FindQueueFamilies(_dVkInstance.PhysicalDevice, _dVkInstance.Surface);

            // When graphics and present come from different queue families, the images are shared
            // concurrently by both indices; with one family, exclusive ownership needs no
            // transfers.
            if (indices.GraphicsFamily != indices.PresentFamily)
            {
                var queueFamilyIndices = new FixedArray2<UInt32>(indices.GraphicsFamily.Value, indices.PresentFamily.Value);
                createInfo.imageSharingMode = VkSharingMode.Concurrent;
                createInfo.queueFamilyIndexCount = 2;
                createInfo.pQueueFamilyIndices = &queueFamilyIndices.First;
            }
            else
            {
                createInfo.imageSharingMode = VkSharingMode.Exclusive;
            }

            // The new handle goes straight into VkSwapchainKHR while oldSwapchain still holds the
            // retired one.
            DVkHelpers.AssertSuccess(vkCreateSwapchainKHR(_dVkInstance.Device, &createInfo, null, out VkSwapchainKHR), "Failed to create Swapchain!");

            // Two-call query: the first call writes the real image count, which may exceed the
            // requested minimum, and the second fills an array of that size.
            Validate(vkGetSwapchainImagesKHR(_dVkInstance.Device, VkSwapchainKHR, &imageCount, null));
            SwapchainImages = new VkImage[imageCount];
            Validate(vkGetSwapchainImagesKHR(_dVkInstance.Device, VkSwapchainKHR, &imageCount, out SwapchainImages[0]));

            // Destroyed only now, after the new swapchain exists, because the create call
            // referenced it.
            if (oldSwapchain != VkSwapchainKHR.Null)
            {
                vkDestroySwapchainKHR(_dVkInstance.Device, oldSwapchain, IntPtr.Zero);
            }

            SwapChainImageFormat = surfaceFormat.format;
            SwapChainExtent = extent;
            // Clears the disposed state so the next recreation retires this handle.
            _isDisposed = false;
        }

        /// <summary>
        /// Turns the surface transform into PreRotation, and for 90 and 270 degrees swaps the
        /// extent. Example: 1080 x 2340 with Rotate90KHR becomes 2340 x 1080, with PreRotation
        /// -π/2.
        /// </summary>
        void SetOrientation(VkSurfaceTransformFlagsKHR transform, ref VkExtent2D extent)
        {
            // NOTE: We need to rotate the viewport dims.
            // Vulkan uses a right-handed coordinate system, with the z axis facing toward the viewer. Also, remember Vulkan
            // runs with a pre-rotation of 0 degrees clockwise.

            // So, also remember to rotate the positions of all drawProperty in the app when they need to move (since the viewport
            // has rotated).

            UInt32 _width = extent.width;
            UInt32 _height = extent.height;

            PreRotation = 0.0f;   // default to IDENTITY

            switch (transform)
            {
                //this is portrait, reverse
                case VkSurfaceTransformFlagsKHR.Rotate90KHR:
                    //vkCmdSetViewport() command to rotate 90 degrees clockwise
                    PreRotation = -MathF.PI * 0.5f;
                    extent.width = _height;
                    extent.height = _width;
                    break;
                case VkSurfaceTransformFlagsKHR.Rotate270KHR:
                    //vkCmdSetViewport() command to rotate 270 degrees clockwise
                    PreRotation = -MathF.PI * 1.5f;
                    extent.width = _height;
                    extent.height = _width;
                    break;
                // Identity, 180 degree and mirrored transforms leave the extent unswapped and
                // PreRotation at 0.
                default:
                    break;
            }
        }

        /// <summary>
        /// Accepts Success and SuboptimalKHR. Any other result turns Vulkan off, reports extent,
        /// rotation, device and foreground details, and then throws, which aborts the swapchain
        /// creation that called it.
        /// </summary>
        public void Validate(VkResult res)
        {
            switch (res)
            {
                case VkResult.Success:
                case VkResult.SuboptimalKHR:
                    return;
            }

            //If disabled by the user, we do not need to re-enable it for a critical error.
            VulkanUtilities.IsVulkanUserEnabled = false;
            List<string> messages = new List<string>()
            {
                "The size of the Swapchain image is " + _dVkInstance.Swapchain.IdentityDisplayExtent.width + " / " + _dVkInstance.Swapchain.IdentityDisplayExtent.height,
                "The size of the Vulkan instance is " +  _dVkInstance.Width + " / " +  _dVkInstance.Height,
                "The Swapchain image is rotated by " + _dVkInstance.Swapchain.PreRotation + " degree ",
                "The Vulkan physical device is NULL: " + ( _dVkInstance.PhysicalDevice == VkPhysicalDevice.Null).ToString(),
                "The Vulkan logical device is NULL: " + ( _dVkInstance.Device == VkDevice.Null).ToString()
            };

            // Foreground state is added only when the running application is an
            // ExtendedApplication.
            if (Application.Current is ExtendedApplication extendedApplication)
            {
               messages.Add("The FieldApp is running in the foreground: " + extendedApplication.IsAppInForeground);
            }

            // We report it here because we have information about the swapchain image size and rotation.
            CrashReporting.ReportError("Failed to get the swap chain images to create the swapchain with the error code: " + res,
               messages.ToArray());
            throw new Exception("Failed to get the swap chain images to create the swapchain!");
        }
    }
}
