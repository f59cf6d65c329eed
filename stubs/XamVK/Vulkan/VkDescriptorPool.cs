// Stands in for the handle Vulkan.VkDescriptorPool of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDescriptorPool : IEquatable<VkDescriptorPool>
	{
		public readonly ulong Handle;

		public VkDescriptorPool(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDescriptorPool Null => new VkDescriptorPool(0);

		public static implicit operator VkDescriptorPool(ulong handle) => new VkDescriptorPool(handle);
		public static bool operator ==(VkDescriptorPool left, VkDescriptorPool right) => left.Handle == right.Handle;
		public static bool operator !=(VkDescriptorPool left, VkDescriptorPool right) => left.Handle != right.Handle;
		public static bool operator ==(VkDescriptorPool left, ulong right) => left.Handle == right;
		public static bool operator !=(VkDescriptorPool left, ulong right) => left.Handle != right;
		public bool Equals(VkDescriptorPool h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDescriptorPool h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
