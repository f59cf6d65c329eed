// Stands in for the handle Vulkan.VkDescriptorSet of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkDescriptorSet : IEquatable<VkDescriptorSet>
	{
		public readonly ulong Handle;

		public VkDescriptorSet(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkDescriptorSet Null => new VkDescriptorSet(0);

		public static implicit operator VkDescriptorSet(ulong handle) => new VkDescriptorSet(handle);
		public static bool operator ==(VkDescriptorSet left, VkDescriptorSet right) => left.Handle == right.Handle;
		public static bool operator !=(VkDescriptorSet left, VkDescriptorSet right) => left.Handle != right.Handle;
		public static bool operator ==(VkDescriptorSet left, ulong right) => left.Handle == right;
		public static bool operator !=(VkDescriptorSet left, ulong right) => left.Handle != right;
		public bool Equals(VkDescriptorSet h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkDescriptorSet h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
