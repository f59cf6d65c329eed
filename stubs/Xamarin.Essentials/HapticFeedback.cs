// Stands in for Xamarin.Essentials' HapticFeedback. This machine has no vibration motor: the request is written
// to the debug log.
using System.Diagnostics;

namespace Xamarin.Essentials
{
    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
            Debug.WriteLine($"HapticFeedback: {type}");
        }
    }
}
