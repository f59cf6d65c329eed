// Stands in for Vulkan.FixedArray2, two values side by side for native arrays of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public struct FixedArray2<T> where T : unmanaged
	{
		public T First;
		public T Second;

		public FixedArray2(T first, T second)
		{
			First = first;
			Second = second;
		}

		public uint Count => 2;
	}
}
