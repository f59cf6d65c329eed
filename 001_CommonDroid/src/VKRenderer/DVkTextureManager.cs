using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Droid.VKRenderer.DVkCore;
using Vulkan;
using static Vulkan.VulkanNative;

namespace Common.Droid.VKRenderer
{
    /// <summary>
    /// Keeps textures by source name, each with the descriptor key it was registered under, plus
    /// one descriptor set and pool per source and one layout per distinct key. All textures share a
    /// single lazily created sampler.
    /// </summary>
    public class DVkTextureManager : IDisposable
    {
        private readonly DVkInstance _instance;
        private readonly Dictionary<string, (DescKey, VkTexture)> _textures = new();
        private readonly Dictionary<string, (VkDescriptorSet, VkDescriptorPool)> _descriptorSets = new();
        private readonly Dictionary<DescKey, VkDescriptorSetLayout> _descriptorSetLayouts = new();
        private VkSampler _sampler = VkSampler.Null;

        public DVkTextureManager(DVkInstance instance)
        {
            _instance = instance;
        }

        public VkTexture GetTexture(string src)
        {
            // Returns null for an unknown source instead of throwing.
            return _textures.ContainsKey(src) ? _textures[src].Item2 : null;
        }

        public VkTexture GetTexture(AtlasIdentifier identifier)
        {
            // The enum member's name is used as the source key, so an atlas registered under that
            // name is found here.
            var src = Enum.GetName(typeof(AtlasIdentifier), identifier);
            return src != null ? _textures.ContainsKey(src) ? _textures[src].Item2 : null : null;
        }

        /// <summary>
        /// Register a new image as a 2D texture in the texture manager.
        /// </summary>
        /// <param name="src">Source path/identifier</param>
        /// <param name="data">Image stream</param>
        /// <param name="type">Descriptor type (image/sampler)</param>
        /// <param name="stage">Shader stage</param>
        /// <returns></returns>
        public VkTexture RegisterTexture(string src, Stream data, VkDescriptorType type,
            VkShaderStageFlags stage)
        {
            // Registering a source that already exists returns the first texture; the new stream
            // and descriptor settings are ignored.
            if (!_textures.ContainsKey(src))
            {
                var textu = new VkTexture(data, src);
                _textures.TryAdd(src, (new DescKey(type, stage, 1), textu));
            }

            return _textures[src].Item2;
        }

        /// <summary>
        /// Register a new image as a 2D texture in the texture manager.
        /// </summary>
        /// <param name="src">Source path/identifier</param>
        /// <param name="data">Image byte array (in RGBA32 format)</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <param name="type">Descriptor type (image/sampler)</param>
        /// <param name="stage">Shader stage</param>
        /// <returns></returns>
        public VkTexture RegisterTexture(string src, byte[] data, uint width, uint height, VkDescriptorType type = VkDescriptorType.CombinedImageSampler,
            VkShaderStageFlags stage = VkShaderStageFlags.FragmentBit)
        {
            if (!_textures.ContainsKey(src))
            {
                var textu = new VkTexture(data, src, width, height);
                _textures.TryAdd(src, (new DescKey(type, stage, 1), textu));
            }

            return _textures[src].Item2;
        }

        /// <summary>
        /// Register a new texture in the texture manager.
        /// </summary>
        /// <param name="src">Source path/identifier</param>
        /// <param name="allocatedImage">Vulkan allocated image</param>
        /// <param name="imageView">Vulkan image view</param>
        /// <param name="width">Image width</param>
        /// <param name="height">Image height</param>
        /// <param name="type">Descriptor type (image/sampler)</param>
        /// <param name="stage">Shader stage</param>
        /// <returns></returns>
        public VkTexture RegisterTexture(string src, AllocatedImage allocatedImage, VkImageView imageView, int width,
            int height,
            VkDescriptorType type, VkShaderStageFlags stage)
        {
            if (!_textures.ContainsKey(src))
            {
                // Unlike the stream and byte overloads, this one attaches the shared sampler at
                // construction, creating it if needed.
                var textu = new VkTexture(_instance, allocatedImage, imageView, src, _instance.Device,
                    CreateTextureSampler(), width, height);
                _textures.TryAdd(src, (new DescKey(type, stage, 1), textu));
            }

            return _textures[src].Item2;
        }

