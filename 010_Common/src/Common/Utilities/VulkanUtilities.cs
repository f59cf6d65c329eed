using System.Collections.Generic;
using Common.DependencyServices;

namespace Common.Utilities
{
    /// <summary>
    /// Whether drawings are drawn with Vulkan: the user's own choice when made, else only on the
    /// devices the project's list of supported hardware names.
    /// </summary>
    public static class VulkanUtilities
    {
        private const string UserEnabledKey = "VulkanUtilities.IsVulkanUserEnabled";

        /// <summary>
        /// The current project's list of devices Vulkan is used on.
        /// </summary>
        public static List<string> SupportedVulkanHardwareList { get; set; }

        /// <summary>
        /// The user's choice (or, after a Vulkan failure, false); null when none is made. Kept in
        /// the app settings.
        /// </summary>
        public static bool? IsVulkanUserEnabled
        {
            get => AppSettings.GetBooleanNullable(UserEnabledKey);
            set => AppSettings.SetBooleanNullable(UserEnabledKey, value);
        }

        public static bool IsSupportedDevice(List<string> supportedHardwareList)
        {
            return HardwareList.ContainsDevice(supportedHardwareList);
        }

        /// <summary>
        /// True when the project lists this device as one whose Vulkan support is ending.
        /// </summary>
        public static bool IsDeprecatedDevice(List<string> unsupportedVulkanHardwareList)
        {
            return HardwareList.ContainsDevice(unsupportedVulkanHardwareList);
        }

        public static bool CanShowVulkan => IsVulkanUserEnabled ?? IsSupportedDevice(SupportedVulkanHardwareList);
    }
}
