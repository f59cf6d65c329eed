using System.Collections.Generic;
using Common.DependencyServices;

namespace Common.Utilities
{
    /// <summary>
    /// Whether drawings are shown with the DC2 renderer: the user's own choice when made, else
    /// every device the project's list of unsupported hardware doesn't name.
    /// </summary>
    public static class DC2Utilities
    {
        private const string UserEnabledKey = "DC2Utilities.IsDC2UserEnabled";

        /// <summary>
        /// The current project's list of devices DC2 doesn't work on.
        /// </summary>
        public static List<string> UnsupportedHardwareList { get; set; }

        public static string GPUModel
        {
            get => HardwareList.GPUModel;
            set => HardwareList.GPUModel = value;
        }

        /// <summary>
        /// The user's choice in the settings; null when the user has made none. Kept in the app settings.
        /// </summary>
        public static bool? IsDC2UserEnabled
        {
            get => AppSettings.GetBooleanNullable(UserEnabledKey);
            set => AppSettings.SetBooleanNullable(UserEnabledKey, value);
        }

        public static bool IsSupportedDevice(List<string> unsupportedHardwareList)
        {
            return !HardwareList.ContainsDevice(unsupportedHardwareList);
        }

        public static bool CanShowDC2 => IsDC2UserEnabled ?? IsSupportedDevice(UnsupportedHardwareList);
    }
}