        /// <summary>
        /// Register an existing texture in the texture manager.
        /// </summary>
        /// <param name="texture">Vulkan texture</param>
        /// <param name="type">Descriptor type (image/sampler)</param>
        /// <param name="stage">Shader stage</param>
        public void RegisterTexture(VkTexture texture, VkDescriptorType type = VkDescriptorType.CombinedImageSampler, VkShaderStageFlags stage = VkShaderStageFlags.FragmentBit)
        {
            var src = texture.Source;
            if (!_textures.ContainsKey(src))
            {
                // A duplicate source is ignored, so the passed texture is not stored and the
                // caller keeps ownership of it.
                _textures.TryAdd(src, (new DescKey(type, stage, 1), texture));
            }
        }

        /// <summary>
        /// Deregister a 2D texture in the texture manager.
        /// </summary>
        /// <param name="identifier">Atlas identifier in the source identifier list</param>
        public void DeregisterTexture(AtlasIdentifier identifier)
        {
            var src = Enum.GetName(typeof(AtlasIdentifier), identifier);
            if (src != null) DeregisterTexture(src);
        }

        /// <summary>
        /// Deregister a 2D texture in the texture manager.
        /// </summary>
        /// <param name="src">Source identifier for the texture</param>
        public void DeregisterTexture(string src)
        {
            if (!_textures.ContainsKey(src)) return;
            // Waits for the device queues before destroying anything, so no command buffer still
            // in flight references the layout, pool or image.
            _instance.Device.WaitForQueuesToIdle();
            var (desc, texture) = _textures[src];
            // The entry is removed before the usage check below, so the check sees only the
            // remaining textures.
            _textures.Remove(src);

            // A layout is shared by all textures with an equal key and is destroyed only when the
            // last of them goes.
            if (!IsDescKeyUsed(desc) && _descriptorSetLayouts.ContainsKey(desc))
            {
                vkDestroyDescriptorSetLayout(_instance.Device, _descriptorSetLayouts[desc], IntPtr.Zero);
                _descriptorSetLayouts.Remove(desc);
            }

            if (_descriptorSets.ContainsKey(src))
            {
                // Destroying the pool also frees the descriptor set allocated from it.
                vkDestroyDescriptorPool(_instance.Device, _descriptorSets[src].Item2, IntPtr.Zero);
                _descriptorSets.Remove(src);
            }

            // The shared sampler lives only while at least one texture is registered; a later bind
            // creates it again.
            if (_textures.Count == 0)
            {
                vkDestroySampler(_instance.Device, _sampler, IntPtr.Zero);
                _sampler = VkSampler.Null;
            }

            texture.Dispose();
        }

        /// <summary>
        /// Bind a texture to some command buffer. (vkCmdBindDescriptorSets)
        /// </summary>
        /// <param name="identifier"></param>
        /// <param name="cmdBuffer">Command buffer</param>
        /// <param name="pipeline">Pipeline that will use this descriptor set</param>
        public void BindTexture(AtlasIdentifier identifier, VkCommandBuffer cmdBuffer, VkPipelineLayout pipeline)
        {
            var src = Enum.GetName(typeof(AtlasIdentifier), identifier);
            BindTexture(src, cmdBuffer, pipeline);
        }

