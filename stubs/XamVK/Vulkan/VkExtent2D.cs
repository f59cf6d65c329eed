// Stands in for the struct Vulkan.VkExtent2D of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkExtent2D : IEquatable<VkExtent2D>
	{
		public uint width;
		public uint height;

		public VkExtent2D(uint width, uint height)
		{
			this.width = width;
			this.height = height;
		}

		public VkExtent2D(int width, int height)
		{
			this.width = (uint)width;
			this.height = (uint)height;
		}

		public static VkExtent2D Zero => new VkExtent2D(0u, 0u);

		public bool Equals(VkExtent2D other) => width == other.width && height == other.height;
		public override bool Equals(object obj) => obj is VkExtent2D e && Equals(e);
		public override int GetHashCode() => HashCode.Combine(width, height);
		public static bool operator ==(VkExtent2D left, VkExtent2D right) => left.Equals(right);
		public static bool operator !=(VkExtent2D left, VkExtent2D right) => !left.Equals(right);
	}
}
