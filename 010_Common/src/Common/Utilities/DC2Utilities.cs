using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;

namespace Common.Utilities
{
    /// <summary>
    /// Whether drawings are shown in vector (DC2) form: the user's own choice when made, otherwise
    /// on every device whose GPU is not on the project's list of unsupported hardware.
    /// </summary>
    public static class DC2Utilities
    {
        const string UserEnabledKey = "DC2UserEnabled";

        /// <summary>
        /// The GPU the renderer reported.
        /// </summary>
        public static string GPUModel { get; set; }

        /// <summary>
        /// GPU names (or parts of them) that cannot draw vector drawings.
        /// </summary>
        public static List<string> UnsupportedHardwareList { get; set; } = new List<string>();

        /// <summary>
        /// The user's choice; null until the user made one.
        /// </summary>
        public static bool? IsDC2UserEnabled
        {
            get => AppSettings.GetBooleanNullable(UserEnabledKey);
            set => AppSettings.SetBooleanNullable(UserEnabledKey, value);
        }

        public static bool IsSupportedDevice(List<string> unsupportedHardware)
        {
            if (string.IsNullOrEmpty(GPUModel) || unsupportedHardware == null)
            {
                return true;
            }
            return !unsupportedHardware.Any(h => !string.IsNullOrWhiteSpace(h) && GPUModel.IndexOf(h.Trim(), StringComparison.OrdinalIgnoreCase) >= 0);
        }

        public static bool CanShowDC2 => IsDC2UserEnabled ?? IsSupportedDevice(UnsupportedHardwareList);
    }
}