        /// <summary>
        /// Bind a texture to some command buffer. (vkCmdBindDescriptorSets)
        /// </summary>
        /// <param name="src"></param>
        /// <param name="cmdBuffer">Command buffer</param>
        /// <param name="pipeline">Pipeline that will use this descriptor set</param>
        public void BindTexture(string src, VkCommandBuffer cmdBuffer, VkPipelineLayout pipeline)
        {
            // Throws KeyNotFoundException for an unregistered source, unlike GetTexture.
            var (desc, texture) = _textures[src];

            // Setup descriptor set layout
            if (!_descriptorSetLayouts.ContainsKey(desc))
                _descriptorSetLayouts[desc] =
                    DVkHelpers.CreateDescriptorSetLayout(_instance.Device, desc.Type, desc.DescriptorCount,
                        desc.Stage);

            //Update image info just in case sampler has been modified
            if (texture is not TextureAtlas && !texture.IsUploaded)
                texture.UpdateDescriptorImageInfo(_instance, CreateTextureSampler());

            // Setup descriptor set
            VkDescriptorSet descriptorSet;
            // The descriptor set is written only once per source. If the texture's image info
            // changes afterwards, this set still points at the old image and sampler until the
            // texture is deregistered.
            if (!_descriptorSets.ContainsKey(src))
            {
                _descriptorSets[src] =
                    DVkHelpers.CreateDescriptorSet(_instance.Device, _descriptorSetLayouts[desc], desc.Type, 1);

                unsafe
                {
                    // Pins the texture's image info so the pointer stays valid during the update
                    // call.
                    fixed (VkDescriptorImageInfo* ptr = &texture.DescriptorImageInfo)
                    {
                        var writeDescriptorSet = new VkWriteDescriptorSet
                        {
                            sType = VkStructureType.WriteDescriptorSet,
                            dstSet = _descriptorSets[src].Item1,
                            dstBinding = 0, // Shader binding point
                            dstArrayElement = 0, // Array element
                            descriptorType = desc.Type,
                            descriptorCount = 1, // Array elements

                            pImageInfo = ptr
                        };

                        vkUpdateDescriptorSets(_instance.Device, 1, ref writeDescriptorSet, 0, null);
                    }
                }
            }

            descriptorSet = _descriptorSets[src].Item1;

            // Bind descriptor set to command buffer
            vkCmdBindDescriptorSets(cmdBuffer, VkPipelineBindPoint.Graphics, pipeline, 0, 1, ref descriptorSet, 0,
                IntPtr.Zero);
        }

        public bool IsTextureAvailable(string src)
        {
            return _textures.ContainsKey(src);
        }

        public VkSampler CreateTextureSampler()
        {
            // Returns the cached sampler, so settings changed below affect only samplers created
            // after the last texture was removed.
            if (_sampler != VkSampler.Null) return _sampler;
            var samplerInfo = new VkSamplerCreateInfo
            {
                sType = VkStructureType.SamplerCreateInfo,
                magFilter = VkFilter.Linear,
                minFilter = VkFilter.Linear,
                addressModeU = VkSamplerAddressMode.ClampToEdge,
                addressModeV = VkSamplerAddressMode.ClampToEdge,
                addressModeW = VkSamplerAddressMode.ClampToEdge,
                anisotropyEnable = false,
                borderColor = VkBorderColor.IntOpaqueBlack,
                unnormalizedCoordinates = false,
                compareEnable = false,
                compareOp = VkCompareOp.Always,
                mipmapMode = VkSamplerMipmapMode.Linear,
                mipLodBias = 0.0f,
                minLod = 0.0f,
                maxLod = 0.0f,
                maxAnisotropy = 1.0f
            };


            DVkHelpers.AssertSuccess(
                vkCreateSampler(_instance.Device, ref samplerInfo, IntPtr.Zero, out _sampler),
                "Undefined error!");

            return _sampler;
        }

        /// <summary>
        /// Check if any other descriptor set is used by another texture.
        /// </summary>
        private bool IsDescKeyUsed(DescKey desc)
        {
            // Keys compare with ==, so two textures registered with the same type, stage and count
            // share one layout.
            return _textures.Any(x => x.Value.Item1 == desc);
        }

        public void Dispose()
        {
            // Copies the values first, since deregistering removes entries from the dictionary
            // being walked.
            var textures = _textures.Values.Select(x => x.Item2).ToList();
            foreach (var img in textures)
            {
                DeregisterTexture(img.Source);
            }
        }
    }
}
