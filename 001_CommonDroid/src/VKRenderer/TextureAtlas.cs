/*
 * Packs a list of textures into one GPU image and uploads them all with a single buffer-to-image
 * copy. AddTextures lays the textures out in rows from left to right, joins their pixel bytes into
 * one array and records a copy region for each texture, giving its byte offset and its place in
 * the image. The bytes go through a CPU-visible staging buffer into a GPU-only image, between two
 * layout transitions. The image is then exposed with the given sampler through a new image view,
 * and each texture keeps its position in OffsetIntoAtlas.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static XamVK.VMA;

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Represents a texture atlas.
    /// </summary>
    public class TextureAtlas : VkTexture
    {
        /// <summary>
        /// Initializes a new instance of the TextureAtlas class with the specified identifier.
        /// </summary>
        /// <param name="identifier">The identifier of the atlas.</param>
        public TextureAtlas(AtlasIdentifier identifier)
        {
            Source = Enum.GetName(typeof(AtlasIdentifier), identifier);
        }

        /// <summary>
        /// Adds a collection of textures to the atlas and allocates memory for the atlas image.
        /// </summary>
        /// <param name="instance">The Vulkan instance.</param>
        /// <param name="sampler">The sampler to use for the atlas image.</param>
        /// <param name="textures">The list of textures to add to the atlas.</param>
        public unsafe void AddTextures(DVkInstance instance, VkSampler sampler, List<VkTexture> textures)
        {
            // A null instance returns without touching the textures.
            if (instance == null)
                return;

            Instance = instance;
            // atlasSize is the total pixel byte count; the image itself measures Width by the sum
            // of the row heights.
            var atlasSize = (uint)textures.Sum(x => x.Data.Length);
            Width = (int)DVkHelpers.FindSquareTextureSize(
                atlasSize,
                (uint)textures.Max(t => t.Width));
            var regions = new List<VkBufferImageCopy>();
            var offset = Vector2.Zero;
            var atlasData = new byte[atlasSize];
            var imgHeight = 0;
            var offsetInAtlasData = 0;
            var atlasHeight = 0;

            for (int i = 0; i < textures.Count; i++)
            {
                VkTexture vkTexture = textures[i];

                // At the start of each row, the row's height comes from its first texture only.
                // For example, with a Width of 256 and three 128x64 textures, two fit in row 0 and
                // the third wraps to Y 64, so the height is 128.
                if (offset.X == 0)
                {
                    imgHeight = vkTexture.Height;
                    atlasHeight += imgHeight;

                    if (atlasHeight > 16384)
                        throw new InsufficientMemoryException("The Atlas would become too large!");
                }

                // A bufferRowLength and bufferImageHeight of 0 mean each region's bytes are packed
                // tightly to its own extent, which matches the back-to-back copy below.
                var region = new VkBufferImageCopy
                {
                    bufferOffset = (uint)offsetInAtlasData,
                    bufferRowLength = 0,
                    bufferImageHeight = 0
                };

                region.imageSubresource.aspectMask = VkImageAspectFlags.Color;
                region.imageSubresource.mipLevel = 0;
                region.imageSubresource.baseArrayLayer = 0;
                region.imageSubresource.layerCount = 1;
                region.imageOffset.x = (int)offset.X;
                region.imageOffset.y = (int)offset.Y;
                region.imageOffset.z = 0;
                region.imageExtent.width = (uint)vkTexture.Width;
                region.imageExtent.height = (uint)vkTexture.Height;
                region.imageExtent.depth = 1;
                regions.Add(region);
                Buffer.BlockCopy(vkTexture.Data, 0, atlasData, offsetInAtlasData, vkTexture.Data.Length);

                vkTexture.OffsetIntoAtlas = offset;
                offsetInAtlasData += vkTexture.Data.Length;
                // The texture's own pixel data is dropped once it has been copied into atlasData.
                vkTexture.RemoveData();

                if (i + 1 == textures.Count)
                    break;

                //adjust offsetX so next image is appended on the right
                offset.X += vkTexture.Width;

                //if next texture would be out of bounds, move down
                if (offset.X + textures[i + 1].Width > Width)
                {
                    // Wraps to a new row whenever the next texture would pass Width; the row
                    // advances by the first texture's height.
                    offset.X = 0;
                    offset.Y += imgHeight;
                }
            }

            Height = atlasHeight;
            DVkHelpers.CreateCommandPool(instance, false, out var commandPool);
            AllocatedTexture = instance.Allocator.CreateVmaImage((uint)Width, (uint)Height, VmaMemoryUsage.GpuOnly, VkImageUsageFlags.TransferDst | VkImageUsageFlags.Sampled);

            // The image must be in TransferDstOptimal before the copy and is moved to
            // ShaderReadOnlyOptimal only after the copy commands have been ended.
            DVkHelpers.TransitionImageLayout(instance, commandPool, instance.Device.GraphicsQueue, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm, VkImageLayout.Undefined, VkImageLayout.TransferDstOptimal);
            var commandBuffer = DVkHelpers.BeginSingleTimeCommands(instance.Device, commandPool);
            var stagingBuffer = instance.Allocator.CreateVmaBuffer((uint)atlasData.Length, VkBufferUsageFlags.TransferSrc, VmaMemoryUsage.CpuToGpu);
            stagingBuffer.MapMemory(atlasData, instance.Allocator, (uint)atlasData.Length);

            fixed (VkBufferImageCopy* regionsPtr = regions.ToArray())
            {
                VulkanNative.vkCmdCopyBufferToImage(commandBuffer, stagingBuffer, AllocatedTexture.Image, VkImageLayout.TransferDstOptimal, (uint)regions.Count, regionsPtr);
            }

            DVkHelpers.EndSingleTimeCommands(instance, commandPool, instance.Device.GraphicsQueue, commandBuffer);
            DVkHelpers.TransitionImageLayout(instance, commandPool, instance.Device.GraphicsQueue, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm, VkImageLayout.TransferDstOptimal, VkImageLayout.ShaderReadOnlyOptimal);
            DescriptorImageInfo.sampler = sampler;
            DescriptorImageInfo.imageLayout = VkImageLayout.ShaderReadOnlyOptimal;
            DescriptorImageInfo.imageView = DVkHelpers.CreateImageView(instance.Device, AllocatedTexture.Image, VkFormat.R8g8b8a8Unorm, VkImageAspectFlags.Color);
            IsUploaded = true;
            // The staging buffer and command pool are released last, after the copy and the final
            // layout transition.
            stagingBuffer.Dispose();
            VulkanNative.vkDestroyCommandPool(instance.Device, commandPool, IntPtr.Zero);
        }
    }
}
