/*
 * Caches GPU images, allocated through the instance's memory allocator, by a resource hash built
 * from the swapchain image index and the frame-in-flight index, and caches their views per aspect
 * under a rehashed key. Swapchain resources are never allocated: the swapchain's own image is
 * returned, though views of it are cached here. Images are sized from the resource, either
 * absolutely or relative to the swapchain. Views are destroyed before their images, both per
 * resource and on Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Graphics;
using Common.Droid.VKRenderer.DVkCore;
using Common.Utilities;
using Vulkan;
using static XamVK.VMA;

namespace Common.Droid.VKRenderer
{
    public class ImageManager : IDisposable
    {
        /// <summary>
        /// Formats treated as depth. FramebufferManager uses this set to pick the Depth aspect, so
        /// the stencil formats also get Depth-only views.
        /// </summary>
        public static HashSet<VkFormat> DepthFormats = new HashSet<VkFormat>
        {
            VkFormat.D16UNorm,
            VkFormat.D32SFloat,
            VkFormat.D16UNormS8UInt,
            VkFormat.D24UNormS8UInt,
            VkFormat.D32SFloatS8UInt
        };

        private readonly DVkInstance _dVkInstance;
        
        private readonly Dictionary<ulong, AllocatedImage> _images = new Dictionary<ulong, AllocatedImage>();
        /// <summary>
        /// Keyed by the rehashed resource hash, then by aspect, so one image can have both a Color
        /// and a Depth view.
        /// </summary>
        private readonly Dictionary<ulong, Dictionary<VkImageAspectFlags, VkImageView>> _imageViews = 
            new Dictionary<ulong, Dictionary<VkImageAspectFlags, VkImageView>>();

        public ImageManager(DVkInstance dVkInstance)
        {
            _dVkInstance = dVkInstance;
        }

        /// <summary>
        /// Swapchain resources return the acquired swapchain image and are never stored in _images.
        /// </summary>
        public VkImage RequestImage(uint frameInFlightIndex, uint swapchainImageIndex, PhysicalImageResource resource)
        {
            var hash = resource.GetHash(swapchainImageIndex, frameInFlightIndex);
            if (resource.IsSwapchain)
                return _dVkInstance.Swapchain.SwapchainImages[swapchainImageIndex];

            if (!_images.ContainsKey(hash))
                CreateImage(resource, hash);
            
            return _images[hash];
        }
        
        /// <summary>
        /// Uses 0 as the swapchain index in the hash; swapchain resources are rejected because they
        /// need a real index.
        /// </summary>
        public AllocatedImage RequestImage(uint frameInFlightIndex, PhysicalImageResource resource)
        {
            if (resource.IsSwapchain)
                throw new ArgumentException("Accessing swapchain images without specifying image index!");
            
            var hash = resource.GetHash(0, frameInFlightIndex);
            if (!_images.ContainsKey(hash))
                CreateImage(resource, hash);
            
            return _images[hash];
        }

        public VkImageView RequestImageView(uint frameInFlightIndex, uint acquiredSwapchainImageIndex, PhysicalImageResource resource,
            VkImageAspectFlags imageAspectFlags = VkImageAspectFlags.Color)
        {
            // Request Image first just to initialise it if it hasn't been already
            var image = RequestImage(frameInFlightIndex, acquiredSwapchainImageIndex, resource);
            
            // The view key is the resource hash passed through Hasher; DisposeImage derives the
            // same key to find these views.
            var hasher = new Hasher();
            hasher.Hash(resource.GetHash(acquiredSwapchainImageIndex, frameInFlightIndex));
            var hash = hasher.Value;
            
            if (!_imageViews.ContainsKey(hash))
                _imageViews.Add(hash, new Dictionary<VkImageAspectFlags, VkImageView> { { imageAspectFlags, DVkHelpers.CreateImageView(_dVkInstance.Device, image, resource.Format, imageAspectFlags) } });
            else if (!_imageViews[hash].ContainsKey(imageAspectFlags))
                _imageViews[hash].Add(imageAspectFlags, DVkHelpers.CreateImageView(_dVkInstance.Device, image, resource.Format, imageAspectFlags));
            
            return _imageViews[hash][imageAspectFlags];
        }

        /// <summary>
        /// The image is looked up with swapchain index 0 and the view with the acquired index, and
        /// the image call throws for swapchain resources.
        /// </summary>
        public (AllocatedImage, VkImageView) RequestImageViewAndImage(uint frameInFlightIndex, uint acquiredSwapchainImageIndex,
            PhysicalImageResource resource, VkImageAspectFlags imageAspectFlags = VkImageAspectFlags.Color)
        {
            return (RequestImage(frameInFlightIndex, resource),
                RequestImageView(frameInFlightIndex, acquiredSwapchainImageIndex, resource, imageAspectFlags));
        }
        
        /// <summary>
        /// Relative sizes are floored (1080 × 0.333 gives 359), absolute sizes are rounded (255.6
        /// gives 256). The image is GPU-only with optimal tiling.
        /// </summary>
        private void CreateImage(PhysicalImageResource resource, ulong hash)
        {
            uint width = resource.AttachmentSizeType == AttachmentSizeType.SwapchainRelative
                ? (uint)Math.Floor(_dVkInstance.Swapchain.Width * resource.Width)
                : (uint)Math.Round(resource.Width);
            uint height = resource.AttachmentSizeType == AttachmentSizeType.SwapchainRelative
                ? (uint)Math.Floor(_dVkInstance.Swapchain.Height * resource.Height)
                : (uint)Math.Round(resource.Height);
            
            VmaMemoryUsage memUsage = VmaMemoryUsage.GpuOnly;
            
            _images[hash] = _dVkInstance.Allocator.CreateVmaImage(width, height, memUsage, resource.UsageFlags, resource.Format, VkImageTiling.Optimal, resource.Samples);
        }
        
        /// <summary>
        /// Checks every swapchain image index with frame-in-flight indices 0 and 1. A pair is
        /// released only when both views and an image exist, so swapchain resources, which have no
        /// entry in _images, are skipped.
        /// </summary>
        public void DisposeImage(PhysicalImageResource resource)
        {
            for (uint i = 0; i < _dVkInstance.Swapchain.SwapchainImages.Length; i++)
            {
                for (uint j = 0; j < 2; j++)
                {
                    ulong hash = resource.GetHash(i, j);
                    var hasher = new Hasher();
                    hasher.Hash(hash);
                    var viewHash = hasher.Value;
                    if (_imageViews.ContainsKey(viewHash) && _images.ContainsKey(hash))
                    {
                        foreach (var imageView in _imageViews[viewHash].Values)
                            VulkanNative.vkDestroyImageView(_dVkInstance.Device, imageView, IntPtr.Zero);
                    
                        _images[hash].Dispose();
                        _imageViews.Remove(viewHash);
                        _images.Remove(hash);
                    }
                }
            }
        }

        /// <summary>
        /// Views go first because they refer to the images; every entry is dropped, so later
        /// requests allocate new images.
        /// </summary>
        public void Dispose()
        {
            foreach (var imageView in _imageViews.Values.SelectMany(imgDict => imgDict.Values))
                VulkanNative.vkDestroyImageView(_dVkInstance.Device, imageView, IntPtr.Zero);
            _imageViews.Clear();

            foreach (var image in _images.Values)
                image.Dispose();
            
            _images.Clear();
        }
    }
}
