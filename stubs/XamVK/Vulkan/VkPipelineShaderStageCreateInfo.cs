// Stands in for the struct Vulkan.VkPipelineShaderStageCreateInfo of XamVK (the Xamarin build of the Vulkan binding the renderer uses). This machine has no
// Vulkan driver: the types carry values only, and every call answers as a device without Vulkan would.
using System;

namespace Vulkan
{
	public unsafe partial struct VkPipelineShaderStageCreateInfo
	{
		public VkStructureType sType;
		public void* pNext;
		public uint flags;
		public VkShaderStageFlags stage;
		public VkShaderModule module;
		public byte* pName;
		public IntPtr pSpecializationInfo;
	}
}
