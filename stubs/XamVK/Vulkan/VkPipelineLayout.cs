// Stands in for the handle Vulkan.VkPipelineLayout of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkPipelineLayout : IEquatable<VkPipelineLayout>
	{
		public readonly ulong Handle;

		public VkPipelineLayout(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkPipelineLayout Null => new VkPipelineLayout(0);

		public static implicit operator VkPipelineLayout(ulong handle) => new VkPipelineLayout(handle);
		public static bool operator ==(VkPipelineLayout left, VkPipelineLayout right) => left.Handle == right.Handle;
		public static bool operator !=(VkPipelineLayout left, VkPipelineLayout right) => left.Handle != right.Handle;
		public static bool operator ==(VkPipelineLayout left, ulong right) => left.Handle == right;
		public static bool operator !=(VkPipelineLayout left, ulong right) => left.Handle != right;
		public bool Equals(VkPipelineLayout h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkPipelineLayout h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
