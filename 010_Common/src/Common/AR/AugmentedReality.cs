using System;
using Xamarin.Forms;

namespace Common.AR
{
    /// <summary>
    /// Entry to the platform's AR service (IAugmentedRealityService, registered by the platform).
    /// </summary>
    public static class AugmentedReality
    {
        public const string NoServiceReason = "Augmented reality is not available on this device";

        public static IAugmentedRealityService Service => DependencyService.Get<IAugmentedRealityService>();

        /// <summary>
        /// Calls back with whether the device supports AR and, if not, why; without a platform
        /// service it is not supported.
        /// </summary>
        public static void IsSupported(Action<bool, string> callback)
        {
            var service = Service;
            if (service == null)
            {
                callback?.Invoke(false, NoServiceReason);
                return;
            }
            service.IsSupported(callback);
        }
    }
}
