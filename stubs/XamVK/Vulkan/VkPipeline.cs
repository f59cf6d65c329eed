// Stands in for the handle Vulkan.VkPipeline of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public partial struct VkPipeline : IEquatable<VkPipeline>
	{
		public readonly ulong Handle;

		public VkPipeline(ulong existingHandle)
		{
			Handle = existingHandle;
		}

		public static VkPipeline Null => new VkPipeline(0);

		public static implicit operator VkPipeline(ulong handle) => new VkPipeline(handle);
		public static bool operator ==(VkPipeline left, VkPipeline right) => left.Handle == right.Handle;
		public static bool operator !=(VkPipeline left, VkPipeline right) => left.Handle != right.Handle;
		public static bool operator ==(VkPipeline left, ulong right) => left.Handle == right;
		public static bool operator !=(VkPipeline left, ulong right) => left.Handle != right;
		public bool Equals(VkPipeline h) => Handle == h.Handle;
		public override bool Equals(object o) => o is VkPipeline h && Equals(h);
		public override int GetHashCode() => Handle.GetHashCode();
	}
}
