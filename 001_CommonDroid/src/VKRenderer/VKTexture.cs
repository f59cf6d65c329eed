/*
 * Holds an image as CPU-side bytes and uploads it to a GPU-only Vulkan image that shaders can
 * sample. A texture is built from an encoded stream, from raw bytes with a given size, or around
 * an image already on the GPU. UpdateDescriptorImageInfo uploads through a staging buffer, fills
 * DescriptorImageInfo and drops the CPU bytes; Dispose then deregisters the texture by Source and
 * releases its view and allocation.
 */
using System;
using System.IO;
using System.Numerics;
using Vulkan;
using Common.Droid.VKRenderer.DVkCore;
using StbImageSharp;
using static XamVK.VMA;

namespace Common.Droid.VKRenderer
{
    public class VkTexture : Common.DependencyServices.Texture
    {
        public byte[] Data { get; private set; }

        public VkTexture(Stream stream, string source)
            : base(0, 0, source)
        {
            OffsetIntoAtlas = new Vector2(float.MinValue);
            // Decoding requests RGBA output, which matches the R8g8b8a8Unorm format used at
            // upload.
            var imageResult = DecodeImageStream(stream, ref source, ColorComponents.RedGreenBlueAlpha);
            Width = imageResult.Width;
            Height = imageResult.Height;
            Data = imageResult.Data;
        }

        public Vector2 OffsetIntoAtlas = new Vector2(float.MinValue);


        public VkTexture(byte[] data, string source, uint width, uint height)
            : base((int) width, (int) height, source)
        {
            Data = data;
        }
        
        public VkDescriptorImageInfo DescriptorImageInfo;

        public VkTexture(DVkInstance instance, AllocatedImage allocatedTexture, VkImageView imageView, string source, DVkDevice device,
            VkSampler sampler, int width, int height) : base(width, height, source)
        {
            Instance = instance;
            AllocatedTexture = allocatedTexture;
            
            DescriptorImageInfo.sampler = sampler;
            DescriptorImageInfo.imageLayout = VkImageLayout.ShaderReadOnlyOptimal;
            DescriptorImageInfo.imageView = imageView;

            IsUploaded = true;
            // With IsDisposed already true, Dispose returns at once, so this object never releases
            // the image, view or allocation it was given.
            IsDisposed = true;
        }

        internal DVkInstance? Instance;
        internal AllocatedImage? AllocatedTexture;

        public bool IsUploaded = false;
        public bool IsDisposed = false;
        
        protected VkTexture() : base(0,0, string.Empty){}
        
        /// <summary>
        /// Acts once, and only on a texture that has been uploaded; the view is destroyed before
        /// the allocation that backs it.
        /// </summary>
        public override void Dispose()
        {
            if (!IsUploaded || IsDisposed)
                return;

            RemoveData();

            IsDisposed = true;

            Instance!.TextureManager.DeregisterTexture(this.Source);
            VulkanNative.vkDestroyImageView(Instance.Device, DescriptorImageInfo.imageView, IntPtr.Zero);
            AllocatedTexture?.Dispose();
            
        }

        public void RemoveData()
        {
            Data = null;
        }

        /// <summary>
        /// Does nothing when instance is null. Data must hold tightly packed four-byte pixels: a
        /// 256x256 texture needs 262144 bytes, which becomes the staging buffer size.
        /// </summary>
        public void UpdateDescriptorImageInfo(DVkInstance? instance, VkSampler sampler)
        {
            if (instance == null) return;
            Instance = instance;
            instance.Device.WaitForQueuesToIdle();
            
            uint imageSize = (uint) Data.Length;

            DVkHelpers.CreateCommandPool(instance, false, out VkCommandPool transferPool);
            AllocatedBuffer stagingBuffer = instance.Allocator.CreateVmaBuffer(imageSize, VkBufferUsageFlags.TransferSrc, VmaMemoryUsage.CpuToGpu);
            stagingBuffer.MapMemory(Data, instance.Allocator, imageSize);
            AllocatedTexture = instance.Allocator.CreateVmaImage(
                (uint) Width,
                (uint) Height,
                VmaMemoryUsage.GpuOnly,
                VkImageUsageFlags.TransferDst | VkImageUsageFlags.Sampled,
                VkFormat.R8g8b8a8Unorm, VkImageTiling.Optimal, VkSampleCountFlags.Count1);

            // The image moves from Undefined to TransferDstOptimal before the copy and to
            // ShaderReadOnlyOptimal after it, the layout recorded in DescriptorImageInfo; all
            // three steps use the temporary pool on the graphics queue.
            DVkHelpers.TransitionImageLayout(instance, transferPool, instance.Device.GraphicsQueue, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm,
                VkImageLayout.Undefined, VkImageLayout.TransferDstOptimal);

            DVkHelpers.CopyBufferToImage(instance, transferPool, instance.Device.GraphicsQueue, stagingBuffer, AllocatedTexture.Image,
                (uint)Width,
                (uint)Height);
            
            DVkHelpers.TransitionImageLayout(instance, transferPool, instance.Device.GraphicsQueue, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm,
                VkImageLayout.TransferDstOptimal, VkImageLayout.ShaderReadOnlyOptimal);
            
            DescriptorImageInfo.sampler = sampler;
            DescriptorImageInfo.imageLayout = VkImageLayout.ShaderReadOnlyOptimal;
            DescriptorImageInfo.imageView = DVkHelpers.CreateImageView(instance.Device, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm,
                VkImageAspectFlags.Color);
            
            // After the view exists, the staging buffer, CPU bytes and transfer pool are released,
            // leaving the texture with only its image, view and sampler.
            stagingBuffer.Dispose();
            Data = null;
            
            IsUploaded = true;
            
            VulkanNative.vkDestroyCommandPool(Instance.Device, transferPool, IntPtr.Zero);
        }
    }
}
