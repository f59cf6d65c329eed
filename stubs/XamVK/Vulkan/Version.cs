// Stands in for Vulkan.Version, a packed Vulkan version number of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public struct Version
	{
		private readonly uint _value;

		public Version(uint major, uint minor, uint patch)
		{
			_value = major << 22 | minor << 12 | patch;
		}

		public uint Major => _value >> 22;
		public uint Minor => (_value >> 12) & 0x3ff;
		public uint Patch => _value & 0xfff;

		public static implicit operator uint(Version version) => version._value;

		public override string ToString() => $"{Major}.{Minor}.{Patch}";
	}
}
