// Stands in for the handle Vulkan.VkDescriptorSetLayout of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDescriptorSetLayout : IEquatable<VkDescriptorSetLayout>
	{
		public readonly ulong Handle;

		public VkDescriptorSetLayout(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDescriptorSetLayout Null => new VkDescriptorSetLayout(0);

		public static implicit operator VkDescriptorSetLayout(ulong handle) => new VkDescriptorSetLayout(handle);
		public static bool operator ==(VkDescriptorSetLayout left, VkDescriptorSetLayout right) => left.Handle == right.Handle;
		public static bool operator !=(VkDescriptorSetLayout left, VkDescriptorSetLayout right) => left.Handle != right.Handle;
		public static bool operator ==(VkDescriptorSetLayout left, ulong right) => left.Handle == right;
		public static bool operator !=(VkDescriptorSetLayout left, ulong right) => left.Handle != right;
		public bool Equals(VkDescriptorSetLayout h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDescriptorSetLayout h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
