/*
 * Builds the rendering objects tied to one swapchain: an image view and a framebuffer per
 * swapchain image, a main render pass, a depth-only render pass, and a shared depth image. When
 * multisampling is on, it also builds a shared multisampled colour image that resolves into the
 * swapchain image. Initialize has to run after the swapchain exists, because every image takes the
 * swapchain's extent and format. Its steps create the views and render passes before the
 * framebuffers that reference them. Dispose idles the device queues before destroying everything.
 */
using System;
using Vulkan;
using Vulkan.Xlib;
using static XamVK.VMA;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer.DVkCore
{
    public class SwapchainResourcesDeprecated : IDisposable
    {
        private readonly DVkInstance _dVkInstance;
        /// <summary>
        /// Indexed like DVkSwapchain.SwapchainImages; view i is an attachment of framebuffer i.
        /// </summary>
        public VkImageView[] SwapchainImageViews;
        public VkFramebuffer[] SwapchainFramebuffers;
        /// <summary>
        /// Multisampled colour target; it is created only when MSAA is enabled and is null
        /// otherwise.
        /// </summary>
        public AllocatedImage ColorImage;
        public AllocatedImage DepthImage;
        public VkImageView ColorImageView;
        public VkImageView DepthImageView;
        /// <summary>
        /// Main pass: clears and stores colour, and loads the depth that DepthOnlyRenderPass leaves
        /// behind.
        /// </summary>
        public VkRenderPass RenderPass;
        /// <summary>
        /// Clears and stores depth while discarding colour.
        /// </summary>
        public VkRenderPass DepthOnlyRenderPass;

        public SwapchainResourcesDeprecated(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
        }

        /// <summary>
        /// Framebuffers need the image views, RenderPass, the depth view and, with MSAA, the colour
        /// view, so CreateFramebuffers runs last.
        /// </summary>
        public void Initialize(DVkSwapchain swapchain)
        {
            CreateImageViews(swapchain);
            CreateRenderPass(swapchain);
            CreateDepthOnlyRenderPass(swapchain);
            if (HasEnabledMsaa)
            {
                CreateColorResources(swapchain);
            }

            CreateDepthResources(swapchain);
            CreateFramebuffers(swapchain);
        }

        /// <summary>
        /// Any sample count above one turns on the multisampled colour image and the resolve
        /// attachment.
        /// </summary>
        private bool HasEnabledMsaa => _dVkInstance.MsaaSamples != VkSampleCountFlags.Count1;

        /// <summary>
        /// Colour-aspect views over the swapchain's own images, in the format the swapchain chose.
        /// </summary>
        private unsafe void CreateImageViews(DVkSwapchain swapchain)
        {
            SwapchainImageViews = DVkHelpers.CreateImageViews(_dVkInstance.Device, swapchain.SwapchainImages,
                swapchain.SwapChainImageFormat, VkImageAspectFlags.Color);
        }

        /// <summary>
        /// Uses lazily allocated memory when the device offers it, since TransientAttachment marks
        /// the image as never needed outside a render pass; otherwise it uses GPU-only memory.
        /// </summary>
        private void CreateColorResources(DVkSwapchain swapchain)
        {
            var colorMemPropertyFlag = DVkHelpers.DoesSupportAllocationType(_dVkInstance.PhysicalDevice, VkMemoryPropertyFlags.LazilyAllocated)
                ? VmaMemoryUsage.VMA_MEMORY_USAGE_GPU_LAZILY_ALLOCATED
                : VmaMemoryUsage.VMA_MEMORY_USAGE_GPU_ONLY;

            ColorImage = _dVkInstance.Allocator.CreateVmaImage(swapchain.SwapChainExtent.width,
                swapchain.SwapChainExtent.height, colorMemPropertyFlag,
                VkImageUsageFlags.ColorAttachment | VkImageUsageFlags.TransientAttachment,
                swapchain.SwapChainImageFormat, VkImageTiling.Optimal, _dVkInstance.MsaaSamples);

            ColorImageView = DVkHelpers.CreateImageView(_dVkInstance.Device, ColorImage.Image,
                swapchain.SwapChainImageFormat, VkImageAspectFlags.Color);
        }

        /// <summary>
        /// Same candidate list as the overload below, with the stencil requirement fixed to false.
        /// </summary>
        private VkFormat FindDepthFormat()
        {
            return FindSupportedFormat(
                _dVkInstance.PhysicalDevice,
                new[] { VkFormat.D32Sfloat, VkFormat.D32SfloatS8Uint, VkFormat.D24UnormS8Uint },
                VkImageTiling.Optimal,
                VkFormatFeatureFlags.DepthStencilAttachment,
                false
            );
        }

        /// <summary>
        /// requireStencilComponent adds the stencil aspect to the view and limits the search to
        /// combined depth-stencil formats. Initialize uses the default false, which gives a
        /// depth-only aspect.
        /// </summary>
        private void CreateDepthResources(DVkSwapchain swapchain, bool requireStencilComponent = false)
        {
            var depthFormat = FindDepthFormat(requireStencilComponent);
            var depthAspectMask = VkImageAspectFlags.Depth;
            if (requireStencilComponent)
            {
                depthAspectMask |= VkImageAspectFlags.Stencil;
            }
            // Same extent and sample count as the colour target, so both can go into one
            // framebuffer.
            DepthImage = _dVkInstance.Allocator.CreateVmaImage(swapchain.SwapChainExtent.width, swapchain.SwapChainExtent.height,
                VmaMemoryUsage.VMA_MEMORY_USAGE_GPU_ONLY, VkImageUsageFlags.DepthStencilAttachment, depthFormat,
                VkImageTiling.Optimal, _dVkInstance.MsaaSamples);
            DepthImageView = DVkHelpers.CreateImageView(_dVkInstance.Device, DepthImage.Image, depthFormat,
                depthAspectMask);
        }

        /// <summary>
        /// Returns the first candidate, in array order, whose features for the given tiling include
        /// every requested flag. Tilings other than Linear and Optimal never match, and no match
        /// throws. Example: with requireStencilComponent true, D32Sfloat is skipped, so
        /// D32SfloatS8Uint is checked first.
        /// </summary>
        private VkFormat FindSupportedFormat(VkPhysicalDevice physicalDevice, VkFormat[] candidates,
            VkImageTiling tiling, VkFormatFeatureFlags features, bool requireStencilComponent)
        {
            VkFormatProperties properties;
            foreach (var format in candidates)
            {
                if (requireStencilComponent && !HasStencilComponent(format))
                {
                    continue;
                }

                vkGetPhysicalDeviceFormatProperties(physicalDevice, format, out properties);

                switch (tiling)
                {
                    case VkImageTiling.Linear:
                        // Every bit of features has to be present, not just some of them.
                        if ((properties.linearTilingFeatures & features) == features)
                        {
                            return format;
                        }
                        break;

                    case VkImageTiling.Optimal:
                        if ((properties.optimalTilingFeatures & features) == features)
                        {
                            return format;
                        }
                        break;
                }
            }

            throw new Exception("Unable to find supported format!");
        }

        /// <summary>
        /// Preference order: 32-bit float depth, then float depth with 8-bit stencil, then 24-bit
        /// depth with stencil.
        /// </summary>
        private VkFormat FindDepthFormat(bool requireStencilComponent = false)
        {
            return FindSupportedFormat(
                _dVkInstance.PhysicalDevice,
                new[] { VkFormat.D32Sfloat, VkFormat.D32SfloatS8Uint, VkFormat.D24UnormS8Uint },
                VkImageTiling.Optimal,
                VkFormatFeatureFlags.DepthStencilAttachment,
                requireStencilComponent);
        }

        /// <summary>
        /// Only the two combined formats from the candidate list count as having stencil.
        /// </summary>
        private bool HasStencilComponent(VkFormat format)
        {
            return format == VkFormat.D32SfloatS8Uint || format == VkFormat.D24UnormS8Uint;
        }

        /// <summary>
        /// Builds a pass that only writes depth: colour is neither loaded nor stored, and depth is
        /// cleared at the start, stored, and left in DepthStencilAttachmentOptimal, the layout
        /// RenderPass expects for depth on entry. Attachment indices are 0 colour, 1 depth and,
        /// with MSAA, 2 resolve, the same order as RenderPass.
        /// </summary>
        private unsafe void CreateDepthOnlyRenderPass(DVkSwapchain swapchain, bool requireStencilComponent = false)
        {
            var colorAttachment = new VkAttachmentDescription
            {
                format = swapchain.SwapChainImageFormat,
                samples = _dVkInstance.MsaaSamples,
                loadOp = VkAttachmentLoadOp.DontCare,
                storeOp = VkAttachmentStoreOp.DontCare,
                initialLayout = VkImageLayout.Undefined,
                finalLayout = VkImageLayout.ColorAttachmentOptimal
            };

            var colorAttachmentRef = new VkAttachmentReference
            {
                attachment = 0,
                layout = VkImageLayout.ColorAttachmentOptimal
            };

            var depthAttachment = new VkAttachmentDescription
            {
                format = FindDepthFormat(requireStencilComponent),
                samples = _dVkInstance.MsaaSamples,
                loadOp = VkAttachmentLoadOp.Clear,
                storeOp = VkAttachmentStoreOp.Store,
                stencilLoadOp = VkAttachmentLoadOp.DontCare,
                stencilStoreOp = VkAttachmentStoreOp.DontCare,
                initialLayout = VkImageLayout.Undefined,
                finalLayout = VkImageLayout.DepthStencilAttachmentOptimal
            };

            var depthAttachmentRef = new VkAttachmentReference
            {
                attachment = 1, layout = VkImageLayout.DepthStencilAttachmentOptimal
            };

            var colorAttachmentResolve = new VkAttachmentDescription
            {
                format = swapchain.SwapChainImageFormat,
                samples = VkSampleCountFlags.Count1,
                loadOp = VkAttachmentLoadOp.DontCare,
                storeOp = VkAttachmentStoreOp.Store,
                initialLayout = VkImageLayout.Undefined,
                finalLayout = VkImageLayout.ColorAttachmentOptimal
            };

            var colorAttachmentResolveRef = new VkAttachmentReference()
            {
                attachment = 2,
                layout = VkImageLayout.ColorAttachmentOptimal
            };

            var subpass = new VkSubpassDescription
            {
                pipelineBindPoint = VkPipelineBindPoint.Graphics,
                colorAttachmentCount = 1
            };

            // Orders depth writes in subpass 0 after earlier work at the early fragment test and
            // colour output stages.
            var dependency = new VkSubpassDependency
            {
                srcSubpass = Vulkan.VulkanNative.SUBPASS_EXTERNAL,
                dstSubpass = 0,
                srcStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                srcAccessMask = 0,
                dstStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                dstAccessMask = VkAccessFlags.DepthStencilAttachmentWrite
            };
            NativeList<VkSubpassDependency> dependencies = new NativeList<VkSubpassDependency>() { dependency };

            var attachments = new NativeList<VkAttachmentDescription>(new[]
            {
                colorAttachment,
                depthAttachment
            });

            // The resolve description is appended only with MSAA, so attachmentCount is 3 with
            // MSAA and 2 without.
            if (HasEnabledMsaa)
            {
                attachments.Add(colorAttachmentResolve);
            }

            var renderPassInfo = new VkRenderPassCreateInfo
            {
                sType = VkStructureType.RenderPassCreateInfo,
                attachmentCount = attachments.Count,
                subpassCount = 1,
                dependencyCount = dependencies.Count,
            };

            // Addresses of local structs are taken just before creation; they stay valid because
            // the create call happens later in this same method.
            subpass.pColorAttachments = &colorAttachmentRef;
            subpass.pDepthStencilAttachment = &depthAttachmentRef;
            if (HasEnabledMsaa)
            {
                subpass.pResolveAttachments = &colorAttachmentResolveRef;
            }

            renderPassInfo.pAttachments = (VkAttachmentDescription*)attachments.Data.ToPointer();
            renderPassInfo.pSubpasses = &subpass;
            renderPassInfo.pDependencies = (VkSubpassDependency*)dependencies.Data.ToPointer();

            DVkHelpers.AssertSuccess(_dVkInstance.Device.CreateRenderPass(renderPassInfo, out DepthOnlyRenderPass),
                "Undefined error!");
            // Vulkan reads the create info only during the call, so the native lists can be
            // released right after it.
            attachments.Dispose();
            dependencies.Dispose();

        }

        /// <summary>
        /// Main pass: colour is cleared and stored, and the depth buffer's existing contents are
        /// loaded for testing and then discarded. Because neither initial layout is Undefined, both
        /// attachments have to be in their attachment-optimal layouts when the pass begins.
        /// </summary>
        private unsafe void CreateRenderPass(DVkSwapchain swapchain, bool requireStencilComponent = false)
        {
            // Without MSAA this attachment is the swapchain image, so it ends in PresentSrcKHR.
            // With MSAA it is the multisampled image and stays ColorAttachmentOptimal, and the
            // resolve attachment goes to PresentSrcKHR instead.
            var colorAttachment = new VkAttachmentDescription
            {
                format = swapchain.SwapChainImageFormat,
                samples = _dVkInstance.MsaaSamples,
                loadOp = VkAttachmentLoadOp.Clear,
                storeOp = VkAttachmentStoreOp.Store,
                initialLayout = VkImageLayout.ColorAttachmentOptimal,
                finalLayout = HasEnabledMsaa ? VkImageLayout.ColorAttachmentOptimal : VkImageLayout.PresentSrcKHR
            };
            var colorAttachmentRef = new VkAttachmentReference
            {
                attachment = 0,
                layout = VkImageLayout.ColorAttachmentOptimal
            };

            // Load with an initial layout of DepthStencilAttachmentOptimal matches what
            // DepthOnlyRenderPass stores and leaves behind. DontCare on store means depth is not
            // kept after this pass.
            var depthAttachment = new VkAttachmentDescription
            {
                format = FindDepthFormat(requireStencilComponent),
                samples = _dVkInstance.MsaaSamples,
                loadOp = VkAttachmentLoadOp.Load,
                storeOp = VkAttachmentStoreOp.DontCare,
                stencilLoadOp = VkAttachmentLoadOp.DontCare,
                stencilStoreOp = VkAttachmentStoreOp.DontCare,
                initialLayout = VkImageLayout.DepthStencilAttachmentOptimal,
                finalLayout = VkImageLayout.DepthStencilAttachmentOptimal
            };
            var depthAttachmentRef = new VkAttachmentReference
            {
                attachment = 1,
                layout = VkImageLayout.DepthStencilAttachmentOptimal
            };

            var colorAttachmentResolve = new VkAttachmentDescription
            {
                format = swapchain.SwapChainImageFormat,
                samples = VkSampleCountFlags.Count1,
                loadOp = VkAttachmentLoadOp.DontCare,
                storeOp = VkAttachmentStoreOp.Store,
                stencilLoadOp = VkAttachmentLoadOp.DontCare,
                stencilStoreOp = VkAttachmentStoreOp.DontCare,
                initialLayout = VkImageLayout.ColorAttachmentOptimal,
                finalLayout = VkImageLayout.PresentSrcKHR
            };

            var colorAttachmentResolveRef = new VkAttachmentReference
            {
                attachment = 2,
                layout = VkImageLayout.ColorAttachmentOptimal
            };

            var subpass = new VkSubpassDescription
            {
                pipelineBindPoint = VkPipelineBindPoint.Graphics,
                colorAttachmentCount = 1
            };

            // With the dependency below, one external dependency orders depth-stencil writes and
            // the other orders colour writes, both after earlier work in the same stages.
            VkSubpassDependency subpassDep2 = new VkSubpassDependency
            {
                srcSubpass = Vulkan.VulkanNative.SUBPASS_EXTERNAL,
                dstSubpass = 0,
                srcStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                dstStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                srcAccessMask = 0,
                dstAccessMask = VkAccessFlags.DepthStencilAttachmentWrite
            };

            var dependency = new VkSubpassDependency
            {
                srcSubpass = Vulkan.VulkanNative.SUBPASS_EXTERNAL,
                dstSubpass = 0,
                srcStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                srcAccessMask = 0,
                dstStageMask = VkPipelineStageFlags.EarlyFragmentTests | VkPipelineStageFlags.ColorAttachmentOutput,
                dstAccessMask = VkAccessFlags.ColorAttachmentWrite
            };
            NativeList<VkSubpassDependency> dependencies = new NativeList<VkSubpassDependency>() { dependency, subpassDep2 };

            var attachments = new NativeList<VkAttachmentDescription>(new[]
            {
                colorAttachment,
                depthAttachment
            });

            if (HasEnabledMsaa)
            {
                attachments.Add(colorAttachmentResolve);
            }

            var renderPassInfo = new VkRenderPassCreateInfo()
            {
                sType = VkStructureType.RenderPassCreateInfo,
                attachmentCount = attachments.Count,
                subpassCount = 1,
                dependencyCount = dependencies.Count,
            };

            subpass.pColorAttachments = &colorAttachmentRef;
            subpass.pDepthStencilAttachment = &depthAttachmentRef;
            if (HasEnabledMsaa)
            {
                subpass.pResolveAttachments = &colorAttachmentResolveRef;
            }

            renderPassInfo.pAttachments = (VkAttachmentDescription*)attachments.Data.ToPointer();
            renderPassInfo.pSubpasses = &subpass;
            renderPassInfo.pDependencies = (VkSubpassDependency*)dependencies.Data.ToPointer();

            DVkHelpers.AssertSuccess(_dVkInstance.Device.CreateRenderPass(renderPassInfo, out RenderPass),
                "Undefined error!");
            attachments.Dispose();
            dependencies.Dispose();
        }

        /// <summary>
        /// One framebuffer per swapchain image. All of them share the depth view and, with MSAA,
        /// the multisampled colour view, and each uses the swapchain extent and one layer.
        /// </summary>
        private unsafe void CreateFramebuffers(DVkSwapchain swapchain)
        {
            SwapchainFramebuffers = new VkFramebuffer[swapchain.SwapchainImages.Length];

            for (int i = 0; i < SwapchainImageViews.Length; i++)
            {
                VkImageView[] attachments;

                // Order has to match the RenderPass attachment indices. With MSAA, 0 is the
                // multisampled colour, 1 depth and 2 the swapchain image as resolve target;
                // without MSAA the swapchain image is 0 and depth 1.
                if (HasEnabledMsaa)
                {
                    attachments = new[]
                    {
                        ColorImageView,
                        DepthImageView,
                        SwapchainImageViews[i],
                    };
                }
                else
                {
                    attachments = new[]
                    {
                        SwapchainImageViews[i],
                        DepthImageView,
                    };
                }

                // Pins the managed array so its address can go into the create info for the
                // duration of the call.
                fixed (VkImageView* attachmentsPtr = &attachments[0])
                {
                    var framebufferInfo = new VkFramebufferCreateInfo
                    {
                        sType = VkStructureType.FramebufferCreateInfo,
                        renderPass = RenderPass,
                        attachmentCount = (uint)attachments.Length,
                        pAttachments = attachmentsPtr,
                        width = swapchain.SwapChainExtent.width,
                        height = swapchain.SwapChainExtent.height,
                        layers = 1
                    };

                    var result = _dVkInstance.Device.CreateFramebuffer(framebufferInfo,
                        out SwapchainFramebuffers[i]);
                    DVkHelpers.AssertSuccess(result, "Failed to create framebuffers!");
                }
            }
        }

        private bool _isDisposed;
        /// <summary>
        /// Runs once. It waits for the queues to idle so no in-flight work still uses these
        /// objects, then destroys the views and framebuffers, the colour and depth targets and both
        /// render passes.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _dVkInstance.Device.WaitForQueuesToIdle();

            foreach (var view in SwapchainImageViews)
            {
                vkDestroyImageView(_dVkInstance.Device, view, IntPtr.Zero);
            }

            foreach (var framebuffer in SwapchainFramebuffers)
            {
                vkDestroyFramebuffer(_dVkInstance.Device, framebuffer, IntPtr.Zero);
            }

            vkDestroyImageView(_dVkInstance.Device, ColorImageView, IntPtr.Zero);

            // ColorImage is null when MSAA was never enabled, hence the null-conditional call.
            ColorImage?.Dispose();

            vkDestroyImageView(_dVkInstance.Device, DepthImageView, IntPtr.Zero);

            DepthImage?.Dispose();

            vkDestroyRenderPass(_dVkInstance.Device, RenderPass, IntPtr.Zero);
            vkDestroyRenderPass(_dVkInstance.Device, DepthOnlyRenderPass, IntPtr.Zero);

            _isDisposed = true;
        }
    }
}
