// Stands in for the handle Vulkan.VkShaderModule of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkShaderModule : IEquatable<VkShaderModule>
	{
		public readonly ulong Handle;

		public VkShaderModule(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkShaderModule Null => new VkShaderModule(0);

		public static implicit operator VkShaderModule(ulong handle) => new VkShaderModule(handle);
		public static bool operator ==(VkShaderModule left, VkShaderModule right) => left.Handle == right.Handle;
		public static bool operator !=(VkShaderModule left, VkShaderModule right) => left.Handle != right.Handle;
		public static bool operator ==(VkShaderModule left, ulong right) => left.Handle == right;
		public static bool operator !=(VkShaderModule left, ulong right) => left.Handle != right;
		public bool Equals(VkShaderModule h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkShaderModule h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
