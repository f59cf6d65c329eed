using System;

namespace Common.Droid.VKRenderer.DVkCore
{
    public partial class DebugUtilsExt
    {
        // Reserved by VK_EXT_debug_utils for future use: no bits are defined, so 0 is the only value.
        [Flags]
        public enum VkDebugUtilsMessengerCreateFlagsExt
        {
            None = 0
        }

        [Flags]
        public enum VkDebugUtilsMessengerCallbackDataFlagsExt
        {
            None = 0
        }
    }
}
