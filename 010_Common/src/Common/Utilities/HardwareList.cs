using System;
using System.Collections.Generic;
using System.Linq;
using Common.DependencyServices;

namespace Common.Utilities
{
    /// <summary>
    /// Matches this device against a project's hardware lists (of device models and GPU names).
    /// </summary>
    public static class HardwareList
    {
        /// <summary>
        /// The GPU's name, as the renderer read it (e.g. "Qualcomm Adreno (TM) 640"); null before
        /// a drawing has been shown.
        /// </summary>
        public static string GPUModel { get; set; }

        /// <summary>
        /// True when an entry of the list names this device: its model, or a part of its GPU's
        /// name (ignoring case).
        /// </summary>
        public static bool ContainsDevice(IEnumerable<string> list)
        {
            if (list == null)
                return false;
            string deviceModel = null;
            try
            {
                deviceModel = DependencyServiceFactory.AppUtils?.GetDeviceModel();
            }
            catch (Exception)
            {
            }
            return list.Where(entry => !string.IsNullOrWhiteSpace(entry)).Any(entry =>
                string.Equals(entry.Trim(), deviceModel?.Trim(), StringComparison.OrdinalIgnoreCase)
                || (GPUModel != null && GPUModel.IndexOf(entry.Trim(), StringComparison.OrdinalIgnoreCase) >= 0));
        }
    }
}
