// Stands in for the handle Vulkan.VkPipelineCache of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkPipelineCache : IEquatable<VkPipelineCache>
	{
		public readonly ulong Handle;

		public VkPipelineCache(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkPipelineCache Null => new VkPipelineCache(0);

		public static implicit operator VkPipelineCache(ulong handle) => new VkPipelineCache(handle);
		public static bool operator ==(VkPipelineCache left, VkPipelineCache right) => left.Handle == right.Handle;
		public static bool operator !=(VkPipelineCache left, VkPipelineCache right) => left.Handle != right.Handle;
		public static bool operator ==(VkPipelineCache left, ulong right) => left.Handle == right;
		public static bool operator !=(VkPipelineCache left, ulong right) => left.Handle != right;
		public bool Equals(VkPipelineCache h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkPipelineCache h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
