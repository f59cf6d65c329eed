namespace Common.Droid.VKRenderer.DVkCore
{
    /// <summary>
    /// The names of the Vulkan layers and extensions the renderer asks for, pinned once as UTF-8 so
    /// their pointers can go straight into create infos.
    /// </summary>
    public static class DVkStrings
    {
        public static readonly FixedUtf8String VkLayerKhronosValidationName = "VK_LAYER_KHRONOS_validation";
        public static readonly FixedUtf8String VkKhrSurfaceExtensionName = "VK_KHR_surface";
        public static readonly FixedUtf8String VkKhrSwapchainExtensionName = "VK_KHR_swapchain";
        public static readonly FixedUtf8String VkKhrAndroidSurfaceExtensionName = "VK_KHR_android_surface";
        public static readonly FixedUtf8String VkExtDebugReportExtensionName = "VK_EXT_debug_report";
        public static readonly FixedUtf8String VkExtDebugUtilsExtensionName = "VK_EXT_debug_utils";
    }
}
