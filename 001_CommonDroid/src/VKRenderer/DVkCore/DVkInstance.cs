/*
 * Creates and tears down the core Vulkan objects for an Android host. The constructor runs a fixed
 * chain: it creates the instance, makes a surface from the host window, picks a physical device,
 * reads its properties, creates the logical device and a default swapchain, and then probes blit
 * support. Each step after instance creation checks the handle made by the step before it and
 * throws if that handle is still Null, so the order cannot be changed. The surface and swapchain
 * can be rebuilt later, and each rebuild raises a public flag that other code can read. The
 * remaining methods wrap command buffer and render pass recording, and Destroy releases objects
 * before the objects they depend on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Views;
using Vulkan;
using Vulkan.Android;

namespace Common.Droid.VKRenderer.DVkCore
{
    public class DVkInstance
    {
        /// <summary>
        /// Layer names are enabled on the instance only when DVkHelpers.EnableValidationLayers is
        /// set, and the same list is always handed to DVkDevice.
        /// </summary>
        private readonly List<string> _validationLayers =
            new List<string>
            {
                DVkStrings.VkLayerKhronosValidationName,
            };

        /// <summary>
        /// These device extensions are always required; CreateInstance-style union logic in
        /// PickPhysicalDevice adds any caller extensions to them.
        /// </summary>
        private readonly List<string> _defaultDeviceExtensions = new List<string>
        {
            DVkStrings.VkKhrSwapchainExtensionName,
        };

        /// <summary>
        /// Static because HasVulkanSupport needs these names without an instance of this class.
        /// </summary>
        private static readonly List<string> s_defaultInstanceExtensions = new List<string>
        {
            DVkStrings.VkKhrSurfaceExtensionName,
            DVkStrings.VkExtDebugReportExtensionName,
            DVkStrings.VkKhrAndroidSurfaceExtensionName,
        };

        /// <summary>
        /// Probes support without building the renderer. It checks that the default instance
        /// extensions are available, creates a bare instance with no extensions enabled, and counts
        /// physical devices. Any exception along the way, including a count of zero, makes it
        /// return false.
        /// </summary>
        public static unsafe bool HasVulkanSupport()
        {
            var appInfo = new VkApplicationInfo
            {
                sType = VkStructureType.ApplicationInfo,
            };

            var createInfo = new VkInstanceCreateInfo
            {
                sType = VkStructureType.InstanceCreateInfo,
                pApplicationInfo = &appInfo,
            };

            var instance = VkInstance.Null;
            var hasVulkanSupport = true;
            try
            {
                DVkHelpers.CheckRequiredExtensionsSupport(s_defaultInstanceExtensions);
                DVkHelpers.AssertSuccess(VulkanNative.vkCreateInstance(&createInfo, null, ref instance),
                    "Failed to create instance!");

                uint deviceCount;
                // A null array pointer makes this call only write the device count.
                VulkanNative.vkEnumeratePhysicalDevices(instance, &deviceCount, null);

                if (deviceCount == 0)
                    throw new Exception("Failed to find any GPUs with Vulkan support!");
            }
            catch
            {
                hasVulkanSupport = false;
            }

            // Sits after the try/catch so the probe instance is released on both paths;
            // vkDestroyInstance ignores a Null handle when creation never succeeded.
            VulkanNative.vkDestroyInstance(instance, null);
            return hasVulkanSupport;
        }

        public DVkInstance(IVulkanAppHost host, List<string> instanceExtensions = null, List<string> deviceExtensions = null)
        {
            Host = host;
            CreateInstance(instanceExtensions);
            CreateSurface();
            PickPhysicalDevice(deviceExtensions);
            GetPhysicalDeviceProperties();

            CreateLogicalDevice();

            InitializeDefaultSwapchain();

            // HasBlitSupport starts true and is only ever cleared. Either failed check clears it:
            // the swapchain format must allow blitting from optimal tiling, and R8G8B8A8 must
            // allow blitting into linear tiling.
            VkFormatProperties swapChainFormatProps = default;
            VulkanNative.vkGetPhysicalDeviceFormatProperties(PhysicalDevice, Swapchain.SwapChainImageFormat,
                out swapChainFormatProps);
            if ((swapChainFormatProps.optimalTilingFeatures & VkFormatFeatureFlags.BlitSrc) == 0)
            {
                System.Console.WriteLine("Device does not support blitting from optimal tiled images!");
                HasBlitSupport = false;
            }

            VkFormatProperties linearFormatProps = default;
            VulkanNative.vkGetPhysicalDeviceFormatProperties(PhysicalDevice, VkFormat.R8g8b8a8Unorm,
                out linearFormatProps);
            if ((linearFormatProps.linearTilingFeatures & VkFormatFeatureFlags.BlitDst) == 0)
            {
                System.Console.WriteLine("Device does not support blitting to linear tiled images!");
                HasBlitSupport = false;
            }
        }

        public const uint MaxFramesInFlight = 2;
        public const uint MaxMsaaSamples = 4;

        public VkSampleCountFlags MsaaSamples = VkSampleCountFlags.Count4;

        public bool HasBlitSupport = true;
        private VkInstance _instance;

        public VkSurfaceKHR Surface { get; private set; }
        public DVkDevice Device { get; private set; }

        public VkPhysicalDeviceFeatures Features;
        public QueueFamilies QueueFamilies;

        public VkPhysicalDeviceProperties DeviceProperties { get; private set; }
        public VkPhysicalDevice PhysicalDevice { get; private set; }

        public bool SurfaceRecreated;
        public bool SwapchainRecreated;

        public IVulkanAppHost Host { get; private set; }

        public uint Width => (uint)Host.Width;
        public uint Height => (uint)Host.Height;

        public DVkSwapchain Swapchain;
        public SwapchainResourcesDeprecated SwapchainResourcesDeprecated;

        private DVkAllocator _Allocator;

        /// <summary>
        /// Created on first access and cached. Destroy reads this property, so it builds an
        /// allocator if none existed yet.
        /// </summary>
        public DVkAllocator Allocator => _Allocator ?? (_Allocator = new DVkAllocator(this));

        private DVkTextureManager _textureManager;

        /// <summary>
        /// Lazily created in the same way as Allocator, so the getter never returns null once it is
        /// read.
        /// </summary>
        public DVkTextureManager TextureManager => _textureManager ?? (_textureManager = new DVkTextureManager(this));
        public VkSurfaceTransformFlagsKHR TransformFlag;
        public bool IsDisposed;

        /// <summary>
        /// Returns true when the host size no longer matches the swapchain's identity extent, or
        /// when the swapchain is only one pixel wide or tall. For example, with an extent of
        /// 1080×2340, a host of 1080×2340 and a swapchain width above 1 gives false. After rotation
        /// the host reports 2340×1080, the widths no longer match, and the method returns true.
        /// </summary>
        public bool IsSwapchainRecreationRequired()
        {
            return (Host.Width != Swapchain.IdentityDisplayExtent.width
                    || Host.Height != Swapchain.IdentityDisplayExtent.height)
                   || (Swapchain.Width == 1 || Swapchain.Height == 1);
        }

        private unsafe void CreateInstance(List<string> extensions)
        {
            // With null, only the defaults are used. Otherwise Union keeps the defaults first,
            // appends the caller's names and drops duplicates.
            extensions = extensions == null ? s_defaultInstanceExtensions : s_defaultInstanceExtensions.Union(extensions).ToList();
            var appInfo = new VkApplicationInfo
            {
                sType = VkStructureType.ApplicationInfo,
                applicationVersion = new Vulkan.Version(1, 0, 0),
                engineVersion = new Vulkan.Version(1, 0, 0),
                pApplicationName = null,
                pEngineName = null
            };

            // createInfo points into these native lists, so they have to stay alive until
            // vkCreateInstance returns; they are disposed after it.
            var extensionsList = extensions.ToNativeList();
            var createInfo = new VkInstanceCreateInfo
            {
                sType = VkStructureType.InstanceCreateInfo,
                pApplicationInfo = &appInfo,
                enabledExtensionCount = extensionsList.Count,
                ppEnabledExtensionNames = (byte**)extensionsList.Data
            };

            // Built even when validation is off, and disposed together with the extension list.
            var validationLayersList = _validationLayers.ToNativeList();
            if (DVkHelpers.EnableValidationLayers)
            {
                // Checks that the layers are available before they are enabled on createInfo.
                DVkHelpers.CheckValidationLayerSupport(_validationLayers);
                createInfo.enabledLayerCount = validationLayersList.Count;
                createInfo.ppEnabledLayerNames = (byte**)validationLayersList.Data;
            }

            // Checks the merged list before creation, so a missing extension fails with the
            // helper's own error instead of a Vulkan result.
            DVkHelpers.CheckRequiredExtensionsSupport(extensions);
            DVkHelpers.AssertSuccess(VulkanNative.vkCreateInstance(&createInfo, null, ref _instance),
                "Failed to create instance!");

            extensionsList.Dispose();
            validationLayersList.Dispose();
        }

        /// <summary>
        /// When a surface already exists, the swapchain resources and the swapchain are disposed
        /// first because they were built on it, and only then is the surface destroyed. The new
        /// surface wraps Host.WindowHandle as an ANativeWindow.
        /// </summary>
        private unsafe void CreateSurface()
        {
            if (Surface != VkSurfaceKHR.Null)
            {
                SwapchainResourcesDeprecated?.Dispose();
                Swapchain?.Dispose();
                VulkanNative.vkDestroySurfaceKHR(_instance, Surface, null);
            }

            var createInfo = new VkAndroidSurfaceCreateInfoKHR
            {
                sType = VkStructureType.AndroidSurfaceCreateInfoKHR,
                window = (ANativeWindow*)Host.WindowHandle
            };

            VkSurfaceKHR surface = default;
            DVkHelpers.AssertSuccess(VulkanNative.vkCreateAndroidSurfaceKHR(_instance, &createInfo, null, ref surface),
                "Failed to create Vulkan Surface!");
            Surface = surface;
        }

        /// <summary>
        /// Switches to the new host and rebuilds the surface. CreateSurface disposes the old
        /// swapchain, but this method does not build a new one; InitializeDefaultSwapchain does
        /// that.
        /// </summary>
        public void RecreateSurface(IVulkanAppHost host)
        {
            Host = host;
            CreateSurface();
            SurfaceRecreated = true;
        }

        private unsafe void PickPhysicalDevice(List<string> extensions)
        {
            if (Surface == VkSurfaceKHR.Null)
                throw new Exception("A Surface has not yet been created!");

            uint deviceCount;
            // Uses the two-call pattern: the first call gets the count, and the second fills an
            // array of that size.
            VulkanNative.vkEnumeratePhysicalDevices(_instance, &deviceCount, null);

            if (deviceCount == 0)
                throw new Exception("Failed to find any GPUs with Vulkan support!");

            var allPhysicalDevices = new VkPhysicalDevice[deviceCount];
            VulkanNative.vkEnumeratePhysicalDevices(_instance, &deviceCount, ref allPhysicalDevices[0]);

            extensions = extensions == null ? _defaultDeviceExtensions : _defaultDeviceExtensions.Union(extensions).ToList();
            // Takes the first device that passes IsSuitable. Features and QueueFamilies are out
            // parameters written on every check, so once the loop breaks they hold the values for
            // the chosen device.
            foreach (var device in allPhysicalDevices)
            {
                if (DVkHelpers.IsSuitable(device, Surface, extensions, out Features, out QueueFamilies))
                {
                    PhysicalDevice = device;
                    break;
                }
            }

            // PhysicalDevice is still Null here only if no device passed the check.
            if (PhysicalDevice == VkPhysicalDevice.Null)
                throw new Exception("Failed to find suitable GPU (physical device)!");
        }

        private void GetPhysicalDeviceProperties()
        {
            if (PhysicalDevice == VkPhysicalDevice.Null)
                throw new Exception("A device must be selected before retrieving its properties!");

            VkPhysicalDeviceProperties physicalDeviceProperties = default;
            VulkanNative.vkGetPhysicalDeviceProperties(PhysicalDevice, out physicalDeviceProperties);

            DeviceProperties = physicalDeviceProperties;
        }

        private void CreateLogicalDevice()
        {
            if (Surface == VkSurfaceKHR.Null)
                throw new Exception("A Surface has not yet been created!");

            if (PhysicalDevice == VkPhysicalDevice.Null)
                throw new Exception("A Physical Device has not yet been picked!");

            // The logical device gets this instance, the chosen device's features and the
            // validation layer names.
            Device = new DVkDevice(this, PhysicalDevice, Surface, Features, _validationLayers);
        }

        /// <summary>
        /// Disposes the old swapchain resources before the old swapchain, because they depend on
        /// it. It then builds the swapchain either from the given image resource or from the
        /// surface. Last, it builds SwapchainResourcesDeprecated, which holds the render passes and
        /// framebuffers that BeginRenderPass uses.
        /// </summary>
        public void InitializeDefaultSwapchain(PhysicalImageResource physicalImageResource = null)
        {
            SwapchainResourcesDeprecated?.Dispose();
            Swapchain?.Dispose();
            
            Swapchain = new DVkSwapchain(this);
            SwapchainRecreated = true;

            if (physicalImageResource != null)
                Swapchain.CreateOrRecreateSwapchainFromImageResource(physicalImageResource);
            else
                Swapchain.CreateOrRecreateSwapChain();

            SwapchainResourcesDeprecated = new SwapchainResourcesDeprecated(this);
            SwapchainResourcesDeprecated.Initialize(Swapchain);
        }

        /// <summary>
        /// Accepts Success and SuboptimalKHR. Any other result turns off
        /// VulkanUtilities.IsVulkanUserEnabled, sends a crash report that includes swapchain size,
        /// rotation, image count and device handle state, and then throws.
        /// </summary>
        public static void ValidateCommandBufferReset(VkResult res, DVkInstance dVkInstance)
        {
            if(res == VkResult.Success || res == VkResult.SuboptimalKHR)
                return;
            
            Common.Utilities.VulkanUtilities.IsVulkanUserEnabled = false;

            var additionalNote = new List<string>()
            {
                "There are " + dVkInstance.Swapchain.SwapchainImages.Length.ToString() + " images in the swapchain.",
                "The size of the Swapchain image is " + dVkInstance.Swapchain.IdentityDisplayExtent.width.ToString() + " / " + dVkInstance.Swapchain.IdentityDisplayExtent.height.ToString(),
                "The size of the Vulkan instance is " + dVkInstance.Width.ToString() + " / " + dVkInstance.Height.ToString(),
                "The Swapchain image is rotated by " + dVkInstance.Swapchain.PreRotation.ToString() + " degree ",
                "The Vulkan physical device is NULL: " + (dVkInstance.PhysicalDevice == VkPhysicalDevice.Null).ToString(),
                "The Vulkan logical device is NULL: " + (((VkDevice)dVkInstance.Device) == VkDevice.Null).ToString()
            };

            // Foreground state is added to the report only when the running Xamarin.Forms
            // application is an ExtendedApplication.
            if (Xamarin.Forms.Application.Current is ExtendedApplication appCurrent)
            {
                additionalNote.Add("The FieldApp is running in the foreground: " + appCurrent.IsAppInForeground.ToString());
            }

            Common.Utilities.CrashReporting.ReportError("Failed to reset the CommandBuffer with the error code: " + res.ToString(), additionalNote.ToArray());
            throw new Exception("Failed to reset the CommandBuffer!");
        }

        /// <summary>
        /// Resets the buffer explicitly and validates that reset, which may throw, before recording
        /// begins.
        /// </summary>
        public unsafe void BeginCommandBuffer(VkCommandBuffer commandBuffer)
        {
            var res = VulkanNative.vkResetCommandBuffer(commandBuffer, VkCommandBufferResetFlags.None);

            ValidateCommandBufferReset(res, this);

            var info = new VkCommandBufferBeginInfo
            {
                sType = VkStructureType.CommandBufferBeginInfo,
                flags = VkCommandBufferUsageFlags.None,
                pInheritanceInfo = null
            };

            DVkHelpers.AssertSuccess(VulkanNative.vkBeginCommandBuffer(commandBuffer, &info),
                "Failed to begin command buffer!");
        }

        public void EndCommandBuffer(VkCommandBuffer commandBuffer)
        {
            DVkHelpers.AssertSuccess(VulkanNative.vkEndCommandBuffer(commandBuffer),
                "Failed to end command buffer!");
        }

        /// <summary>
        /// Clear values follow attachment order: index 0 clears the color to opaque white, and
        /// index 1 clears depth to depthClearValue and stencil to 0. imageIndex selects the
        /// framebuffer and must be inside SwapchainFramebuffers. The render area covers the whole
        /// swapchain extent.
        /// </summary>
        public unsafe void BeginRenderPass(VkCommandBuffer commandBuffer, uint imageIndex, bool depthOnlyRenderPass, float depthClearValue = 1.0f)
        {
            var clearValues = new VkClearValue[]
            {
                new VkClearValue
                {
                    color = new VkClearColorValue(1.0f, 1.0f, 1.0f, 1.0f)
                },
                new VkClearValue
                {
                    depthStencil = new VkClearDepthStencilValue(depthClearValue, 0)
                }
            };

            // Pins the array so that pClearValues stays valid while vkCmdBeginRenderPass reads it.
            fixed (VkClearValue* pClearValues = &clearValues[0])
            {
                var renderPassInfo = new VkRenderPassBeginInfo
                {
                    sType = VkStructureType.RenderPassBeginInfo,
                    renderPass = depthOnlyRenderPass ? SwapchainResourcesDeprecated.DepthOnlyRenderPass : SwapchainResourcesDeprecated.RenderPass,
                    framebuffer = SwapchainResourcesDeprecated.SwapchainFramebuffers[imageIndex],
                    renderArea = new VkRect2D(new VkOffset2D(0, 0), Swapchain.SwapChainExtent),
                    clearValueCount = (uint)clearValues.Length,
                    pClearValues = pClearValues
                };

                VulkanNative.vkCmdBeginRenderPass(commandBuffer, &renderPassInfo,
                    VkSubpassContents.Inline);
            }
        }

        public void EndRenderPass(VkCommandBuffer commandBuffer)
        {
            VulkanNative.vkCmdEndRenderPass(commandBuffer);
        }

        /// <summary>
        /// Releases objects in dependency order: texture manager, swapchain resources, swapchain,
        /// surface, allocator, logical device, and finally the instance.
        /// </summary>
        public unsafe void Destroy()
        {
            TextureManager?.Dispose();

            SwapchainResourcesDeprecated.Dispose();
            Swapchain.Dispose();

            VulkanNative.vkDestroySurfaceKHR(_instance, Surface, null);

            Allocator.Dispose();
            Device.Dispose();
            VulkanNative.vkDestroyInstance(_instance, null);

            IsDisposed = true;
        }

        /// <summary>
        /// Exposes the raw handle, so a DVkInstance can be passed directly to Vulkan calls and to
        /// the VkInstanceExtensions methods.
        /// </summary>
        public static implicit operator VkInstance(DVkInstance dvkInstance)
        {
            return dvkInstance._instance;
        }
    }
}
