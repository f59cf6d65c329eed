/*
 * Describes render-graph images at two levels: a logical resource (name, view aspect, passes
 * reading and writing it) that points at a physical image description. Both compare by 64-bit
 * Hasher values rather than by reference, and the physical hash mixes in a swapchain or
 * frame-in-flight index, so one description stands for several per-frame images.
 */
using BimServer.Rendering.Base;
using Common.Droid.VKRenderer.DVkCore;
using Common.Utilities;
using System;
using System.Collections.Generic;
using Vulkan;

namespace Common.Droid.VKRenderer
{
	public class RenderPassImageResource : IEquatable<RenderPassImageResource>
	{
		public string Name;
		public VkImageAspectFlags ImageAspectFlags = VkImageAspectFlags.Color;
		public PhysicalImageResource PhysicalImageResource;

		/// <summary>
		/// HashSets, so a pass added twice is recorded once.
		/// </summary>
		public HashSet<RenderPass> ReadInPasses = new HashSet<RenderPass>();
		public HashSet<RenderPass> WrittenInPasses = new HashSet<RenderPass>();

		/// <summary>
		/// Equal when name and physical hash match at indices 0, 0; the bitmap and text-sign views
		/// of one image differ only by name, so they are not equal.
		/// </summary>
		public bool Equals(RenderPassImageResource other)
		{
			if (other == null)
				return false;
			else
				return GetHash() == other.GetHash();
		}

		public ulong GetHash()
		{
			return GetHash(0, 0);
		}

		public ulong GetHash(uint swapchainImageIndex, uint frameInFlightIndex)
		{
			Hasher hasher = new Hasher();

			hasher.Hash(Name);
			hasher.Hash(PhysicalImageResource.GetHash(swapchainImageIndex, frameInFlightIndex));
			return hasher.Value;
		}
	}

	public class PhysicalImageResource : IEquatable<PhysicalImageResource>
	{
		public string Name;
		public VkFormat Format = VkFormat.R8g8b8a8Unorm;
		public VkImageUsageFlags UsageFlags = VkImageUsageFlags.ColorAttachment | VkImageUsageFlags.TransientAttachment;
		public AttachmentSizeType AttachmentSizeType = AttachmentSizeType.SwapchainRelative;
		public float Width = 1.0f;
		public float Height = 1.0f;
		public VkSampleCountFlags Samples = VkSampleCountFlags.SampleCount1;
		public uint Levels = 1;
		public uint Layers = 1;
		public bool IsSwapchain;

		public bool Equals(PhysicalImageResource other)
		{
			if (other == null)
				return false;
			else
				return GetHash(0, 0) == other.GetHash(0, 0);
		}		

		public ulong GetHash(uint acquiredSwapchainImageIndex, uint frameInFlightIndex)
		{
			Hasher hasher = new Hasher();

			hasher.Hash(Name);
			hasher.Hash((uint)Format);
			hasher.Hash((uint)AttachmentSizeType);
			hasher.Hash(Width);
			hasher.Hash(Height);
			hasher.Hash((uint)Samples);
			hasher.Hash(Levels);
			hasher.Hash(Layers);
			hasher.Hash((uint)UsageFlags);
			// Swapchain images vary by acquired image index and others by frame in flight; with
			// IsSwapchain false, indices (2, 1) and (0, 1) hash alike.
			hasher.Hash(IsSwapchain ? acquiredSwapchainImageIndex : frameInFlightIndex);
			return hasher.Value;
		}
	}
}
