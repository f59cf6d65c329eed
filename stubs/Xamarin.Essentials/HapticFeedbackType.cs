// Stands in for Xamarin.Essentials' HapticFeedbackType.
namespace Xamarin.Essentials
{
    public enum HapticFeedbackType
    {
        Click,
        LongPress
    }
}
